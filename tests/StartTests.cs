/*
 * Seeds saved choices in PlayerPrefs, starts the game, and checks that the loader and the jigsaw
 * take them up. A saved shape index of 2 comes back as 0, while picture 1, backdrop 1 and the best
 * score of 7 are kept, and a start event is logged.
 */
using UnityEngine;
using Xunit;

public class StartTests : Game
{
	[Fact]
	public void StartUpRestoresTheSavedChoicesAndStartsTheGame()
	{
		PlayerPrefs.SetInt("currentImage", 1);
		PlayerPrefs.SetInt("currentPuzzle", 2);
		PlayerPrefs.SetInt("currentBackground", 1);
		PlayerPrefs.SetInt("bestScore0", 7);
		Start();
		Assert.Equal(1, loader.currentImage);
		Assert.Equal(0, loader.currentPuzzle);
		Assert.Equal(1, loader.currentBackground);
		Assert.Equal(7, jigsaw.bestScore);
		Assert.Equal("1", jigsaw.image.name);
		Assert.Equal(4, jigsaw.pieces.Length);
		Assert.Contains("Image:1:Puzzle:0:Start", GA.events);
		Assert.True(loader.fbManager.isInit);
		Assert.True(loader.info.activeSelf);
		Assert.True(jigsaw.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}
}
