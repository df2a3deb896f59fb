/*
 * Turns the mouse into jigsaw play: a press picks the front-most opaque piece under the pointer or
 * else starts a pan, a drag moves the held piece lifted above the board or pans the board with
 * inertia, and a release drops the piece. The scroll wheel zooms the board about the view centre
 * between 0.5 and 3, and panning stays within bounds set by the mask size times the zoom.
 * DropPieceTo snaps a piece home or joins its group to neighbours, re-sorts and checks for
 * completion. Init must run before Update, and after Unload both Update and DropPieceTo do
 * nothing.
 */
using System;
using UnityEngine;

namespace Jigsaw {
	[Serializable]
	public class TouchManager {

		public float panSize = 1;
		public Vector2 screenSize;

		// a lifted piece sits above the sorted ones (Sort leaves z <= -0.1 alone) and casts a shadow
		const float LIFT = -0.05f;
		const float MIN_ZOOM = 0.5f;
		const float MAX_ZOOM = 3f;

		private Jigsaw jigsaw;
		private Kinematics.Vector2 pan;
		private Kinematics.Value zoom;
		private Kinematics.Angle turn;

		private Piece held;
		private Vector2 grab;
		private bool panning;
		private bool moved;
		private Vector3 pressPosition;
		private Vector3 lastWorld;

		public void Init( Jigsaw jigsaw ) {
			this.jigsaw = jigsaw;
			var camera = Camera.main;
			// Half the view's width and height in world units; for example size 7.68 on a 1024 by
			// 768 screen gives 10.24 by 7.68.
			screenSize = new Vector2( camera.orthographicSize * Screen.width / Screen.height, camera.orthographicSize );

			jigsaw.transform.localPosition = Vector3.zero;
			jigsaw.transform.localScale = Vector3.one;
			pan = new Kinematics.Vector2( Vector2.zero );
			zoom = new Kinematics.Value( 1 );
			zoom.SetBounds( MIN_ZOOM, MAX_ZOOM );
			SetPanBounds();
			held = null;
			panning = false;
		}

		public void Unload() {
			held = null;
			jigsaw = null;
		}

		public void Update() {
			if( jigsaw == null || jigsaw.pieces == null ) return;

			var world = Camera.main.ScreenToWorldPoint( Input.mousePosition );
			var point = jigsaw.board.InverseTransformPoint( world );
			// While finished, paused or autocompleting, a held piece is let go without a drop, and
			// any press only pans.
			var locked = jigsaw.finished || jigsaw.paused || jigsaw.autocomplete;
			if( locked ) held = null;

			if( Input.GetMouseButtonDown( 0 ) ) {
				pressPosition = Input.mousePosition;
				lastWorld = world;
				moved = false;
				held = locked ? null : Pick( world, point );
				panning = held == null;
				if( held != null ) {
					// The offset from pointer to piece centre is kept through the drag, so the
					// piece does not jump onto the pointer.
					grab = held.position - point;
					held.Bring2Front();
					// With autorotate on, the piece turns toward 0 degrees while held; otherwise
					// turn is null and the angle stays as it was.
					turn = jigsaw.helpers.autorotate ? new Kinematics.Angle( held.angle ) : null;
					if( turn != null ) turn.SetExactTarget( 0 );
				}
			} else if( Input.GetMouseButton( 0 ) ) {
				// The press counts as moved once the pointer has gone more than 5 pixels from
				// where it started; only an unmoved release rotates the piece.
				moved |= ( Input.mousePosition - pressPosition ).magnitude > 5;
				if( panning && Time.deltaTime > 0 ) {
					// follows the pointer exactly; the velocity left at release is the inertia
					pan.SetTarget( pan.current );
					pan.velocity = (Vector2)( world - lastWorld ) / ( Time.deltaTime * 10 );
				}
				lastWorld = world;
			}

			if( held != null ) {
				var angle = held.angle;
				if( turn != null && turn.Update() ) angle = turn.current;
				held.SetPosition( new Vector3( point.x + grab.x, point.y + grab.y, LIFT ), angle );

				if( Input.GetMouseButtonUp( 0 ) ) {
					var piece = held;
					held = null;
					// With autorotate the piece ends at 0; otherwise a tap without movement adds
					// 90, so 270 becomes 360, which AngleDelta treats as 0.
					if( turn != null ) angle = 0;
					else if( !moved ) angle += 90;
					DropPieceTo( piece, piece.position, angle );
				}
			}
			// Cleared on every release, after the held piece has been handled.
			if( Input.GetMouseButtonUp( 0 ) ) panning = false;

			var scroll = Input.GetAxis( "Mouse ScrollWheel" );
			// The wheel scales the target zoom by 1 + scroll; for example 0.1 at zoom 2 aims at
			// 2.2, kept within 0.5 to 3.
			if( scroll != 0 ) zoom.SetTarget( Mathf.Clamp( zoom.target * ( 1 + scroll ), MIN_ZOOM, MAX_ZOOM ) );
			if( zoom.Update() ) {
				// zooms around the centre of the view
				var ratio = zoom.current / jigsaw.transform.localScale.x;
				jigsaw.transform.localScale = new Vector3( zoom.current, zoom.current, 1 );
				Vector2 center = Camera.main.transform.position;
				pan.current = center + ( pan.current - center ) * ratio;
				pan.SetTarget( pan.current + pan.velocity * ratio );
				// Bounds grow with the zoom, so a larger board can be panned further.
				SetPanBounds();
			}
			if( pan.Update() ) jigsaw.transform.localPosition = new Vector3( pan.current.x, pan.current.y, jigsaw.transform.localPosition.z );
		}

