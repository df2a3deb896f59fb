/*
 * Starts the slider at the current music volume, then on each change applies it and saves it as
 * MusicVolume for RestoreMusicSettings.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class SetSMMusicVolume : MonoBehaviour
{
	UISlider mSlider;
	
	void Awake ()
	{
		mSlider = GetComponent<UISlider>();
		mSlider.value = SoundManager.GetVolumeMusic();
		EventDelegate.Add(mSlider.onChange, OnChange);
	}
	
	void OnChange ()
	{
		SoundManager.SetVolumeMusic(UIProgressBar.current.value);
		PlayerPrefs.SetFloat("MusicVolume", UIProgressBar.current.value);
	}
}
