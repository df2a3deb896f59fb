/*
 * Drives a jigsaw game's content and menus. It picks the image, puzzle shape and background by
 * index, restores and saves those indices in PlayerPrefs, and loads them from Resources or, when
 * loadFromWeb is set, by download from dataUrl. Start restores the indices and launches the
 * LoadImage and LoadPuzzle coroutines, which hand the texture and mask to the jigsaw and then
 * broadcast PlayMaker events to announce that loading is done. The Next methods advance an index
 * with wraparound, save it and reload. Downloads share one progress bar through a running counter,
 * and slideshow mode hides the menu and chains image and puzzle changes.
 */
using UnityEngine;
using System.Collections;
using Jigsaw;
using System;
using System.Text.RegularExpressions;

public class JigsawLocalPuzzleLoader : MonoBehaviour {

	public bool loadFromWeb;

	public bool slideshow = false;
	/// <summary>
	/// Index into the puzzles and info resources; it wraps to 0 at numberOfImages.
	/// </summary>
	public int currentImage;
	/// <summary>
	/// Index into masks; it also keys the saved best score as "bestScore" plus this index.
	/// </summary>
	public int currentPuzzle;
	public int currentBackground;

	/// <summary>
	/// Puzzle shapes by index; in web mode a null slot means the shape is not downloaded yet, and
	/// the first load fills it.
	/// </summary>
	public JigsawMask[] masks;

	public GameObject[] restartButtons;
	public GameObject buttonAuto;
	public GameObject buttonMenu;
	public GameObject buttonInvite;

	public GameObject avatarImage;

	public string dataUrl = string.Empty;
	
	public string[] titles;
	public string[] links;
	public UILabel titleLabel;
	public UIPlayTween playTween;
	public Jigsaw.Jigsaw jigsaw;

	public bool facebookIntegration = true;
	public bool gameAdsIntegration = true;
	public bool everyplayIntegration = true;
	public FacebookManager fbManager;

	// must match with the index in resources/puzzles/
	public int numberOfImages = 1;
	public int numberOfBackgrounds = 1;

	public GameObject toggleMenu;
	public UIProgressBar progressBar;
	public GameObject tournament;

	public GameObject info;
	public GameObject timeInfo;

	public UIToggle soundToggle;

	public ShowHUDText[] hints;

	public MediaPlayerCtrl mediaPlayer;

	/// <summary>
	/// Count of downloads in progress; the progress bar stays visible until this drops back to 0.
	/// </summary>
	int downloads;

	// Use this for initialization
	void Start () {

		if(!facebookIntegration)
		{
			buttonInvite.SetActive(false);
			avatarImage.SetActive(false);
		}
		// A missing key reads as 0, and a saved index at or past the current count falls back to
		// the first entry.
		currentImage = PlayerPrefs.GetInt("currentImage");
		if(currentImage >= numberOfImages)
			currentImage = 0;

		currentPuzzle = PlayerPrefs.GetInt("currentPuzzle");
		if(currentPuzzle >= masks.Length)
			currentPuzzle = 0;
		
		currentBackground = PlayerPrefs.GetInt("currentBackground");
		if(currentBackground >= numberOfBackgrounds)
			currentBackground = 0;

		// Only the creator's texture is set here; NextBackground also puts the texture on the
		// background material.
		jigsaw.creator.backgroundTexture = (Texture2D) Resources.Load("backgrounds/" + currentBackground.ToString());
		
		// load current and next puzzles
		StartCoroutine("LoadImage");
		// Both coroutines run side by side, and each broadcasts its own finished event.
		StartCoroutine("LoadPuzzle");
		
		// The best score is stored per puzzle index, not per image.
		jigsaw.bestScore = PlayerPrefs.GetInt("bestScore" + currentPuzzle.ToString());
		
		LoadTitles();
		ShowTitle();
		
		if(facebookIntegration)
			fbManager.CallFBInit();

		ShowInfo();
		
		GA.API.Design.NewEvent("Image:" + currentImage + ":Puzzle:" + currentPuzzle + ":Start");
	}
	
