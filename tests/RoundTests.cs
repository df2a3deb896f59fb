/*
 * Checks the life of a round: the shuffle after start, the countdown clock and its label, scoring
 * at the finish, and the best score kept in PlayerPrefs and posted to Facebook. It also covers
 * Restart and the callbacks of the Tween helper. Finish sets the clock, drops every piece in place
 * and runs one second so the completion can settle. Shuffled holds when every piece is unplaced,
 * has its collider on and lies outside the picture.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests : Game
{
	void Finish(float time)
	{
		jigsaw.time = time;
		foreach(var piece in jigsaw.pieces)
			DropInPlace(piece);
		Run(1);
	}

	// every piece free and unplaced, its centre off the 1024×768 picture
	bool Shuffled()
	{
		return jigsaw.pieces.All(p => !p.placed && p.collider.enabled && (Mathf.Abs(p.position.x) > 5.12f || Mathf.Abs(p.position.y) > 3.84f));
	}

	[Fact]
	public void ARoundShufflesThePiecesAroundThePictureAndRunsTheClock()
	{
		scene = Scene.Build();
		Run(0.5f);
		// At 0.5 s there is one piece per mask piece and the restart button is still hidden. By 5
		// s the button is back and the pieces are shuffled.
		Assert.Equal(jigsaw.mask.pieces.Length, jigsaw.pieces.Length);
		Assert.False(loader.restartButtons[0].activeSelf);
		Run(4.5f);
		Assert.True(loader.restartButtons[0].activeSelf);
		Assert.True(Shuffled());
		var time = jigsaw.time;
		Run(2);
		// The clock counts down in real seconds: 2 s later it is about 2 lower, within 0.1 either
		// way.
		Assert.InRange(jigsaw.time, time - 2.1f, time - 1.9f);
		// The label is the escaped glyph, a space and the time with no decimals.
		Assert.Equal(string.Format("\uf017 {0:0}", jigsaw.time), scene.timer.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FinishingTurnsLeftoverTimeIntoPointsAndKeepsAndPostsTheBestScore()
	{
		Start();
		FB.IsLoggedIn = true;
		PlayerPrefs.SetString(jigsaw.id, "saved");
		// Finishing with 23 s left scores 5, stores the score as the best and posts it, opens the
		// tournament, and removes the saved progress.
		Finish(23);
		Assert.True(jigsaw.finished);
		Assert.Equal(5, jigsaw.score);
		Assert.Equal(5, PlayerPrefs.GetInt("bestScore0"));
		Assert.Equal(5, FB.scores[FB.UserName]);
		Assert.Contains("Image:0:Puzzle:0:Completed:5", GA.events);
		Assert.True(loader.tournament.activeSelf);
		Assert.Equal(FB.UserName + " 5", scene.scoresLabel.text);
		Assert.False(PlayerPrefs.HasKey(jigsaw.id));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OnlyATimedRoundNotAutoCompletedKeepsItsBestScore()
	{
		PlayerPrefs.SetInt("bestScore0", 2);
		Start();
		FB.IsLoggedIn = true;
		loader.disableTime();
		// Neither the untimed 5, the autocompleted 0 nor the 0 from finishing with 1 s left
		// replaces the best of 2, and none of them is posted.
		Finish(23);
		Assert.Equal(5, jigsaw.score);
		jigsaw.Restart();
		Run(4);
		jigsaw.EnableAutoComplete();
		Run(2);
		Assert.True(jigsaw.finished);
		Assert.Equal(0, jigsaw.score);
		jigsaw.Restart();
		Run(4);
		Finish(1);
		Assert.Equal(0, jigsaw.score);
		Assert.Equal(2, jigsaw.bestScore);
		Assert.Equal(2, PlayerPrefs.GetInt("bestScore0"));
		Assert.Empty(FB.scores);
	}

	[Fact]
	public void RestartRebuildsAndShufflesTheBoardWithAFullClock()
	{
		Start();
		var old = jigsaw.pieces;
		DropInPlace(old[0]);
		Engine.Pause(true);
		jigsaw.Restart();
		// Restart sets the clock to 60 at once and hides the restart button. 4 s later the clock
		// lies between 55 and 57.
		Assert.Equal(60, jigsaw.time);
		Assert.False(loader.restartButtons[0].activeSelf);
		Run(4);
		// The old pieces are destroyed, which Unity's == reports as null.
		Assert.True(old[0] == null);
		Assert.True(Shuffled());
		Assert.True(loader.restartButtons[0].activeSelf);
		Assert.InRange(jigsaw.time, 55, 57);
		// Laid out without the animation, the board is shuffled at once and the restart button still comes back.
		jigsaw.randomizePieces.animate = false;
		jigsaw.Restart();
		Assert.True(Shuffled());
		// Without the animation, the button returns within 1.1 s.
		Run(1.1f);
		Assert.True(loader.restartButtons[0].activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AStoppedTweenRunsOnFinalNotOnCompleteAndADelayFiresOnceOnTime()
	{
		var calls = "";
		Tween.Value(1, 0).Tags("t").OnComplete(() => calls += "c").OnFinal(() => calls += "f").Start();
		Tween.Delay(0.5f, () => calls += "d").Start();
		// Stopping tag t at 0.1 s fires only OnFinal, never OnComplete. The 0.5 s delay has not
		// fired at 0.4 s and fires exactly once by 1.4 s.
		Run(0.1f);
		Tween.Stop("t");
		Run(0.3f);
		Assert.Equal("f", calls);
		Run(1);
		Assert.Equal("fd", calls);
	}
}
