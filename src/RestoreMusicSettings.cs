using UnityEngine;

public class RestoreMusicSettings : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		// This defaults to 1 when nothing is saved. The 0 or 1 flag is used directly as the
		// volume, so "on" means full volume.
		int sound = PlayerPrefs.GetInt("SoundOn", 1);
		
		SoundManager.SetVolumeMusic(sound);
		SoundManager.SetVolumeSFX(sound);
		
		print ("sound: " + sound);
		
	}
}
