// Stand-in for the movie-texture plug-in's MediaPlayerCtrl: gives the texture the (absent) video decoder would draw into.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour {
	Texture2D videoTexture;

	public Texture2D GetVideoTexture() {
		if( videoTexture == null ) videoTexture = new Texture2D( 16, 16 );
		return videoTexture;
	}
}
