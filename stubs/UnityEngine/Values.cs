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
		public static Vector2 operator *( Vector2 a, float f ) { return new Vector2( a.x * f, a.y * f ); }
		public static Vector2 operator /( Vector2 a, float f ) { return new Vector2( a.x / f, a.y / f ); }
		/// <summary>
		/// Compares components exactly here, unlike Unity, where == on vectors also counts nearly
		/// equal vectors as equal.
		/// </summary>
		public static bool operator ==( Vector2 a, Vector2 b ) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=( Vector2 a, Vector2 b ) { return !( a == b ); }
		public static implicit operator Vector3( Vector2 v ) { return new Vector3( v.x, v.y, 0 ); }
		public static implicit operator Vector2( Vector3 v ) { return new Vector2( v.x, v.y ); }

		public static float Distance( Vector2 a, Vector2 b ) { return ( a - b ).magnitude; }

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
		public static Vector3 operator *( Vector3 a, float f ) { return new Vector3( a.x * f, a.y * f, a.z * f ); }
		public static Vector3 operator /( Vector3 a, float f ) { return new Vector3( a.x / f, a.y / f, a.z / f ); }
		/// <summary>
		/// As for Vector2, this is exact, while Unity's == allows a small tolerance.
		/// </summary>
		public static bool operator ==( Vector3 a, Vector3 b ) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator !=( Vector3 a, Vector3 b ) { return !( a == b ); }


		public override bool Equals( object o ) { return o is Vector3 v && v == this; }
		public override int GetHashCode() { return HashCode.Combine( x, y, z ); }
		/// <summary>
		/// Prints components at full precision, unlike Unity, which rounds each to a fixed number
		/// of decimals.
		/// </summary>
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

		public static Rect MinMaxRect( float xmin, float ymin, float xmax, float ymax ) {
			return new Rect { xMin = xmin, yMin = ymin, xMax = xmax, yMax = ymax };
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

		public static float Abs( float f ) { return Math.Abs( f ); }
		public static float Min( float a, float b ) { return a < b ? a : b; }
		public static float Max( float a, float b ) { return a > b ? a : b; }
		public static float Clamp( float f, float min, float max ) { return f < min ? min : f > max ? max : f; }
		public static float Clamp01( float f ) { return Clamp( f, 0, 1 ); }
		public static float Lerp( float a, float b, float t ) { return a + ( b - a ) * Clamp01( t ); }
		public static float Floor( float f ) { return (float)Math.Floor( f ); }
		public static float Sin( float f ) { return (float)Math.Sin( f ); }
		public static float Cos( float f ) { return (float)Math.Cos( f ); }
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
