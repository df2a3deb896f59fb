// Stand-in for the Unity engine's value types: vectors, colours, rectangles, bounds, maths and random numbers.
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2( float x, float y ) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2( 0, 0 ); } }
		public static Vector2 one { get { return new Vector2( 1, 1 ); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return (float)Math.Sqrt( sqrMagnitude ); } }
		public Vector2 normalized { get { var m = magnitude; return m > 1e-5f ? this / m : zero; } }

		public static Vector2 operator +( Vector2 a, Vector2 b ) { return new Vector2( a.x + b.x, a.y + b.y ); }
		public static Vector2 operator -( Vector2 a, Vector2 b ) { return new Vector2( a.x - b.x, a.y - b.y ); }
		public static Vector2 operator -( Vector2 a ) { return new Vector2( -a.x, -a.y ); }
		public static Vector2 operator *( Vector2 a, float f ) { return new Vector2( a.x * f, a.y * f ); }
		public static Vector2 operator *( float f, Vector2 a ) { return a * f; }
		public static Vector2 operator /( Vector2 a, float f ) { return new Vector2( a.x / f, a.y / f ); }
		public static bool operator ==( Vector2 a, Vector2 b ) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=( Vector2 a, Vector2 b ) { return !( a == b ); }
		public static implicit operator Vector3( Vector2 v ) { return new Vector3( v.x, v.y, 0 ); }
		public static implicit operator Vector2( Vector3 v ) { return new Vector2( v.x, v.y ); }

		public static float Distance( Vector2 a, Vector2 b ) { return ( a - b ).magnitude; }
		public static Vector2 Lerp( Vector2 a, Vector2 b, float t ) { return a + ( b - a ) * Mathf.Clamp01( t ); }
		public static float Dot( Vector2 a, Vector2 b ) { return a.x * b.x + a.y * b.y; }

		public override bool Equals( object o ) { return o is Vector2 v && v == this; }
		public override int GetHashCode() { return HashCode.Combine( x, y ); }
		public override string ToString() { return string.Format( CultureInfo.InvariantCulture, "({0}, {1})", x, y ); }
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3( float x, float y ) : this( x, y, 0 ) {
		}

		public Vector3( float x, float y, float z ) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3( 0, 0, 0 ); } }
		public static Vector3 one { get { return new Vector3( 1, 1, 1 ); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt( sqrMagnitude ); } }
		public Vector3 normalized { get { var m = magnitude; return m > 1e-5f ? this / m : zero; } }

		public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
		public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
		public static Vector3 operator -( Vector3 a ) { return new Vector3( -a.x, -a.y, -a.z ); }
		public static Vector3 operator *( Vector3 a, float f ) { return new Vector3( a.x * f, a.y * f, a.z * f ); }
		public static Vector3 operator *( float f, Vector3 a ) { return a * f; }
		public static Vector3 operator /( Vector3 a, float f ) { return new Vector3( a.x / f, a.y / f, a.z / f ); }
		public static bool operator ==( Vector3 a, Vector3 b ) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator !=( Vector3 a, Vector3 b ) { return !( a == b ); }

		public static float Distance( Vector3 a, Vector3 b ) { return ( a - b ).magnitude; }
		public static Vector3 Lerp( Vector3 a, Vector3 b, float t ) { return a + ( b - a ) * Mathf.Clamp01( t ); }
		public static float Dot( Vector3 a, Vector3 b ) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		public override bool Equals( object o ) { return o is Vector3 v && v == this; }
		public override int GetHashCode() { return HashCode.Combine( x, y, z ); }
		public override string ToString() { return string.Format( CultureInfo.InvariantCulture, "({0}, {1}, {2})", x, y, z ); }
	}

	public struct Color {
		public float r, g, b, a;

		public Color( float r, float g, float b ) : this( r, g, b, 1 ) {
		}

		public Color( float r, float g, float b, float a ) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color( 1, 1, 1 ); } }
		public static Color black { get { return new Color( 0, 0, 0 ); } }
		public static Color red { get { return new Color( 1, 0, 0 ); } }
		public static Color green { get { return new Color( 0, 1, 0 ); } }
		public static Color yellow { get { return new Color( 1, 0.92f, 0.016f ); } }
	}

	public struct Color32 {
		public byte r, g, b, a;

		public Color32( byte r, byte g, byte b, byte a ) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect {
		public float xMin, yMin, xMax, yMax;

		public Rect( float x, float y, float width, float height ) {
			xMin = x;
			yMin = y;
			xMax = x + width;
			yMax = y + height;
		}

		public static Rect MinMaxRect( float xmin, float ymin, float xmax, float ymax ) {
			return new Rect { xMin = xmin, yMin = ymin, xMax = xmax, yMax = ymax };
		}

		public float width { get { return xMax - xMin; } }
		public float height { get { return yMax - yMin; } }

		public bool Contains( Vector2 p ) {
			return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
		}
	}

	public struct Bounds {
		public Vector3 center, size;

		public Bounds( Vector3 center, Vector3 size ) {
			this.center = center;
			this.size = size;
		}

		public Vector3 extents { get { return size / 2; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180;
		public const float Rad2Deg = 180 / PI;

		public static float Abs( float f ) { return Math.Abs( f ); }
		public static int Abs( int i ) { return Math.Abs( i ); }
		public static float Min( float a, float b ) { return a < b ? a : b; }
		public static int Min( int a, int b ) { return a < b ? a : b; }
		public static float Max( float a, float b ) { return a > b ? a : b; }
		public static int Max( int a, int b ) { return a > b ? a : b; }
		public static float Clamp( float f, float min, float max ) { return f < min ? min : f > max ? max : f; }
		public static int Clamp( int i, int min, int max ) { return i < min ? min : i > max ? max : i; }
		public static float Clamp01( float f ) { return Clamp( f, 0, 1 ); }
		public static float Lerp( float a, float b, float t ) { return a + ( b - a ) * Clamp01( t ); }
		public static float Floor( float f ) { return (float)Math.Floor( f ); }
		public static float Round( float f ) { return (float)Math.Round( f ); }
		public static float Sqrt( float f ) { return (float)Math.Sqrt( f ); }
		public static float Sin( float f ) { return (float)Math.Sin( f ); }
		public static float Cos( float f ) { return (float)Math.Cos( f ); }
		public static float Atan2( float y, float x ) { return (float)Math.Atan2( y, x ); }
		public static float Sign( float f ) { return f >= 0 ? 1 : -1; }
	}

	public static class Random {
		static System.Random random = new System.Random();

		public static int Range( int min, int max ) {
			return min < max ? random.Next( min, max ) : min;
		}

		public static float Range( float min, float max ) {
			return min + ( max - min ) * value;
		}

		public static float value {
			get { return (float)( random.Next() / (double)( int.MaxValue - 1 ) ); }
		}
	}
}