		public void DropPieceTo( Piece piece, Vector3 pos, float angle ) {
			if( jigsaw == null || jigsaw.pieces == null ) return;

			// The drop goes back to the board plane at z 0, leaving the lift behind.
			pos.z = 0;
			piece.SetPosition( pos, angle );

			// Snap distance in world units: a 200 by 300 piece snaps within 0.5; its home is cx,
			// cy divided by 100.
			var snap = Mathf.Min( piece.width, piece.height ) / 400f;
			var place = new Vector3( piece.cx, piece.cy ) / 100f;
			// Near enough to home and within connectAngle of upright: the piece is set home at 0
			// degrees, every connected piece is marked placed, sent back and shone.
			if( Vector2.Distance( pos, place ) <= snap && AngleDelta( angle, 0 ) <= jigsaw.connectAngle ) {
				piece.SetPosition( place, 0 );
				piece.connectedPieces.ForEach( ( p ) => p.placed = true );
				piece.Send2Back();
				piece.connectedPieces.ForEach( ( p ) => p.Shine() );
			} else {
				// Otherwise the group is unplaced, then Join runs again after each success, adding
				// one neighbour at a time until none is left.
				piece.connectedPieces.ForEach( ( p ) => p.placed = false );
				var joined = false;
				while( Join( piece, snap ) ) joined = true;
				if( joined ) piece.connectedPieces.ForEach( ( p ) => p.Shine() );
				if( piece.placed ) piece.Send2Back();
			}

			jigsaw.changed = true;
			jigsaw.creator.Sort();
			// Completed is called only while not yet finished and with every piece placed.
			if( !jigsaw.finished && Array.TrueForAll( jigsaw.pieces, ( p ) => p.placed ) ) jigsaw.Completed();
		}

		private Piece Pick( Vector3 world, Vector2 point ) {
			var hit = new RaycastHit();
			hit.point = world;
			// the end of sortedPieces is the front
			for( var node = jigsaw.sortedPieces.Last; node != null; node = node.Previous ) {
				var piece = node.Value;
				// The cheap tests come first: the collider must be on and the point within the
				// piece's radius, compared squared, before the opaque-pixel test.
				if( piece.collider.enabled && ( (Vector2)piece.position - point ).sqrMagnitude <= piece.sqrMaxRadius && piece.PointOpaque( hit ) ) return piece;
			}
			return null;
		}

		// Joins the group of piece with one neighbour lying where it belongs; the group moves onto it.
		private bool Join( Piece piece, float snap ) {
			foreach( var member in piece.connectedPieces.ToArray() ) {
				foreach( var neighbor in member.neighbors ) {
					// Skips neighbours already in the group and ones turned more than connectAngle
					// away from this member.
					if( member.connectedPiecesField[neighbor.index] || AngleDelta( neighbor.angle, member.angle ) > jigsaw.connectAngle ) continue;
					if( Vector2.Distance( neighbor.position, member.GetPieceConnectPosition( neighbor, 0 ) ) > snap ) continue;

					// The member moves to where the neighbour says it belongs and takes the
					// neighbour's angle; the true result makes DropPieceTo look for another join.
					member.SetPosition( neighbor.GetPieceConnectPosition( member, 0 ), neighbor.angle );
					member.ConnectTo( neighbor );
					return true;
				}
			}
			return false;
		}

		private void SetPanBounds() {
			// For example a mask of 800 by 600 at zoom 2 lets the pan reach 16 and 12 units each
			// way when panSize is 1.
			var x = panSize * jigsaw.mask.width / 100f * zoom.current;
			var y = panSize * jigsaw.mask.height / 100f * zoom.current;
			pan.SetBounds( -x, x, -y, y );
		}

		private static float AngleDelta( float a, float b ) {
			// The smallest gap between two angles, from 0 to 180: 350 and 10 give (340 + 540) %
			// 360 = 160, then |160 - 180| = 20.
			return Mathf.Abs( ( ( a - b ) % 360 + 540 ) % 360 - 180 );
		}
	}
}
