/*
 * A piece object that holds its meshes, its materials, its grid cell (cx, cy) and its connected
 * group. Pieces joined by ConnectTo share one connectedPieces list and one connectedPiecesField
 * array, and all of them point at one mainPiece. Setters turn the wanted pose of any member into a
 * pose for the main piece, which then places each member at its own deltaPosition offset. Setting
 * placed runs Flatten, a shine tween that ends on placedMaterial. UpdateAngle also writes the
 * angle into vertex colors, and UpdateZ tints and offsets the shadow by depth.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jigsaw {
	public class Piece : MonoBehaviour {
		public Jigsaw jigsaw;

		/// <summary>
		/// This is the slot in connectedPiecesField.
		/// </summary>
		public int index;
		public int order = 0;
		/// <summary>
		/// Grid cells are turned into world offsets through cosa and sina, which are divided by
		/// 100, so one cell equals 0.01 units.
		/// </summary>
		public int cx;
		public int cy;
		public int width;
		public int height;

		public Piece[] neighbors;
		public bool isEdge = false;

		public Transform shadow;
		public Transform slice;
		public Transform tr;
		public Mesh pieceMesh;
		public Mesh sliceMesh;
		public Mesh shadowMesh;

		public Material material;
		public Material clippedMaterial;
		public Material ownMaterial;
		
		public Material placedMaterial;
		public Material placedTransformMaterial;
		public Material shineMaterial;

		/// <summary>
		/// Bytes 0 and 1 hold the grid width and height, and the following bytes hold one bit per
		/// cell, low bit first.
		/// </summary>
		public byte[] opaqueData = null;
		
		public Vector2 colliderCenter;
		public Vector2 colliderSize;

		/// <summary>
		/// This is the offset from the main piece. It is zero for the main piece itself.
		/// </summary>
		public Vector3 deltaPosition = Vector3.zero;
		public Vector2 prevSlicePos;

		/// <summary>
		/// The starting value differs from every angle in [0, 360), so the first SetAngle always
		/// applies.
		/// </summary>
		public float angle = 999;
		public float maxRadius;
		public float sqrMaxRadius;
		public float sina, cosa;
		public float scale = 1;

		public Piece mainPiece;

		public List<Piece> connectedPieces;
		/// <summary>
		/// Indexed by piece index; an entry is true when that piece is in the group. It is shared
		/// by all members.
		/// </summary>
		public bool[] connectedPiecesField;
		public Vector3 position;

		bool _placed = false;
		public bool placed {
			get {
				return _placed;
			}

			set {
				if ( _placed != value ) {
					_placed = value;
					// With magnet on, a placed piece loses its BoxCollider, so raycasts no longer
					// hit it.
					if ( value && jigsaw.helpers.magnet ) GetComponent<BoxCollider>().enabled = false;
					Flatten();
				}
			}
		}

		bool flattened = false;
		bool shining = false;

		/// <summary>
		/// These static buffers are shared by every piece and are refilled before each assignment.
		/// </summary>
		private static readonly Color32[] colors = new Color32[] { new Color32(), new Color32(), new Color32(), new Color32() };
		private static readonly Color32[] shadowColors = new Color32[] { new Color32(), new Color32(), new Color32(), new Color32() };
		private byte _opacity = 255;
	
		public float opacity {
			get {
				return _opacity / 255f;
			}

			set {
				// The value is truncated to a byte, so 0.5 becomes 127.
				_opacity = (byte)( value * 255 );

				for ( int i = 0; i < colors.Length; i++ ) colors[i].a = _opacity;
				pieceMesh.colors32 = colors;
				
				renderer.enabled = _opacity != 0;
				shadow.renderer.enabled = _opacity != 0;
				
				if ( sliceMesh != null ) {
					Color32[] sliceColor = sliceMesh.colors32;
					for ( int i = 0; i < colors.Length; i++ ) sliceColor[i].a = _opacity;
					sliceMesh.colors32 = sliceColor;
				}
			}
		}

		public void SetInitialPosition( Vector2 pos, float ang ) {
			// Marks every member in the shared field and points each one at this piece's list,
			// field and mainPiece.
			connectedPieces.ForEach( (p) => {
				connectedPiecesField[p.index] = true;
				
				p.mainPiece = this;
				p.connectedPieces = connectedPieces;
				p.connectedPiecesField = connectedPiecesField;
			} );

			// Only x and y come from pos; the current z is kept.
			Vector3 fullPosition = position; // z position is real here
			fullPosition.x = pos.x;
			fullPosition.y = pos.y;

			UpdateAngle( ang % 360 );
			UpdatePosition( fullPosition - deltaPosition );

			if ( placed ) Send2Back();
		}

		public void SetPosition( Vector3 pos, float ang ) {
			// pos is where this piece should sit, so subtracting its offset gives the main piece's
			// position.
			if ( angle != ang ) { 
				mainPiece.UpdateAngle( ang % 360 );
				mainPiece.UpdatePosition( pos - deltaPosition ); // deltaPosition is null if piece is main
			} else if ( position != pos ) mainPiece.UpdatePosition( pos - deltaPosition );
		}

		public void SetPosition( float x, float y, float ang ) {
			Vector3 pos = position;
			pos.x = x; pos.y = y;

			if ( angle != ang ) { 
				mainPiece.UpdateAngle( ang % 360 );
				mainPiece.UpdatePosition( pos - deltaPosition ); // deltaPosition is null if piece is main
			} else if ( position != pos ) mainPiece.UpdatePosition( pos - deltaPosition );
		}

		public void SetAngle( float ang ) {
			if ( angle != ang ) { 
				mainPiece.UpdateAngle( ang % 360 );
				// A group of one piece has no offsets to change, so only its rotation is updated.
				if ( connectedPieces.Count > 1 ) mainPiece.UpdatePosition( position - deltaPosition );
			}
		}

		public void SetScale( float scale ) {
			connectedPieces.ForEach( (p) => {
				p.scale = scale;
				p.tr.localScale = new Vector3( scale, scale, 1 );
			});

			// Offsets are scaled together with the meshes.
			mainPiece.UpdatePosition( position - deltaPosition * scale );
		}

		public void SetZ( float z ) {
			if ( position.z != z ) {
				mainPiece.UpdatePosition( new Vector3( position.x - deltaPosition.x, position.y - deltaPosition.y, z ) );
			}
		}

		public bool PointOpaque( RaycastHit hit ) {
			if ( opaqueData == null || opaqueData.Length == 0 ) return true;

			// The hit is mapped into the collider box as px, py in [0, 1), with y flipped. For
			// example, on a 20x10 grid, px 0.5 and py 0.25 give cell 10,2, so k is 50, which reads
			// byte 8, bit 2.
			Vector3 localHit = transform.InverseTransformPoint( hit.point ) / 1.25f;
			float px = 0.5f + ( -colliderCenter.x + localHit.x ) / colliderSize.x;
			float py = 0.5f - ( -colliderCenter.y + localHit.y ) / colliderSize.y;

			if ( px < 0 || py < 0 || px >= 1 || py >= 1 ) return false;

			int x = (int)( ( opaqueData[0] ) * px );
			int y = (int)( ( opaqueData[1] ) * py );
			int k = x + y * opaqueData[0];

			return ( opaqueData[2 + ( k >> 3 )] & ( 1 << ( k & 7 ) ) ) != 0;
		}

		public void Bring2Front() {
				// Moves every member to the end of jigsaw.sortedPieces and then calls
				// creator.Sort.
				connectedPieces.ForEach( (p) => {
					jigsaw.sortedPieces.Remove( p );
					jigsaw.sortedPieces.AddLast( p );
				});
				
				jigsaw.creator.Sort();
		}

		public void Send2Back() {
			connectedPieces.ForEach( (p) => {
				jigsaw.sortedPieces.Remove( p );
				jigsaw.sortedPieces.AddFirst( p );
			});
			
			jigsaw.creator.Sort();
		}

		public void ConnectTo( Piece piece ) {
			// The placed state spreads to the whole merged group.
			placed |= piece.placed; // if one of connected pieces are placed - all are placed.

			piece.connectedPieces.ForEach( (p) => {
				// The field keeps pieces from being added twice.
				if ( connectedPiecesField[p.index] == false ) {
					connectedPiecesField[p.index] = true;
					connectedPieces.Add( p );
				}
			} );

			connectedPieces.ForEach( (p) => {
				p.placed |= placed;
				
				p.mainPiece = this;
				p.connectedPieces = connectedPieces;
				p.connectedPiecesField = connectedPiecesField;
			} );

			// Recomputes every member's offset with this piece as the new main piece.
			UpdateAngle( angle );
		}

		public Vector3 GetPieceConnectPosition( Piece p, float z ) {
			// Rotates the grid difference by the main piece's angle. At angle 0, a piece one cell
			// to the right sits 0.01 further along x.
			int _cx = p.cx - cx;
			int _cy = p.cy - cy;

			Vector3 retVal = position;
			retVal.x += mainPiece.cosa * _cx - mainPiece.sina * _cy;
			retVal.y += mainPiece.sina * _cx + mainPiece.cosa * _cy;
			retVal.z = z;

			return retVal;
		}

		public void Flatten() {
			// Runs once per piece, and only when the piece is placed and active.
			if ( !( placed && flattened == false && gameObject.activeSelf ) ) return;
			flattened = true;

			GameObject flatTransform = new GameObject( "transform" );
			flatTransform.layer = jigsaw.gameObject.layer;
			
			Transform t = flatTransform.transform;
			t.parent = transform;
			t.localPosition = new Vector3( 0, 0, -0.000001f );
			t.localScale = Vector3.one;
			t.localEulerAngles = Vector3.zero;
			
			// The material is copied so this tween animates its own texture offset. The copy is
			// destroyed in OnFinal.
			Material material = new Material( placedTransformMaterial );

			flatTransform.AddComponent < MeshFilter >().sharedMesh = pieceMesh;
			flatTransform.AddComponent < MeshRenderer >().sharedMaterial = material;

			material.SetTextureOffset( "_ShineTex", new Vector2( -0.6f, 0 ) );
			Tween.Value( 0.5f, 0.25f )
				.From( -0.6f )
				.To( 0.6f )
				.Target( transform )
				.Ease( Tween.Ease.linear )
				.Tags("jigsaw-game")
				.OnUpdate( ( f ) => {
					material.SetTextureOffset( "_ShineTex", new Vector2( f, 0 ) );
				} )
				.OnFinal( () => {
					// When the sweep ends, the slice is hidden, the placed material is applied and
					// the temporary overlay is removed.
					if ( slice != null ) slice.renderer.enabled = false;

					renderer.sharedMaterial = placedMaterial;
					
					Destroy( material );
					Destroy( flatTransform );
				} )
				.Start();
		}

		public void Shine() {
			// The shining flag stops overlapping shines and is cleared in OnFinal.
			if ( shining || !gameObject.activeSelf ) return;
			shining = true;

			Flatten();

			Color32 zeroColor = new Color32( 0, 0, 0, 0 );
			// This local array hides the static colors field, so the tween tints only this mesh.
			Color32[] colors = new Color32[] { zeroColor, zeroColor, zeroColor, zeroColor };

			GameObject shine = new GameObject( "shine" );
			shine.layer = jigsaw.gameObject.layer;
			
			Transform t = shine.transform;
			t.parent = transform;
			// Sits slightly nearer negative z than the Flatten overlay at -0.000001.
			t.localPosition = new Vector3( 0, 0, -0.000002f );
			t.localScale = Vector3.one;
			t.localEulerAngles = Vector3.zero;
			
			Mesh mesh = new Mesh();
			mesh.vertices = pieceMesh.vertices;
			// The UV sets are swapped, so shineMaterial samples the piece's second UV set as its
			// first.
			mesh.uv = pieceMesh.uv1;
			mesh.uv1 = pieceMesh.uv;

			mesh.triangles = pieceMesh.triangles;
			mesh.colors32 = colors;
			
			mesh.RecalculateBounds();
			
			shine.AddComponent < MeshFilter >().sharedMesh = mesh;
			shine.AddComponent < MeshRenderer >().sharedMaterial = shineMaterial;
			
			Tween.Value( 0.5f, 0.25f )
				.From( 0.1f )
				.To( 0.9f )
				.Target( transform )
				.Ease( Tween.Ease.linear )
				.Tags("jigsaw-game")
				.OnUpdate( ( f ) => {
					// Red rises from 26 to 229 as f runs from 0.1 to 0.9.
					for ( int i = 0; i < colors.Length; i++ ) colors[i].r = (byte)( f * 255 );
					mesh.colors32 = colors;
				} )
				.OnFinal( () => {
					Destroy( mesh );
					Destroy( shine );
					shining = false;
				} )
				.Start();
		}

		public void UpdateAngle( float ang ) {
			angle = ang;
			deltaPosition = Vector3.zero;
			
			float rad = angle * Mathf.Deg2Rad;
			
			cosa = Mathf.Cos( rad ) / 100; sina = Mathf.Sin( rad ) / 100;
			
			// Encodes the direction at angle plus 45 degrees as a color. At angle 0 the vector
			// (0.707, 0.707, 0.6) normalizes to (0.606, 0.606, 0.514), which gives RGB 205, 205,
			// 193.
			Vector3 v = new Vector3( Mathf.Sin( rad + Mathf.PI / 4 ), Mathf.Cos( rad + Mathf.PI / 4 ), 0.6f ).normalized * 127 + new Vector3( 128, 128, 128 );
			Color32 color = new Color32( (byte)v.x, (byte)v.y, (byte)v.z, _opacity );
			if ( color.r == 0 && color.g == 0 ) color.r = 1;
			for ( int i = 0; i < colors.Length; i++ ) colors[i] = color;
			
			Vector3 localAngle = new Vector3( 0, 0, angle );
			// Every member gets a new offset from this piece, the same colors and the same
			// rotation.
			connectedPieces.ForEach( (p) => {
				if ( p != this ) {
					int _cx = p.cx - cx;
					int _cy = p.cy - cy;
					p.deltaPosition.x = cosa * _cx - sina * _cy;
					p.deltaPosition.y = sina * _cx + cosa * _cy;
				}
				p.pieceMesh.colors32 = colors;
				p.angle = angle;
				p.tr.localEulerAngles = localAngle;				
			});
		}

		public void UpdatePosition( Vector3 pos ) {
			// client blocks should avoid changing value of z coord for correct z-buffer sorting
			bool updateZ = !( pos.z == position.z );

			connectedPieces.ForEach( (p) => {
				// Multiplying by this piece's scale keeps the offsets in step with SetScale.
				p.position = pos + p.deltaPosition * scale;
				
				if ( p.tr != null ) {
					p.tr.localPosition = p.position;
					// The shadow depth is refreshed only when z changed.
					if ( updateZ ) p.UpdateZ();
				}
			} );
		}

		public void UpdateZ() {
			// Pieces at or above -0.005 depth show no shadow.
			if ( position.z > -0.005f ) {
				shadow.renderer.enabled = false;
			} else {
				// Pushes the shadow behind the whole sorted stack, using a minimum of 0.01.
				float shadowZ = -Jigsaw.PIECES_SORT_STEP * jigsaw.pieces.Length - position.z;

				shadow.localPosition = new Vector3( 0, 0, shadowZ < 0.00001f ? 0.01f : shadowZ );
				shadow.renderer.enabled = true;
				
				// For example, z -0.25 gives t 0.5, r 63, g 165 and, at full opacity, alpha 176.
				float t = Mathf.Clamp01( -position.z ) * 2;
				Color32 color = new Color32( (byte)( Mathf.Clamp( ( 1 - t ) / 2, 0, 0.59f ) * 255 ), (byte)( Mathf.Clamp( t / 4 + 0.5f, 0.65f, 0.8f ) * 255 ), 0, (byte)( ( 192 - t * 32 ) * _opacity / 255 ) );
				for ( int i = 0; i < shadowColors.Length; i++ ) shadowColors[i] = color;
				
				shadowMesh.colors32 = shadowColors;
			}
		}

		void OnDestroy() {
			// Only the per-piece material and the meshes are destroyed here; the shared materials
			// are left alone.
			Destroy( ownMaterial );

			Destroy( pieceMesh );
			Destroy( sliceMesh );
			Destroy( shadowMesh );

			ownMaterial = null;
		}
	}
}
