// Stand-in for the HUDText plug-in: floating text on the screen; here it keeps and logs the texts.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour {
	public List<string> shown = new List<string>();

	public void Add( object text, Color color, float stayDuration ) {
		shown.Add( text.ToString() );
		Debug.Log( "hud text: " + text );
	}
}
