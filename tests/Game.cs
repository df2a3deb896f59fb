using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the engine afresh with empty PlayerPrefs in a file of its own.
/// </summary>
public abstract class Game : IDisposable
{
	protected const float FRAME = 1 / 30f;
	protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "jigsaw-test-" + Guid.NewGuid() + ".json");
	protected Scene scene;

	protected Game()
	{
		PlayerPrefs.path = prefsFile;
		Engine.Reset();
		GA.events.Clear();
		FB.IsLoggedIn = false;
		FB.scores.Clear();
	}

	// Builds the scene and runs frames until the pieces are shuffled and the restart button is back.
	protected Scene Start(bool loadFromWeb = false, string dataUrl = "")
	{
		scene = Scene.Build(loadFromWeb, dataUrl);
		Run(5);
		return scene;
	}

	protected static void Run(float seconds)
	{
		for(float t = 0; t < seconds; t += FRAME)
			Engine.Frame(FRAME);
	}

	protected static Vector3 Place(Jigsaw.Piece piece)
	{
		return new Vector3(piece.cx, piece.cy) / 100;
	}

	// Drops the piece on its place at angle 0, as AutoComplete does.
	protected void DropInPlace(Jigsaw.Piece piece)
	{
		jigsaw.touchManager.DropPieceTo(piece, Place(piece), 0);
	}

	protected Jigsaw.Jigsaw jigsaw { get { return scene.jigsaw; } }
	protected JigsawLocalPuzzleLoader loader { get { return scene.loader; } }

	public void Dispose()
	{
		File.Delete(prefsFile);
	}
}
