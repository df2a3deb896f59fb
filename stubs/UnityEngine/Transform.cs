// Stand-in for the Unity engine's Transform: local position, rotation and scale in a parent chain.
using System.Collections.Generic;
using N = System.Numerics;

namespace UnityEngine {
	public class Transform : Component {
		Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localEulerAngles;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return _parent; }
			// Local values stay when the parent changes, so the world position moves, unlike
			// Unity's parent setter, which keeps the world position.
			set {
				_parent?.children.Remove( this );
				_parent = value;
				_parent?.children.Add( this );
			}
		}

		N.Matrix4x4 world {
			get {
				var r = localEulerAngles * Mathf.Deg2Rad;
				var m = N.Matrix4x4.CreateScale( localScale.x, localScale.y, localScale.z ) * N.Matrix4x4.CreateFromYawPitchRoll( r.y, r.x, r.z ) * N.Matrix4x4.CreateTranslation( localPosition.x, localPosition.y, localPosition.z );
				return _parent == null ? m : m * _parent.world;
			}
		}

		static Vector3 Apply( N.Matrix4x4 m, Vector3 p ) {
			var v = N.Vector3.Transform( new N.Vector3( p.x, p.y, p.z ), m );
			return new Vector3( v.X, v.Y, v.Z );
		}

		public Vector3 position {
			get { return TransformPoint( Vector3.zero ); }
		}

		public Vector3 TransformPoint( Vector3 p ) {
			return Apply( world, p );
		}

		public Vector3 InverseTransformPoint( Vector3 p ) {
			N.Matrix4x4.Invert( world, out var inverse );
			return Apply( inverse, p );
		}
	}
}