	void LoadTitles()
	{
		titles = new string[numberOfImages];
		links = new string[numberOfImages];	
		for(int i = 0; i < numberOfImages; i++)
		{
			// Each info text holds a title with an optional link; a missing or empty file leaves
			// both entries null, which ShowTitle treats as no title.
			TextAsset data = (TextAsset) Resources.Load("info/" + i.ToString(), typeof(TextAsset));
			string str = null;
			if(data != null)
			{
				str = data.text;
				if(!string.IsNullOrEmpty(str))
				{
					string[] result = Regex.Split(str, "((mailto\\:|(news|(ht|f)tp(s?))\\://){1}\\S+)");
					if(result.Length > 1)
					{
						links[i] = result[1];
					}
					else
					{
						links[i] = null;
					}
					titles[i] = links[i] != null ? str.Replace(links[i], string.Empty) : str;
				}
			}
		}
	}
	
	public void openCurrentPuzzleLinkUrl()
	{
		string url = links[currentImage];
		
		if( !string.IsNullOrEmpty(url))
			openUrlCrossPlatform(url);
	}

	public void PostScoreOnFacebook(int score)
	{
		if(facebookIntegration)
			fbManager.PostScoreOnFacebook(score);
	}

	void openUrlCrossPlatform( string url )
	{
		print("open url: " + url);
		EtceteraAndroid.showWebView(url);
	}

	public void showImage()
	{
		StartCoroutine("LoadImage");
		ShowTitle();
		
		// After an image change the title stays up for 7 seconds.
		Tween.Delay(7f, delegate()
		{
			HideTitle();

		});
	}
	
	public void ShowTitle()
	{
		if(!string.IsNullOrEmpty(titles[currentImage]))
		{
			print("show title: " + titles[currentImage]);
			titleLabel.gameObject.SetActive(true);
			// Shows a 1-based position: image index 2 of 10 gives "3/10. " before the title.
			titleLabel.text = (currentImage + 1).ToString() + "/" + numberOfImages.ToString() + ". " +  titles[currentImage];
			titleLabel.UpdateNGUIText();
			playTween.Play(true);
		}
		else
		{
			print("hide title");
			HideTitle();
		}
	}
	
	public void HideTitle()
	{
		playTween.Play(false);
		titleLabel.gameObject.SetActive(false);
	}
	
	public void NextImage()
	{
		StartCoroutine(changeImage(0));
	}
	
	public IEnumerator changeImage(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		currentImage++;
		if(currentImage >= numberOfImages)
		{
			currentImage = 0;
		}
		// Saved so the same image opens on the next launch.
		PlayerPrefs.SetInt("currentImage", currentImage);
		showImage();
	}
	
	public void NextPuzzle()
	{
		StartCoroutine(changePuzzle(0));
	}
	
	public IEnumerator changePuzzle(float delay)
	{
		yield return new WaitForSeconds(delay);

		// This event goes out before the new mask starts loading; LoadPuzzle broadcasts
		// finishedLoading once it is set.
		PlayMakerFSM.BroadcastEvent("changePuzzle");
		currentPuzzle++;
		if(currentPuzzle >= masks.Length)
		{
			currentPuzzle=0;
		}

		StartCoroutine("LoadPuzzle");
		PlayerPrefs.SetInt("currentPuzzle", currentPuzzle);

		// Reloads the best score so the jigsaw compares against the new puzzle's record.
		jigsaw.bestScore = PlayerPrefs.GetInt("bestScore" + currentPuzzle.ToString());
	}
	
	public void NextBackground()
	{
		currentBackground++;
		if(currentBackground >= numberOfBackgrounds)
			currentBackground=0;
		
		// Sets the live material as well as the creator's texture.
		jigsaw.creator.backgroundMaterial.mainTexture = jigsaw.creator.backgroundTexture = (Texture2D) Resources.Load("backgrounds/" + currentBackground.ToString());
		PlayerPrefs.SetInt("currentBackground", currentBackground);
	}


	
	public void EnableRestart(bool enable)
	{
		foreach(GameObject go in restartButtons)
		{
			go.SetActive(enable);
		}
	}
	
