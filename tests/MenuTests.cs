/*
 * Checks the menu, info and tournament panels, the slideshow, and the autocomplete that starts
 * when the clock reaches zero. Everything is driven through the loader's public methods and
 * simulated time. Placed counts the pieces marked placed. MenuShown reads the value of the menu
 * toggle's UIToggle, which these tests treat as the menu being open.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Game
{
	int Placed()
	{
		return jigsaw.pieces.Count(p => p.placed);
	}

	bool MenuShown()
	{
		return loader.toggleMenu.GetComponent<UIToggle>().value;
	}

	[Fact]
	public void TimeOutDropsThePiecesInPlaceOneByOneAndShowsTheMenu()
	{
		Start();
		// A zero clock starts autocomplete. One piece is placed by 0.15 s, two by 0.45 s and all
		// four by 1.45 s, and then the menu opens.
		jigsaw.time = 0;
		Run(0.15f);
		Assert.True(jigsaw.autocomplete);
		// The restart button stays hidden while autocomplete runs, and it comes back only after
		// the board is complete.
		Assert.False(loader.restartButtons[0].activeSelf);
		Assert.Equal(1, Placed());
		Run(0.3f);
		Assert.Equal(2, Placed());
		Run(1);
		Assert.Equal(4, Placed());
		Assert.True(MenuShown());
		Assert.True(loader.restartButtons[0].activeSelf);
		Assert.False(loader.buttonAuto.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MenuPanelsAndFreeTimeWithTheAutoButton()
	{
		Start();
		loader.ShowMenu();
		Assert.True(MenuShown());
		// ShowMenu raises the showCounter of each hint to exactly 1.
		Assert.All(scene.hints, h => Assert.Equal(1, h.showCounter));
		loader.HideMenu();
		Assert.False(MenuShown());
		Assert.False(scene.titleLabel.gameObject.activeSelf);
		loader.EnableRestart(false);
		loader.EnableAuto(false);
		Assert.False(loader.restartButtons[0].activeSelf || loader.buttonAuto.activeSelf);
		// After disableTime a zero clock no longer starts autocomplete, so no piece is placed
		// during the following second.
		loader.disableTime();
		loader.ShowInfo();
		Assert.False(loader.info.activeSelf);
		Assert.True(loader.buttonMenu.activeSelf);
		jigsaw.time = 0;
		Run(1);
		Assert.Equal(0, Placed());
		// Autocomplete can still be started by hand, and it completes the board in 1.5 s and opens
		// the menu.
		jigsaw.EnableAutoComplete();
		Run(1.5f);
		Assert.Equal(4, Placed());
		Assert.True(MenuShown());
	}

	[Fact]
	public void TheSlideshowCompletesTheBoardThenChangesPictureAndShape()
	{
		Start();
		loader.enableSlideshow();
		Assert.False(loader.buttonMenu.activeSelf || loader.info.activeSelf);
		Assert.True(loader.timeInfo.activeSelf);
		// Timeline from enableSlideshow: nothing is placed at 2.9 s, all is placed by 4.1 s,
		// picture 1 shows by 7.1 s, shape 1 with 9 pieces by 9.6 s, and the picture is still 1 at
		// 11.1 s.
		Run(2.9f);
		Assert.Equal(0, Placed());
		Run(1.2f);
		Assert.Equal(4, Placed());
		Run(3);
		Assert.Equal(1, loader.currentImage);
		Run(2.5f);
		Assert.Equal(1, loader.currentPuzzle);
		Assert.Equal(9, jigsaw.pieces.Length);
		Run(1.5f);
		Assert.Equal(1, loader.currentImage);
		var plays = Everyplay.SharedInstance.playbacks;
		// Stopping ends the recording, adds one playback and stores a level metadata value of 1.
		// It also brings back the menu and info buttons and hides the time info.
		loader.StopSlideshow();
		Assert.False(Everyplay.SharedInstance.isRecording);
		Assert.Equal(plays + 1, Everyplay.SharedInstance.playbacks);
		Assert.Equal(1, Everyplay.SharedInstance.metadata["level"]);
		Assert.False(loader.slideshow || loader.timeInfo.activeSelf);
		Assert.True(loader.buttonMenu.activeSelf && loader.info.activeSelf);
		// Started late in a round, the slideshow solves the board once and changes the picture once.
		Run(11);
		loader.enableSlideshow();
		Run(8);
		// With two pictures, the single change takes index 1 back to 0.
		Assert.Equal(0, loader.currentImage);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheTournamentAsksForLoginThenListsTheScoresBestFirst()
	{
		Start();
		var login = scene.fbManager.loginToFacebookPanel;
		loader.PostScoreOnFacebook(5);
		// A score posted before login records nothing.
		Assert.Empty(FB.scores);
		loader.ShowTournament();
		// Opening the tournament while logged out shows the login panel and hides the menu button.
		Assert.True(loader.tournament.activeSelf && login.activeSelf);
		Assert.False(loader.buttonMenu.activeSelf);
		FB.scores["Ann"] = 3;
		FB.scores["Bob"] = 9;
		scene.fbManager.Login();
		Assert.False(login.activeSelf);
		// After login the scores are listed best first, one name and score per line, joined by
		// newlines.
		Assert.Equal("Bob 9\nAnn 3", scene.scoresLabel.text);
		loader.PostScoreOnFacebook(12);
		// Once logged in, a post stores the score under FB.UserName.
		Assert.Equal(12, FB.scores[FB.UserName]);
		loader.HideTournament();
		// Hiding the tournament clears the scores label and brings the menu button back.
		Assert.Equal("", scene.scoresLabel.text);
		Assert.False(loader.tournament.activeSelf);
		Assert.True(loader.buttonMenu.activeSelf);
	}
}
