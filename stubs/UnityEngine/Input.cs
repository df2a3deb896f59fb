// Stand-in for the Unity engine's services: input, time, screen, camera, log and attributes.
using System;
using System.Linq;

namespace UnityEngine {
	public static class Input {
		static Vector3 position, nextPosition;
		static bool held, nextHeld, down, up;
		static float scroll, nextScroll;

		public static Vector3 mousePosition {
			get { return position; }
		}

		/// <summary>
		/// Only button 0 is ever reported, so any other button gives false here, unlike Unity,
		/// which also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown( int button ) { return button == 0 && down; }
		public static bool GetMouseButton( int button ) { return button == 0 && held; }
		public static bool GetMouseButtonUp( int button ) { return button == 0 && up; }

		public static float GetAxis( string axis ) {
			return axis == "Mouse ScrollWheel" ? scroll : 0;
		}

		public static void Mouse( float x, float y, bool held ) {
			nextPosition = new Vector3( x, y, 0 );
			nextHeld = held;
		}

		public static void Scroll( float delta ) {
			nextScroll += delta;
		}

		internal static void BeginFrame() {
			position = nextPosition;
			down = nextHeld && !held;
			up = !nextHeld && held;
			held = nextHeld;
			scroll = nextScroll;
			nextScroll = 0;
		}

		internal static void Clear() {
			position = nextPosition = Vector3.zero;
			held = nextHeld = down = up = false;
			scroll = nextScroll = 0;
		}
	}

	public static class Time {
		internal static double now;

		public static float time {
			get { return (float)now; }
		}

		public static float deltaTime { get; internal set; }
	}

	/// <summary>
	/// Fixed at 1024 by 768 in this stub, unlike Unity, which reports the current window size.
	/// </summary>
	public static class Screen {
		public static int width {
			get { return 1024; }
		}

		public static int height {
			get { return 768; }
		}
	}

	public class Camera : Behaviour {
		public bool orthographic = true;
		public float orthographicSize = 5;

		public static Camera main {
			get { return Engine.objects.Select( o => o.GetComponent<Camera>() ).FirstOrDefault( c => c != null ); }
		}

		public Vector3 ScreenToWorldPoint( Vector3 screen ) {
			var p = transform.position;
			var halfWidth = orthographicSize * Screen.width / Screen.height;
			return new Vector3( p.x + ( screen.x * 2 / Screen.width - 1 ) * halfWidth, p.y + ( screen.y * 2 / Screen.height - 1 ) * orthographicSize, p.z + screen.z );
		}
	}

	public static class Debug {
		public static void Log( object message ) {
			Console.WriteLine( message );
		}
	}

	public class RangeAttribute : Attribute {
		public float min, max;

		public RangeAttribute( float min, float max ) {
			this.min = min;
			this.max = max;
		}
	}

	[AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
	public class RequireComponent : Attribute {
		public Type type;

		public RequireComponent( Type type ) {
			this.type = type;
		}
	}

	public class NotConverted : Attribute {
	}

	public class NotRenamed : Attribute {
	}
}
