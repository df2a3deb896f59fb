/*
 * At start, sets the on and off toggles from whether music volume exceeds 0.1.
 */
using UnityEngine;

public class SetVolumeToggleValue : MonoBehaviour
{
	public UIToggle onToggle, offToggle;

	// Use this for initialization
	void Start ()
	
	{
		bool soundOn = SoundManager.GetVolumeMusic() > 0.1f;
		onToggle.value = soundOn;
		offToggle.value = !soundOn;
	}
}
