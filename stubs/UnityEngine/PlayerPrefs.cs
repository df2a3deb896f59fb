// Stand-in for the Unity engine's PlayerPrefs: saved settings kept in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string _path = Path.Combine( AppContext.BaseDirectory, "playerprefs.json" );

		static PlayerPrefs() {
			Reload();
		}

		public static string path {
			get { return _path; }
			set {
				_path = value;
				Reload();
			}
		}

		internal static void Reload() {
			values.Clear();
			if( !File.Exists( _path ) ) return;
			foreach( var p in JsonDocument.Parse( File.ReadAllText( _path ) ).RootElement.EnumerateObject() ) {
				var v = p.Value;
				values[p.Name] = v[0].GetString() switch { "Int32" => v[1].GetInt32(), "Single" => v[1].GetSingle(), _ => (object)v[1].GetString() };
			}
		}

		/// <summary>
		/// Writes every key to the JSON file at path as a pair of type name and value, unlike
		/// Unity, which keeps these keys in platform storage such as the registry.
		/// </summary>
		public static void Save() {
			File.WriteAllText( _path, JsonSerializer.Serialize( values.ToDictionary( p => p.Key, p => new[] { p.Value.GetType().Name, p.Value } ) ) );
		}

		public static int GetInt( string key, int defaultValue = 0 ) {
			return values.TryGetValue( key, out var v ) && v is int i ? i : defaultValue;
		}

		public static float GetFloat( string key, float defaultValue = 0 ) {
			return values.TryGetValue( key, out var v ) && v is float f ? f : defaultValue;
		}

		public static string GetString( string key, string defaultValue = "" ) {
			return values.TryGetValue( key, out var v ) && v is string s ? s : defaultValue;
		}

		public static void SetInt( string key, int value ) { values[key] = value; }
		public static void SetFloat( string key, float value ) { values[key] = value; }
		public static void SetString( string key, string value ) { values[key] = value; }
		public static bool HasKey( string key ) { return values.ContainsKey( key ); }
		public static void DeleteKey( string key ) { values.Remove( key ); }
	}
}
