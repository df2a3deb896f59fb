/*
 * Checks the extras around the puzzle: sound state kept in PlayerPrefs and set by toggles and
 * sliders, hint pacing, opening a URL, the media player's texture and the MD5 helper. All tests
 * but the MD5 one call Start first, which builds the scene and runs five seconds of frames.
 */
using UnityEngine;
using Xunit;

public class ExtrasTests : Game
{
	[Fact]
	public void SoundIsRestoredToggledAndSetBySliders()
	{
		// Set before Start so the stored value is already there when the scene starts up.
		PlayerPrefs.SetInt("SoundOn", 0);
		Start();
		Assert.Equal(0, SoundManager.GetVolumeSFX());
		Assert.Equal(0, scene.musicSlider.value);
		Assert.True(scene.soundOff.value && !scene.soundOn.value);
		scene.soundOn.value = true;
		Assert.Equal(0.8f, SoundManager.GetVolumeMusic());
		Assert.Equal(1, PlayerPrefs.GetInt("SoundOn"));
		scene.soundOn.value = false;
		Assert.Equal(0, SoundManager.GetVolumeSFX());
		// A default of 1 makes this fail if the key were deleted instead of set to 0.
		Assert.Equal(0, PlayerPrefs.GetInt("SoundOn", 1));
		scene.musicSlider.value = 0.3f;
		scene.soundSlider.value = 0.6f;
		Assert.Equal(0.3f, SoundManager.GetVolumeMusic());
		Assert.Equal(0.6f, SoundManager.GetVolumeSFX());
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("MusicVolume"));
		Assert.Equal(0.6f, PlayerPrefs.GetFloat("SoundVolume"));
		// The next start with the sound on brings back the sliders' levels.
		scene.soundOn.value = true;
		// Quit writes PlayerPrefs to this test's file and Reset reloads them from it, so the
		// second Start reads what the first run saved.
		Engine.Quit();
		Engine.Reset();
		Start();
		Assert.Equal(0.3f, scene.musicSlider.value);
		Assert.Equal(0.6f, scene.soundSlider.value);
	}

	[Fact]
	public void HintsShowAtMostOncePer10SecondsAnd10TimesInAll()
	{
		Start();
		var shown = scene.hints[0].ht.shown;
		jigsaw.freeTime = true;
		Run(3);
		Assert.Equal(2, shown.Count);
		loader.ShowMenuHints();
		Run(8);
		Assert.Equal(2, shown.Count);
		Run(120);
		Assert.Equal(18, shown.Count);
	}

	[Fact]
	public void OpenUrlShowsTheUrlInTheWebView()
	{
		Start();
		scene.openurl.openUrl();
		Assert.Equal(scene.openurl.url, EtceteraAndroid.lastUrl);
	}

	[Fact]
	public void TheMediaPlayerSampleShowsTheVideoTexture()
	{
		Start();
		Assert.Same(scene.mediaPlayer.GetComponent<MediaPlayerCtrl>().GetVideoTexture(), scene.mediaPlayer.renderer.material.mainTexture);
	}

	[Fact]
	public void Md5SumGivesTheKnownDigest()
	{
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Wrapper.Md5Sum("abc"));
	}
}
