/*
 * Builds by hand the objects the game's components expect and wires them to each other: camera,
 * sound controls, the jigsaw with its helpers and labels, the loader with its UI panels, the
 * Facebook panel, hints, the link and video objects, and two PlayMaker event handlers. The jigsaw
 * and loader objects are made inactive while their fields are filled, and only the loader is
 * switched on, at the very end. Scene's fields keep the parts that Program reads and drives,
 * several of them shared with the jigsaw, loader or Facebook manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Builds in code what the game's Unity scene holds: the camera, the jigsaw, the loader with its UI, the sound
/// settings, the tournament panel and the PlayMaker handlers that join loading to the game.
/// </summary>
public class Scene
{
	public Camera camera;
	public Jigsaw.Jigsaw jigsaw;
	public JigsawLocalPuzzleLoader loader;
	public FacebookManager fbManager;
	public UILabel timer, scoreLabel, timeLabel, titleLabel, scoresLabel;
	public UISlider musicSlider, soundSlider;
	public UIToggle soundOn, soundOff;
	public ShowHUDText[] hints;
	public openurl openurl;
	public MediaPlayerSample mediaPlayer;

	/// <summary>
	/// Makes a new object holding only a T; a null parent leaves it at the root.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component, new()
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	static GameObject Panel(string name, bool active = true)
	{
		var go = new GameObject(name);
		go.SetActive(active);
		return go;
	}

	public static Scene Build(bool loadFromWeb = false, string dataUrl = "")
	{
		var scene = new Scene();
		scene.camera = Add<Camera>("camera");
		scene.camera.orthographic = true;
		// The view is 15.36 world units tall, and z = -10 puts the camera in front of the board,
		// where pieces lie at z 0 or just below.
		scene.camera.orthographicSize = 7.68f;
		scene.camera.transform.localPosition = new Vector3(0, 0, -10);

		// Sound settings are restored before the sliders read them.
		Add<RestoreMusicSettings>("sound");
		scene.musicSlider = Add<SetSMMusicVolume>("musicVolume").GetComponent<UISlider>();
		scene.soundSlider = Add<SetSMSoundVolume>("soundVolume").GetComponent<UISlider>();
		var toggles = Add<SetVolumeToggleValue>("volumeToggles");
		// The same toggles go to the volume settings and to Scene, and Program's click finds them
		// by their names.
		toggles.onToggle = scene.soundOn = Add<UIToggle>("soundOn");
		toggles.offToggle = scene.soundOff = Add<UIToggle>("soundOff");

		var jigsawObject = new GameObject("jigsaw");
		// Kept inactive while its fields are filled; the changePuzzle handler tests activeSelf to
		// tell whether a game is running.
		jigsawObject.SetActive(false);
		var jigsaw = scene.jigsaw = jigsawObject.AddComponent<Jigsaw.Jigsaw>();
		jigsaw.id = "jigsaw";
		// Helpers, touch manager, randomizer and creator are plain objects, not components, so
		// they are made with new.
		jigsaw.helpers = new Jigsaw.Jigsaw.Helpers();
		jigsaw.touchManager = new Jigsaw.TouchManager();
		jigsaw.randomizePieces = new Jigsaw.RandomizePieces();
		jigsaw.creator = new Jigsaw.Creator {
			pieceShader = Shader.Find("Jigsaw/Piece"),
			clippedPieceShader = Shader.Find("Jigsaw/ClippedPiece"),
			piecePlacedTransformShader = Shader.Find("Jigsaw/PiecePlacedTransform"),
			piecePlacedShader = Shader.Find("Jigsaw/PiecePlaced"),
			shadowShader = Shader.Find("Jigsaw/Shadow"),
			pieceShineShader = Shader.Find("Jigsaw/PieceShine"),
			imageShader = Shader.Find("Jigsaw/Image"),
			borderShader = Shader.Find("Jigsaw/Border"),
			backgroundShader = Shader.Find("Jigsaw/Background"),
			pieceShineTexture = new Texture2D(64, 64),
			pieceTransformTexture = new Texture2D(64, 64),
			borderTexture = new Texture2D(64, 64)
		};
		// Each label is shared by the jigsaw and Scene; Look prints those that are active and not
		// empty.
		jigsaw.timer = scene.timer = Add<UILabel>("timer");
		jigsaw.scoreLabel = scene.scoreLabel = Add<UILabel>("score");
		jigsaw.timeLabel = scene.timeLabel = Add<UILabel>("time");

		var loaderObject = new GameObject("loader");
		loaderObject.SetActive(false);
		// The loader and the jigsaw hold each other, through jl and jigsaw.
		var loader = scene.loader = jigsaw.jl = loaderObject.AddComponent<JigsawLocalPuzzleLoader>();
		loader.jigsaw = jigsaw;
		loader.loadFromWeb = loadFromWeb;
		loader.dataUrl = dataUrl;
		loader.numberOfImages = 2;
		loader.numberOfBackgrounds = 2;
		// With loadFromWeb the two mask slots start empty; otherwise both shapes come from
		// Resources.
		loader.masks = loadFromWeb ? new JigsawMask[2] : new[] { Resources.Load<JigsawMask>("shapes/0"), Resources.Load<JigsawMask>("shapes/1") };
		loader.restartButtons = new[] { Panel("buttonRestart") };
		loader.buttonAuto = Panel("buttonAuto");
		loader.buttonMenu = Panel("buttonMenu");
		loader.buttonInvite = Panel("buttonInvite");
		loader.avatarImage = Panel("avatar");
		loader.titleLabel = scene.titleLabel = Add<UILabel>("title");
		// The title tween sits on the title label's own object.
		loader.playTween = scene.titleLabel.gameObject.AddComponent<UIPlayTween>();
		loader.toggleMenu = Add<UIToggle>("menu").gameObject;
		loader.progressBar = Add<UIProgressBar>("progress");
		// Hidden at first; Look prints the bar's value only while it is active.
		loader.progressBar.gameObject.SetActive(false);
		// Starts inactive, so the login panel and the scores label parented under it count as
		// hidden too, through activeInHierarchy.
		loader.tournament = Panel("tournament", false);
		loader.info = Panel("info");
		loader.timeInfo = Panel("timeInfo");
		// Parenting under timeInfo makes hiding timeInfo hide the time label with it.
		scene.timeLabel.transform.parent = loader.timeInfo.transform;
		loader.soundToggle = scene.soundOn;
		// Each change of soundOn, including a click from Program, now runs loader.ToggleSound.
		EventDelegate.Add(scene.soundOn.onChange, loader.ToggleSound);

		var fbManager = scene.fbManager = loader.fbManager = Add<FacebookManager>("facebook");
		fbManager.loginToFacebookPanel = Panel("loginToFacebook");
		fbManager.loginToFacebookPanel.transform.parent = loader.tournament.transform;
		fbManager.scoresLabel = scene.scoresLabel = Add<UILabel>("scores", loader.tournament.transform);

		var hudText = Add<HUDText>("hudText");
		// Both hints share the one HUDText object made above.
		scene.hints = new[] { Hint("hintMenu", "Open the menu for a new picture or shape", hudText), Hint("hintPieces", "Drag the pieces onto the picture", hudText) };
		loader.hints = scene.hints;

		scene.openurl = Add<openurl>("openurl");
		scene.openurl.url = "http://127.0.0.1:8000/about";

		var video = new GameObject("video");
		video.SetActive(false);
		video.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
		video.AddComponent<MediaPlayerCtrl>();
		scene.mediaPlayer = video.AddComponent<MediaPlayerSample>();
		// The video object is switched on only after its renderer, MediaPlayerCtrl and
		// MediaPlayerSample are all on it.
		video.SetActive(true);

		// The scene's PlayMaker state machines: a shape change unloads the running game, and a loaded shape starts
		// one, loading the picture again when Unload dropped it.
		var fsm = Add<PlayMakerFSM>("fsm");
		// Unloads only while the jigsaw object is active, so a shape change before any game has
		// started does nothing.
		fsm.On("changePuzzle", delegate()
		{
			if(jigsaw.gameObject.activeSelf)
				jigsaw.Unload();
		});
		fsm.On("finishedLoading", delegate()
		{
			jigsaw.StartGame();
			if(jigsaw.image == null)
				loader.StartCoroutine(loader.LoadImage());
		});

		// Switched on last, once every field and both handlers are set.
		loaderObject.SetActive(true);
		return scene;
	}

	/// <summary>
	/// Fills in a ShowHUDText on its own object with a fixed duration and white text.
	/// </summary>
	static ShowHUDText Hint(string name, string message, HUDText hudText)
	{
		var hint = Add<ShowHUDText>(name);
		hint.message = message;
		hint.duration = 3;
		hint.textColor = Color.white;
		hint.ht = hudText;
		return hint;
	}
}
