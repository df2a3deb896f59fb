/*
 * Starts the slider at the current effects volume, then on each change applies it and saves it as
 * SoundVolume for RestoreMusicSettings.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class SetSMSoundVolume : MonoBehaviour
{
	UISlider mSlider;
	
	void Awake ()
	{
		mSlider = GetComponent<UISlider>();
		mSlider.value = SoundManager.GetVolumeSFX();
		EventDelegate.Add(mSlider.onChange, OnChange);
	}
	
	void OnChange ()
	{
		SoundManager.SetVolumeSFX(UIProgressBar.current.value);
		PlayerPrefs.SetFloat("SoundVolume", UIProgressBar.current.value);
	}
}
