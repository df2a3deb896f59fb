/*
 * Checks how the loader cycles pictures, shapes and backdrops on the scene built by the Game base.
 * Each test drives simulated time with Run and reads the outcome from scene labels, PlayerPrefs,
 * materials and the URL recorded by EtceteraAndroid. Shared statics such as
 * EtceteraAndroid.lastUrl are reset before acting. Some tests seed PlayerPrefs before the scene is
 * built so the loader picks those values up at start-up. Titles and links come from text files
 * under Resources/info, one per picture index, and one test writes such a file itself.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class LoaderTests : Game
{
	[Fact]
	public void TheTitleShowsNumberedHidesAfterSevenSecondsAndItsLinkOpens()
	{
		// Cleared first so the final assertion proves that openCurrentPuzzleLinkUrl set it, not an
		// earlier test.
		EtceteraAndroid.lastUrl = null;
		Start();
		Assert.Equal("1/2. Placeholder picture one ", scene.titleLabel.text);
		loader.NextImage();
		// After NextImage the title still shows at 6.5 seconds, numbered as index plus one over
		// the count of 2, with the tween running forward.
		Run(6.5f);
		Assert.Equal("2/2. Placeholder picture two ", scene.titleLabel.text);
		Assert.True(scene.titleLabel.gameObject.activeSelf && loader.playTween.forward);
		// One more second, 7.5 in all, hides the label and reverses the tween.
		Run(1);
		Assert.False(scene.titleLabel.gameObject.activeSelf || loader.playTween.forward);
		loader.openCurrentPuzzleLinkUrl();
		// The link is the one for picture index 1, because NextImage moved the index from 0 to 1.
		Assert.Equal("http://127.0.0.1:8000/info/1", EtceteraAndroid.lastUrl);
	}

	[Fact]
	public void TitlesSplitOffTheirLinkAndAMissingInfoFileLeavesNeither()
	{
		// The file for index 3 has only a title, while the placeholder files carry a title
		// followed by a link.
		var alone = Path.Combine(AppContext.BaseDirectory, "Resources", "info", "3.txt");
		File.WriteAllText(alone, "A title alone");
		EtceteraAndroid.lastUrl = null;
		PlayerPrefs.SetInt("currentImage", 2);
		scene = Scene.Build();
		// Raised after Build but before Run, so the loader reads entries 0 to 3, and index 2 has
		// no file at all.
		loader.numberOfImages = 4;
		Run(5);
		// Deleted before the asserts, so a failing assert does not leave the file behind.
		File.Delete(alone);
		Assert.Equal("Placeholder picture one ", loader.titles[0]);
		Assert.Equal("http://127.0.0.1:8000/info/0", loader.links[0]);
		Assert.Equal("A title alone", loader.titles[3]);
		Assert.Null(loader.links[3]);
		// The missing file leaves both entries null, and because index 2 is current, the title
		// label stays hidden and no URL is opened.
		Assert.Null(loader.titles[2]);
		Assert.False(scene.titleLabel.gameObject.activeSelf);
		loader.openCurrentPuzzleLinkUrl();
		Assert.Null(EtceteraAndroid.lastUrl);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void NextPictureWrapsAroundIsSavedAndReplacesTheImage()
	{
		Start();
		loader.NextImage();
		Run(1);
		// With two pictures NextImage goes 0 to 1 and then back to 0, and the saved index and the
		// texture name follow it.
		Assert.Equal(1, PlayerPrefs.GetInt("currentImage"));
		Assert.Equal("1", jigsaw.image.name);
		// Assert.Same checks reference equality, so the piece materials must hold the jigsaw's own
		// texture object.
		Assert.Same(jigsaw.image, jigsaw.creator.pieceMaterials[0].mainTexture);
		Assert.Same(jigsaw.image, jigsaw.creator.piecePlacedTransformMaterials[0].mainTexture);
		loader.NextImage();
		Run(1);
		Assert.Equal(0, PlayerPrefs.GetInt("currentImage"));
		Assert.Equal("0", jigsaw.image.name);
	}

	[Fact]
	public void NextShapeUnloadsAndRestartsWithItsPiecesAndBestScore()
	{
		// bestScore1 is the key for shape index 1, so switching to that shape must load 4 as the
		// best score.
		PlayerPrefs.SetInt("bestScore1", 4);
		Start();
		var old = jigsaw.pieces;
		// Placing one piece gives the board progress, and after the switch a saved entry under
		// jigsaw.id is expected.
		DropInPlace(old[0]);
		loader.NextPuzzle();
		Run(5);
		// The old pieces are destroyed, which Unity's overloaded == reports as null.
		Assert.True(old[0] == null && PlayerPrefs.HasKey(jigsaw.id));
		Assert.Equal(1, PlayerPrefs.GetInt("currentPuzzle"));
		Assert.Same(loader.masks[1], jigsaw.mask);
		// Shape 1 has 9 pieces against 4 for shape 0, and all of them start unplaced.
		Assert.Equal(9, jigsaw.pieces.Length);
		Assert.All(jigsaw.pieces, p => Assert.False(p.placed));
		Assert.True(loader.restartButtons[0].activeSelf);
		Assert.Equal(4, jigsaw.bestScore);
		Assert.Same(jigsaw.image, jigsaw.creator.imageMaterial.mainTexture);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void NextBackdropChangesTheBoardTextureAndIsSaved()
	{
		Start();
		loader.NextBackground();
		Assert.Equal("1", jigsaw.creator.backgroundMaterial.mainTexture.name);
		Assert.Equal(1, PlayerPrefs.GetInt("currentBackground"));
		// Restart keeps the chosen backdrop, and a second NextBackground wraps 1 back to 0.
		jigsaw.Restart();
		Assert.Equal("1", jigsaw.creator.backgroundMaterial.mainTexture.name);
		loader.NextBackground();
		Assert.Equal("0", jigsaw.creator.backgroundMaterial.mainTexture.name);
		Assert.Equal(0, PlayerPrefs.GetInt("currentBackground"));
	}
}