	public void EnableAuto(bool enable)
	{
		buttonAuto.SetActive(enable);
	}
	
	public void ShowMenu()
	{
		var toggle = toggleMenu.GetComponent<UIToggle>();
		if(!toggle.value)
			toggle.value = true;
		
		ShowMenuHints();
	}
	
	public void ShowTournament()
	{
		// The tournament opens only once the Facebook manager reports it is initialised; otherwise
		// this call does nothing.
		if(facebookIntegration && fbManager.isInit)
		{
			tournament.SetActive(true);
			buttonMenu.SetActive(false);
	
			if(FB.IsLoggedIn)
			{
				fbManager.loginToFacebookPanel.SetActive(false);
				fbManager.QueryScores();
			}
			else
			{
				fbManager.loginToFacebookPanel.SetActive(true);
			}
		}		
	}
	
	public void HideTournament()
	{		
		if(facebookIntegration)
			fbManager.UnloadTournament();
		tournament.SetActive(false);

		// The menu button stays hidden while a slideshow runs.
		if(!slideshow)
			buttonMenu.SetActive(true);
	}
	
	public void HideMenu()
	{
		var toggle = toggleMenu.GetComponent<UIToggle>();
		if(toggle.value)
			toggle.value = false;
		
		HideTitle();

	}
	
	IEnumerator LoadPuzzle()
	{
		
		if(loadFromWeb)
		{
			// load if it's not loaded yet
			if(masks[currentPuzzle] == null)
			{
				print ("puzzle url: " + dataUrl + "/shape" + currentPuzzle + ".unity3d");
				// Version 1 lets a cached bundle for this URL be reused instead of downloaded
				// again.
				WWW www = WWW.LoadFromCacheOrDownload(dataUrl + "/shape" + currentPuzzle + ".unity3d", 1);
				StartCoroutine(UpdateProgressBar(www));
				yield return www;
				
	
				AssetBundle bundle = www.assetBundle;
				// A failed download is only logged; with no shape, no game starts.
				if(bundle == null)
				{
					Debug.Log(www.error);
					yield break;
				}
				// Only the asset named "data" becomes the mask; storing it in masks lets later
				// visits skip the download.
				UnityEngine.Object[] objects = bundle.LoadAll();
				foreach(UnityEngine.Object obj in objects)
				{					
					if(obj.name == "data")
					{
						jigsaw.mask = obj as JigsawMask;
						print ("found data file for puzzle");
						masks[currentPuzzle] = obj as JigsawMask;
					}
				}			
				// Unloading with false frees the bundle but keeps the loaded mask usable.
				bundle.Unload(false);
			}
			else
			{
				jigsaw.mask = masks[currentPuzzle];
				print ("loaded shape from memory");
			}

		}
		// load from local file
		else
		{	
			jigsaw.mask = masks[currentPuzzle];
		}
		
		// Waits one frame before announcing the load.
		yield return null;
		PlayMakerFSM.BroadcastEvent("finishedLoading");
	}
	
	public IEnumerator LoadImage()
	{
		if(loadFromWeb)
		{
			print ("loading from web");
			string imageUrl = dataUrl + "/puzzles/" + currentImage + ".jpg";
			print ("loading image: " + imageUrl);
			WWW www = new WWW(imageUrl);
			StartCoroutine(UpdateProgressBar(www));
			yield return www;
			// A failed request is only logged, and its texture is still applied below.
			if(!string.IsNullOrEmpty(www.error))
				Debug.Log (www.error);
			print ("load image finished");
			// fix repeat bug
			www.texture.wrapMode = TextureWrapMode.Repeat;
			
			jigsaw.image = www.texture;
			jigsaw.image.wrapMode = TextureWrapMode.Repeat;
			jigsaw.creator.SetImage(www.texture);
		}
		else
		{
			print ("loading local image from resources");
			Texture2D tex = (Texture2D) Resources.Load("puzzles/" + currentImage.ToString());
			// A missing texture is only logged, and null is still passed to the jigsaw.
			if(tex == null)
			{
				print ("tex not found!");
			}
			jigsaw.image = tex; // the original image
			jigsaw.creator.SetImage(tex);
		}

		yield return null;
		PlayMakerFSM.BroadcastEvent("finishedLoadingImage");
	}

