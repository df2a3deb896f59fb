// Stand-in for NGUI's UIPlayTween: plays its tweens forward or back; here it only keeps the calls.
using UnityEngine;

public class UIPlayTween : MonoBehaviour {
	public bool forward;
	public int plays;

	public void Play( bool forward ) {
		this.forward = forward;
		plays++;
	}
}
