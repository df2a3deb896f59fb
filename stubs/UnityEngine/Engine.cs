// Stand-in for the Unity engine's player loop: the host's side, which runs frames and quits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static int frame;

		public static List<Exception> Exceptions { get; } = new List<Exception>();

		public static IEnumerable<GameObject> Objects {
			get { return objects.ToArray(); }
		}

		internal static void Fail( Exception e ) {
			if( e is TargetInvocationException && e.InnerException != null ) e = e.InnerException;
			Console.Error.WriteLine( e );
			Exceptions.Add( e );
		}

		static List<MonoBehaviour> Behaviours( bool activeOnly ) {
			return objects.Where( o => !activeOnly || o.activeInHierarchy ).SelectMany( o => o.components.OfType<MonoBehaviour>() ).ToList();
		}

		public static void Reset() {
			foreach( var o in objects.ToArray() ) Object.Destroy( o );
			objects.Clear();
			coroutines.Clear();
			frame = 0;
			Time.now = 0;
			Time.deltaTime = 0;
			Input.Clear();
			Exceptions.Clear();
			PlayerPrefs.Reload();
		}

		public static void Frame( float dt ) {
			frame++;
			Time.deltaTime = dt;
			Time.now += dt;
			Input.BeginFrame();
			// Start runs just before that behaviour's own Update, while Unity runs all pending
			// Starts before any Update.
			foreach( var b in Behaviours( true ) ) {
				if( !b.alive ) continue;
				if( !b.started ) {
					b.started = true;
					b.Call( "Start" );
				}
				if( b.alive ) b.Call( "Update" );
			}
			foreach( var c in coroutines.ToArray() ) if( c.due ) c.Step();
			coroutines.RemoveAll( c => c.done );
			foreach( var b in Behaviours( true ) ) if( b.started && b.alive ) b.Call( "LateUpdate" );
		}

		public static void Pause( bool paused ) {
			foreach( var b in Behaviours( false ) ) b.Call( "OnApplicationPause", paused );
		}

		public static void Quit() {
			foreach( var b in Behaviours( false ) ) b.Call( "OnApplicationQuit" );
			PlayerPrefs.Save();
		}
	}
}
