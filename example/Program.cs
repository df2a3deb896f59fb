/*
 * Runs the game from a text console: Main builds the scene, steps one frame, then reads stdin line
 * by line and hands each line's words to Run until input ends or a quit command arrives. Run turns
 * a command into mouse or wheel input, a slider or toggle change, or a method call found by
 * reflection. The mouse, scroll, click and slide commands each step one frame afterwards, so the
 * game reacts before the next line is read. Frame pairs each engine step with a real sleep, and
 * Look prints a text snapshot of the pieces, board, shown panels and labels.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Globalization;
using System.Threading;

/// <summary>
/// The host's part: builds the scene, runs frames of 1/30 s in real time and feeds them the commands read from stdin.
/// </summary>
public static class Program
{
	const float FRAME = 1 / 30f;

	public static void Main(string[] args)
	{
		int web = Array.IndexOf(args, "--web");
		// The word after --web is taken as the data url, so --web needs an argument after it.
		var scene = Scene.Build(web >= 0, web >= 0 ? args[web + 1] : "");
		Frame();
		string line;
		while((line = Console.ReadLine()) != null)
		{
			// Runs of spaces give no empty words, so a blank or all-space line is skipped below.
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if(words.Length == 0)
				continue;
			if(words[0] == "quit")
				break;
			Run(scene, words);
		}
		Engine.Quit();
	}

	static void Frame()
	{
		Engine.Frame(FRAME);
		// The cast truncates 33.33 to 33 ms, so real time runs slightly ahead of the 1/30 s steps.
		Thread.Sleep((int) (FRAME * 1000));
	}

	static float Number(string word)
	{
		// Invariant culture makes "0.5" parse the same on every machine locale; a word that is not
		// a number throws.
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	public static void Run(Scene scene, string[] words)
	{
		switch(words[0])
		{
			case "down": case "move": case "up":
				// The flag is true for down and move and false for up, so the button counts as
				// held from down until up.
				Input.Mouse(Number(words[1]), Number(words[2]), words[0] != "up");
				Frame();
				break;
			case "scroll":
				Input.Scroll(Number(words[1]));
				Frame();
				break;
			case "wait":
				// Steps whole frames until the summed frame time reaches S, so wait 0.5 gives
				// about 15 frames and a value of 0 or less gives none.
				for(float t = 0; t < Number(words[1]); t += FRAME)
					Frame();
				break;
			case "click":
				Click(words[1]);
				Frame();
				break;
			case "slide":
				var slider = Named<UISlider>(words[1]);
				if(slider != null)
					slider.value = Number(words[2]);
				else
					Console.WriteLine("nothing to slide: " + words[1]);
				Frame();
				break;
			case "look":
				Look(scene);
				break;
			default:
				Console.WriteLine("commands: down X Y, move X Y, up X Y, scroll D, wait S, click NAME, slide NAME V, look, quit");
				break;
		}
	}

	// The component T on the active object named NAME, or null.
	static T Named<T>(string name) where T : Component
	{
		// Objects are checked in Engine.Objects order; inactive ones and ones without a T are
		// passed over, and the first match wins.
		return Engine.Objects.Where(go => go.activeInHierarchy && go.name == name).Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
	}

	// As a tap on a toggle flips it, or a UI button calls the public method of the scene's component that has it.
	static void Click(string name)
	{
		var toggle = Named<UIToggle>(name);
		if(toggle != null)
		{
			// Setting value runs the toggle's onChange handlers, since the value always changes
			// here.
			toggle.value = !toggle.value;
			return;
		}
		// Looks on every component of every active object for a public method of that name that
		// takes no arguments.
		foreach(var component in Engine.Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents()))
		{
			var method = component.GetType().GetMethod(name, Type.EmptyTypes);
			// A match on a component that is not a MonoBehaviour is passed over and the search
			// goes on.
			if(method != null && component is MonoBehaviour)
			{
				var result = method.Invoke(component, null);
				// Invoking a coroutine method only builds its enumerator, so it has to be started
				// for its body to run.
				if(result is System.Collections.IEnumerator routine)
					((MonoBehaviour) component).StartCoroutine(routine);
				return;
			}
		}
		Console.WriteLine("nothing to click: " + name);
	}

	static string TextureName(Material material)
	{
		return material != null && material.mainTexture != null ? material.mainTexture.name : "none";
	}

	// The renderer's part: says where each piece is on screen, what is on the board, which panels are shown and what
	// the labels read.
	static void Look(Scene scene)
	{
		var camera = scene.camera;
		// The orthographic view is 2 * orthographicSize units tall; for example size 7.68 on a
		// 768-pixel screen gives 50 pixels per unit.
		float pixels = Screen.height / (2 * camera.orthographicSize);
		if(scene.jigsaw.pieces != null)
		{
			foreach(var piece in scene.jigsaw.pieces)
			{
				var world = piece.transform.position;
				// Screen coordinates count from the bottom left, so the camera's own position maps
				// to the screen centre.
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "piece {0} at {1:0} {2:0} angle {3:0} placed {4} group {5}",
					piece.index, (world.x - camera.transform.position.x) * pixels + Screen.width / 2,
					(world.y - camera.transform.position.y) * pixels + Screen.height / 2, piece.angle, piece.placed, piece.connectedPieces.Count));
			}
		}
		var loader = scene.loader;
		Console.WriteLine("board: picture " + TextureName(scene.jigsaw.creator.imageMaterial) + ", backdrop " + TextureName(scene.jigsaw.creator.backgroundMaterial)
			+ ", menu " + (loader.toggleMenu.GetComponent<UIToggle>().value ? "open" : "closed"));
		// The progress bar counts as a panel here, and while it is shown its value is printed
		// after the list with two decimals.
		var panels = loader.restartButtons.Concat(new[] { loader.buttonAuto, loader.buttonMenu, loader.info, loader.timeInfo, loader.tournament,
			scene.fbManager.loginToFacebookPanel, loader.progressBar.gameObject });
		Console.WriteLine("shown: " + string.Join(", ", panels.Where(go => go.activeInHierarchy).Select(go => go.name))
			+ (loader.progressBar.gameObject.activeInHierarchy ? string.Format(CultureInfo.InvariantCulture, " {0:0.00}", loader.progressBar.value) : ""));
		foreach(var label in new[] { scene.timer, scene.scoreLabel, scene.timeLabel, scene.titleLabel, scene.scoresLabel })
		{
			// Hidden labels and empty texts are left out; line breaks become " | " so each label
			// stays on one line.
			if(label.gameObject.activeInHierarchy && !string.IsNullOrEmpty(label.text))
				Console.WriteLine(label.name + ": " + label.text.Replace("\n", " | "));
		}
	}
}
