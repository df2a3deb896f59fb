// Stand-in for the Unity engine's Resources and AssetBundle: assets read from files, JSON mapped onto fields.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
	public static class Resources {
		static readonly string[] extensions = { ".png", ".jpg", ".txt", ".json" };

		public static Object Load( string path ) {
			return Load( path, typeof( Object ) );
		}

		public static T Load<T>( string path ) where T : Object {
			return (T)Load( path, typeof( T ) );
		}

		/// <summary>
		/// Tries path plus .png, .jpg, .txt or .json, in that order, under a Resources folder
		/// beside the program, unlike Unity, which loads assets built into the player from any
		/// Resources folder. JSON becomes a ScriptableObject only when the requested type is one.
		/// </summary>
		public static Object Load( string path, Type type ) {
			var file = extensions.Select( e => Path.Combine( AppContext.BaseDirectory, "Resources", path + e ) ).FirstOrDefault( File.Exists );
			if( file == null ) return null;
			Object o;
			var extension = Path.GetExtension( file );
			if( extension == ".json" && typeof( ScriptableObject ).IsAssignableFrom( type ) ) {
				using var document = JsonDocument.Parse( File.ReadAllText( file ) );
				o = (Object)Json.Map( type, document.RootElement );
			} else if( extension == ".txt" || extension == ".json" ) {
				o = new TextAsset { text = File.ReadAllText( file ) };
			} else {
				using var stream = File.OpenRead( file );
				o = Texture2D.Read( stream );
			}
			if( o == null || !type.IsInstanceOfType( o ) ) return null;
			o.name = Path.GetFileNameWithoutExtension( file );
			return o;
		}
	}

	static class Json {
		internal static object Map( Type type, JsonElement e ) {
			if( e.ValueKind == JsonValueKind.Null ) return null;
			if( type == typeof( int ) ) return e.GetInt32();
			if( type == typeof( float ) ) return e.GetSingle();
			if( type == typeof( byte ) ) return e.GetByte();
			if( type == typeof( bool ) ) return e.GetBoolean();
			if( type == typeof( string ) ) return e.GetString();
			if( type.IsArray ) {
				var array = Array.CreateInstance( type.GetElementType(), e.GetArrayLength() );
				var i = 0;
				foreach( var x in e.EnumerateArray() ) array.SetValue( Map( type.GetElementType(), x ), i++ );
				return array;
			}
			if( typeof( Object ).IsAssignableFrom( type ) && e.ValueKind == JsonValueKind.String ) return Resources.Load( e.GetString(), type );
			var o = Activator.CreateInstance( type );
			foreach( var f in type.GetFields( BindingFlags.Public | BindingFlags.Instance ) ) {
				if( e.TryGetProperty( f.Name, out var v ) ) f.SetValue( o, Map( f.FieldType, v ) );
			}
			return o;
		}
	}

	public class AssetBundle : Object {
		internal byte[] data;

		public Object[] LoadAll() {
			using var document = JsonDocument.Parse( data );
			return document.RootElement.GetProperty( "objects" ).EnumerateArray().Select( x => {
				var o = (Object)Json.Map( FindType( x.GetProperty( "type" ).GetString() ), x.GetProperty( "value" ) );
				o.name = x.GetProperty( "name" ).GetString();
				return o;
			} ).ToArray();
		}

		// The objects loaded from the bundle stay; only its data is dropped.
		public void Unload( bool unloadAllLoadedObjects ) {
			data = null;
		}

		static Type FindType( string name ) {
			foreach( var a in AppDomain.CurrentDomain.GetAssemblies() ) {
				try {
					var t = a.GetTypes().FirstOrDefault( x => x.Name == name && typeof( Object ).IsAssignableFrom( x ) );
					if( t != null ) return t;
				} catch( ReflectionTypeLoadException ) {
				}
			}
			return null;
		}
	}
}
