/*
 * Shows the configured url in a web view through EtceteraAndroid, then logs it.
 */
using UnityEngine;

public class openurl : MonoBehaviour
{
	public string url;
	
	public void openUrl()
	{
		EtceteraAndroid.showWebView(url);
		print("open url: " + url);
	}
}
