/*
 * Checks that board progress is written to PlayerPrefs under jigsaw.id and read back at the next
 * start. Board turns each piece into a string holding its position to two decimals, its angle
 * rounded to a whole number, its placed flag and its group size, so that two boards compare as
 * equal arrays.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressTests : Game
{
	string[] Board()
	{
		return jigsaw.pieces.Select(p => string.Format("{0:F2} {1:F2} {2:F0} {3} {4}", p.position.x, p.position.y, p.angle, p.placed, p.connectedPieces.Count)).ToArray();
	}

	[Fact]
	public void ProgressIsSavedOnPauseAndQuitAndRestoredAtTheNextStart()
	{
		Start();
		var p = jigsaw.pieces;
		DropInPlace(p[0]);
		// Pausing saves the board and clears the changed flag.
		Engine.Pause(true);
		Assert.True(PlayerPrefs.HasKey(jigsaw.id));
		Assert.False(jigsaw.changed);
		jigsaw.touchManager.DropPieceTo(p[1], p[3].GetPieceConnectPosition(p[1], 0), p[3].angle);
		Assert.Equal(2, p[3].connectedPieces.Count);
		var board = Board();
		Engine.Quit();
		// Quit, then Reset and Start build a fresh game, which must restore the same board.
		Engine.Reset();
		Start();
		Assert.Equal(board, Board());
		Assert.True(jigsaw.pieces[0].placed);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LoadIgnoresNoSaveASaveForAnotherPieceCountAndSavingOff()
	{
		Start();
		Assert.False(jigsaw.Load());
		jigsaw.Save();
		// A fresh, unchanged board writes nothing.
		Assert.False(PlayerPrefs.HasKey(jigsaw.id));
		Prefs.Save(jigsaw.id, new ArrayList { new Hashtable() });
		// A save with one entry does not match the 4 pieces, so Load rejects it.
		Assert.False(jigsaw.Load());
		jigsaw.changed = true;
		jigsaw.Save();
		jigsaw.saveProgress = false;
		// With saveProgress off, Load returns false even though a matching save exists.
		Assert.False(jigsaw.Load());
		jigsaw.saveProgress = true;
		Assert.True(jigsaw.Load());
	}
}
