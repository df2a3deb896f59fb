/*
 * Drives the touch manager through simulated mouse input and direct DropPieceTo calls. The tests
 * cover dragging, joining neighbours, snapping into place within connectAngle, turning, panning,
 * zooming, picking the front-most piece and the per-piece opacity data. Drag presses at one point,
 * holds at the target for two frames and releases there, with one FRAME per step. Opaque builds a
 * RaycastHit at a point given in the piece's local space and asks PointOpaque.
 */
using Jigsaw;
using UnityEngine;
using Xunit;

public class TouchTests : Game
{
	// Presses, moves and releases the mouse at board points (no pan, zoom 1: pixel = point * 50 + centre).
	static void Drag(Vector2 from, Vector2 to)
	{
		foreach(var (p, held) in new[] { (from, true), (to, true), (to, true), (to, false) })
		{
			// Example: the board point (0, -1) maps to the pixel (512, 334).
			Input.Mouse(p.x * 50 + 512, p.y * 50 + 384, held);
			Engine.Frame(FRAME);
		}
	}

	[Fact]
	public void TheMouseDragsJoinsPlacesTurnsPansAndZooms()
	{
		Start();
		var p = jigsaw.pieces;
		jigsaw.helpers.autorotate = true;
		// With autorotate on, the dragged piece lands at angle 0.
		Drag(p[0].position, new Vector2(0, -1));
		Drag(p[1].position, new Vector2(5.4f, -0.8f));
		Assert.Equal(0, p[0].angle);
		Assert.Same(p[0].connectedPieces, p[1].connectedPieces);
		// Dropped at (5.4, -0.8), p[1] snaps to x 5.12 and shares one connectedPieces object with
		// p[0], and a shine object appears.
		Assert.Equal(5.12f, p[1].position.x, 3);
		Assert.Contains(Engine.Objects, o => o.name == "shine");
		jigsaw.helpers.autorotate = false;
		// With autorotate off, a press and release without movement turns the group, leaving p[1]
		// at 90 degrees and y 4.12.
		Drag(new Vector2(0, -1), new Vector2(0, -1));
		Assert.Equal(90, p[1].angle);
		Assert.Equal(4.12f, p[1].position.y, 3);
		jigsaw.helpers.autorotate = true;
		// Dragging the group onto p[0]'s place places it, and p[1] switches to its placed
		// material.
		Drag(new Vector2(0, -1), Place(p[0]));
		Run(1);
		Assert.True(p[1].placed);
		Assert.Same(p[1].placedMaterial, p[1].renderer.sharedMaterial);
		// A drag from (0, 2) moves the board itself, by 2 units in x.
		Drag(new Vector2(0, 2), new Vector2(2, 2));
		Assert.Equal(2, jigsaw.transform.localPosition.x, 3);
		// Scrolling by 0.5 zooms to 1.5 over 2 s, and the pan grows with the zoom from 2 to 3.
		Input.Scroll(0.5f);
		Run(2);
		Assert.Equal(1.5f, jigsaw.transform.localScale.x, 2);
		Assert.Equal(3, jigsaw.transform.localPosition.x, 2);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ADropJoinsOnlyANearNeighbourAndPlacesOnlyWithinConnectAngle()
	{
		Start();
		var p = jigsaw.pieces;
		var touch = jigsaw.touchManager;
		touch.DropPieceTo(p[0], new Vector3(-3, 0), 0);
		var beside = p[0].GetPieceConnectPosition(p[1], 0);
		// A drop 2 units below the joining position stays apart. A drop 0.1 off at 5 degrees
		// joins, and the piece is squared to 0 degrees and aligned.
		touch.DropPieceTo(p[1], beside + new Vector3(0, -2), 0);
		Assert.Single(p[1].connectedPieces);
		touch.DropPieceTo(p[1], beside + new Vector3(0.1f, 0.1f), 5);
		Assert.Equal(2, p[0].connectedPieces.Count);
		Assert.Equal(0, p[1].angle);
		Assert.Equal(beside.y, p[1].position.y, 3);
		jigsaw.connectAngle = 20;
		// With connectAngle 20, a drop 30 degrees off does not place. A drop 10 degrees and 0.2
		// off places and snaps exactly, and the placed piece becomes the first entry of
		// sortedPieces.
		touch.DropPieceTo(p[2], Place(p[2]), 30);
		Assert.False(p[2].placed);
		touch.DropPieceTo(p[2], Place(p[2]) + new Vector3(0.2f, 0), 10);
		Assert.True(p[2].placed);
		Assert.Equal(Place(p[2]).x, p[2].position.x, 3);
		Assert.Equal(0, p[2].angle);
		Assert.Same(p[2], jigsaw.sortedPieces.First.Value);
	}

	[Fact]
	public void APressTakesTheFrontMostPieceWhoseColliderIsOn()
	{
		Start();
		var p = jigsaw.pieces;
		jigsaw.touchManager.DropPieceTo(p[0], Vector3.zero, 0);
		jigsaw.touchManager.DropPieceTo(p[1], new Vector3(0.5f, 0), 0);
		p[1].Bring2Front();
		// Both pieces cover x 0.2 and p[1] is in front, so the press takes p[1].
		Drag(new Vector2(0.2f, 0), new Vector2(0.2f, -3));
		Assert.Equal(-3, p[1].position.y, 3);
		Assert.Equal(0, p[0].position.y, 3);
		p[1].collider.enabled = false;
		// With p[1]'s collider off, the press at y -1.5 takes p[0], which keeps its grab offset:
		// grabbed at -1.5 and released at -5.5, it moves from 0 to -4.
		Drag(new Vector2(0.2f, -1.5f), new Vector2(0.2f, -5.5f));
		Assert.Equal(-4, p[0].position.y, 3);
		Assert.Equal(-3, p[1].position.y, 3);
	}

	[Fact]
	public void TheLastPlacementCompletesTheBoardOnce()
	{
		Start();
		var p = jigsaw.pieces;
		for(int i = 0; i < 3; i++)
			DropInPlace(p[i]);
		// Only the fourth placement finishes the board, and dropping that piece again logs no
		// second completion.
		Assert.False(jigsaw.finished);
		DropInPlace(p[3]);
		Assert.True(jigsaw.finished);
		DropInPlace(p[3]);
		Run(3);
		Assert.Single(GA.events, e => e.Contains(":Completed:"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PointOpaqueReadsTheBitUnderThePoint()
	{
		Start();
		var piece = jigsaw.pieces[0];
		// Among these probes only (-1, 1) reads opaque, and the point at x -3.5 off the piece
		// reads false.
		piece.opaqueData = new byte[] { 2, 2, 1 };
		Assert.True(Opaque(piece, -1, 1));
		Assert.False(Opaque(piece, 1, 1));
		Assert.False(Opaque(piece, -1, -1));
		Assert.False(Opaque(piece, -3.5f, 1));
		piece.opaqueData = null;
		// With no opacity data, every point reads opaque.
		Assert.True(Opaque(piece, 1, 1));
	}

	static bool Opaque(Piece piece, float x, float y)
	{
		var hit = new RaycastHit();
		hit.point = piece.transform.TransformPoint(new Vector3(x, y));
		return piece.PointOpaque(hit);
	}
}