	public IEnumerator ChangeImage()
	{
		// Unlike LoadImage, this downloads from dataUrl whatever loadFromWeb says and updates only
		// the creator, not jigsaw.image.
		string imageUrl = dataUrl + "/puzzles/" + currentImage + ".jpg";
		print ("loading image: " + imageUrl);
		WWW www = new WWW(imageUrl);
		StartCoroutine(UpdateProgressBar(www));
		yield return www;
		if(!string.IsNullOrEmpty(www.error))
			Debug.Log (www.error);

		print ("setting image");
		jigsaw.creator.SetImage(www.texture);
		PlayMakerFSM.BroadcastEvent("finishedLoadingImage");

	}
	
	/// <summary>
	/// Shows the shared progress bar while downloads run and hides it when the last one is done.
	/// </summary>
	IEnumerator UpdateProgressBar(WWW www)
	{
		// Start downloads an image and a shape at once, so the counter reaches 2; when the first
		// finishes it drops to 1, and the bar stays up until the second ends.
		downloads++;
		progressBar.gameObject.SetActive(true);
		while(!www.isDone)
		{
			progressBar.value = www.progress;
			yield return null; 
		}
		if(--downloads == 0)
			progressBar.gameObject.SetActive(false);		
	}
	
	
	public void StopSlideshow()
	{
		if(everyplayIntegration)
		{
			// The recording is stopped, tagged with the puzzle index and a score of 0, and then
			// played back.
			Everyplay.SharedInstance.StopRecording();
			Everyplay.SharedInstance.SetMetadata("level", currentPuzzle);
			Everyplay.SharedInstance.SetMetadata("score", 0);
			Everyplay.SharedInstance.PlayLastRecording();
		}

		disableSlideshow();
	}

	public void disableSlideshow()
	{
		slideshow = false;
		timeInfo.SetActive(false);
		buttonMenu.SetActive(true);
		ShowInfo();
		
		print ("disabled slideshow");
	}
	
	public void enableSlideshow()
	{
		if(everyplayIntegration)
		{
			Everyplay.SharedInstance.StartRecording();
		}
		
		buttonMenu.SetActive(false);
		info.SetActive(false);
		HideMenu();
		slideshow = true;
		
		// A finished puzzle moves on, with a new image after 2 seconds and a new puzzle after 5;
		// an unfinished one is auto-completed after 3 seconds.
		if(jigsaw.finished)
		{
			StartCoroutine(changeImage(2));
			StartCoroutine(changePuzzle(5));
		}
		else
		{
			Tween.Delay(3f, delegate()
			{
				jigsaw.StartCoroutine("AutoComplete");
			});
		}
		timeInfo.SetActive(true);
		
		print ("enabled slideshow");
	}

	public void disableTime()
	{
		info.SetActive(false);
		jigsaw.freeTime = true;
	}

	public void ShowInfo()
	{
		// The menu button and time info swap with slideshow mode, and the info panel is hidden
		// during a slideshow or free time.
		buttonMenu.SetActive(!slideshow);
		timeInfo.SetActive(slideshow);

		if(slideshow || jigsaw.freeTime)
		{
			print (" hide info");
			info.SetActive(false);
		}
		else
		{
			info.SetActive(true);
			print ("show info ");
		}
	}

	public void ToggleSound()
	{
		if(soundToggle.value)
			SoundManager.SetVolume(0.8f);
		else
			SoundManager.SetVolume(0);
		// Saved as 1 or 0 under SoundOn, which RestoreMusicSettings multiplies into the saved
		// volumes on the next launch.
		PlayerPrefs.SetInt("SoundOn", soundToggle.value?1:0);

		print ("sound saved: " + (soundToggle.value?1:0));
	}

	public void ShowMenuHints()
	{
		foreach(ShowHUDText hint in hints)
		{
			hint.Show();
		}
	}


}
