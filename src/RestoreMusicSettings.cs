using UnityEngine;

public class RestoreMusicSettings : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		// This defaults to 1 when nothing is saved. The 0 or 1 flag scales the levels the sliders
		// saved, so "on" means those levels and, before any is saved, full volume.
		int sound = PlayerPrefs.GetInt("SoundOn", 1);
		
		SoundManager.SetVolumeMusic(sound * PlayerPrefs.GetFloat("MusicVolume", 1));
		SoundManager.SetVolumeSFX(sound * PlayerPrefs.GetFloat("SoundVolume", 1));
		
		print ("sound: " + sound);
		
	}
}
