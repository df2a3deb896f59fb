// Stand-in for Everyplay, the video recording service: it keeps and says its state.
using System.Collections.Generic;
using UnityEngine;

public class Everyplay {
	public static readonly Everyplay SharedInstance = new Everyplay();

	public bool isRecording;
	public Dictionary<string, object> metadata = new Dictionary<string, object>();
	public int playbacks;

	/// <summary>
	/// Only flags and logs; unlike Everyplay, no video is captured.
	/// </summary>
	public void StartRecording() {
		isRecording = true;
		Debug.Log( "everyplay: recording" );
	}

	public void StopRecording() {
		isRecording = false;
		Debug.Log( "everyplay: stopped" );
	}

	public void SetMetadata( string key, object value ) {
		metadata[key] = value;
		Debug.Log( "everyplay: " + key + " = " + value );
	}

	public void PlayLastRecording() {
		playbacks++;
		Debug.Log( "everyplay: playing the last recording" );
	}
}
