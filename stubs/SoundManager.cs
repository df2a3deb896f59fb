// Stand-in for the Sound Manager plug-in: music and SFX volumes; the device only says what it would play.
using System.Collections.Generic;
using UnityEngine;

public static class SoundManager {
	static float music = 1, sfx = 1;
	public static List<string> played = new List<string>();

	public static void SetVolumeMusic( float volume ) { music = volume; }
	public static void SetVolumeSFX( float volume ) { sfx = volume; }
	public static void SetVolume( float volume ) { music = sfx = volume; }
	public static float GetVolumeMusic() { return music; }
	public static float GetVolumeSFX() { return sfx; }

	public static AudioClip Load( string name ) {
		return new AudioClip { name = name };
	}

	public static void PlaySFX( AudioClip clip ) {
		Debug.Log( "sfx " + clip.name + " at " + sfx );
		played.Add( clip.name );
	}
}
