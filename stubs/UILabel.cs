// Stand-in for NGUI's UILabel: a text label; nothing is laid out or drawn.
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text = "";

	public void UpdateNGUIText() {
	}
}
