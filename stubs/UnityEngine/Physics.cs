// Stand-in for the Unity engine's physics data: colliders and raycast hits (nothing is simulated).
namespace UnityEngine {
	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
		public Vector3 center;

		internal override void Added() {
			var filter = GetComponent<MeshFilter>();
			if( filter == null || filter.sharedMesh == null ) return;
			size = filter.sharedMesh.bounds.size;
			center = filter.sharedMesh.bounds.center;
		}
	}

	public struct RaycastHit {
		public Vector3 point { get; set; }
	}
}
