// Stand-in for Prime31 Etcetera's EtceteraAndroid: the device's web view; it says the url it would show.
using UnityEngine;

public static class EtceteraAndroid {
	public static string lastUrl;

	public static void showWebView( string url ) {
		lastUrl = url;
		Debug.Log( "web view: " + url );
	}
}
