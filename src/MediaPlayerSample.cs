using UnityEngine;

public class MediaPlayerSample : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Shows the video texture of the MediaPlayerCtrl on this object through its renderer's
		// material.
		renderer.material.mainTexture = GetComponent<MediaPlayerCtrl> ().GetVideoTexture ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
