/*
 * Runs one round of a Unity jigsaw. StartGame builds the pieces through the creator, then restores
 * a saved board or shuffles a new one. Update counts the clock down and redraws the timer, score
 * and clock labels every frame. When time runs out, or in slideshow mode, AutoComplete places
 * every piece and hands control to the loader for the next puzzle or the menu. Completed turns
 * leftover time into score in CountDownTime and keeps a per-puzzle best score in PlayerPrefs.
 * Progress is saved under id through Prefs only while changed is set, and it is removed on restart
 * and on completion.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
using Random = UnityEngine.Random;
 
namespace Jigsaw
{
	public class Jigsaw : MonoBehaviour
	{
		public const float PIECES_SORT_STEP = 1e-5f;
 
		public Texture image;
		public JigsawMask mask;
		public string id;
 
		[Range(0, 180)]
		public float connectAngle = 90;
		public bool saveProgress = true;
		[System.Serializable]
		public class Helpers {
			public bool magnet;
			public bool autorotate;
		}
		public Helpers helpers;
 
		public Creator creator;
		public TouchManager touchManager;
		public RandomizePieces randomizePieces;
		public UILabel timer;
		public UILabel scoreLabel;
		public UILabel timeLabel;
		public int score;
		public int bestScore;

		public bool autocomplete;
		public float time = 60.0f;
		public bool freeTime;

		public JigsawLocalPuzzleLoader jl;

		internal Transform board;
		internal bool paused;
		internal bool finished;
		/// <summary>
		/// Save writes only while this is true; start, restart, completion, a save and a load all
		/// clear it.
		/// </summary>
		internal bool changed;

		internal Piece[] pieces;
		internal LinkedList<Piece> sortedPieces;
 
		// Starter
 
		public void StartGame()
		{
			print("start game");
			if (jl != null) {
				jl.HideTournament();
			}
			paused = true;
			freeTime = false;
			autocomplete = false;
			time = 60.0f;
			score = 0;
			gameObject.SetActive(true);
			touchManager.Init(this);
 
			creator.CreatePieces(this, true);

			jl.ShowInfo();

			if (jl.everyplayIntegration) {
				Everyplay.SharedInstance.StartRecording();
			}

			// A saved board for this id is restored as it was; only when none matches are the
			// pieces shuffled, with restart disabled until FinishedRandomizing runs.
			if (!Load()) {
				if (jl != null) {
					jl.EnableRestart(false);
				}
				randomizePieces.Randomize(this, FinishedRandomizing);
			}

			paused = changed = finished = false;
			SetPreview(false);
		}
 
		// Finalizer
 
		public void Unload()
		{
			finished = true;
			Tween.Stop ("jigsaw-game");
			// Runs after tweens are stopped, so the saved positions are the ones the pieces rest
			// at.
			Save();
			creator.Unload();
			touchManager.Unload();
			gameObject.SetActive(false);
			image = null;
			mask = null;
		}
 
		// Public
 
		public void Restart()
		{
			print("restarting game");
			if (jl.everyplayIntegration) {
				Everyplay.SharedInstance.StopRecording();
			}
			Tween.Stop("move-z");
			Tween.Stop("jigsaw-game");

			StopAllCoroutines();
 
			changed = false;
			finished = true;
			// Shows the preview at full strength (1.0) while the board is torn down.
			SetPreview(true);
 
			creator.Unload();
			touchManager.Unload();
			// A restart shuffles a new board rather than restoring the saved one.
			Delete();
 
			print("starting game");
			StartGame();
		}
 
		public void Completed()
		{
			changed = false;
			finished = true;
 
			SetPreview(false);

			SoundManager.PlaySFX(SoundManager.Load("endofgame"));

			if (!autocomplete) {
				StartCoroutine("CountDownTime");
			} else {
				if (jl.everyplayIntegration) {
					Everyplay.SharedInstance.StopRecording();
				}
			}
 
			Delete();

			// A slideshow's own auto-complete already moves on to the next picture and shape.
			if (jl != null && jl.slideshow && !autocomplete) {
				Tween.Delay(3.0f, () => { StartCoroutine("AutoComplete"); });
			}
		}

		/// <summary>
		/// Every 0.1 s this takes 5 s off the clock and adds one point. With 23 s left the clock
		/// goes 18, 13, 8, 3, then -2, which is clamped to 0, giving 5 points. With 1 s or less
		/// left, the loop never runs.
		/// </summary>
		private IEnumerator CountDownTime() {
			while (time > 1) {
				time -= 5;
				if (time < 1) {
					time = 0;
				}
				score = score + 1;
				var seconds = time % 60;
				timer.text = string.Format("\uf017 {0:0}", seconds);
				timer.UpdateNGUIText();
				if (bestScore == 0) {
					scoreLabel.text = string.Format("\uf005 {0:0}", score);
				} else {
					scoreLabel.text = string.Format("\uf005 {0:0}   \uf091 {1:0}", score, bestScore);
				}
				scoreLabel.UpdateNGUIText();
				SoundManager.PlaySFX(SoundManager.Load("jigsaw-match1"));
				yield return new WaitForSeconds(0.1f);
			}

			if (jl.everyplayIntegration) {
				Everyplay.SharedInstance.StopRecording();
				Everyplay.SharedInstance.SetMetadata ("level", jl.currentPuzzle);
				Everyplay.SharedInstance.SetMetadata ("score", score);
				Everyplay.SharedInstance.PlayLastRecording();
			}

			// The best score is only raised for rounds the player finished with the clock running,
			// and it is stored under a key per puzzle.
			if (score > bestScore && !autocomplete && !freeTime) {
				bestScore = score;
				if (jl != null) {
					PlayerPrefs.SetInt ("bestScore" + jl.currentPuzzle.ToString(), bestScore);
					jl.PostScoreOnFacebook(score);
					print("posted on facebook");
				}
			}

			if (jl != null) {
				if (autocomplete) {
					GA.API.Design.NewEvent("Image:" + jl.currentImage + ":Puzzle:" + jl.currentPuzzle + ":AutoCompleted");
				} else {
					GA.API.Design.NewEvent("Image:" + jl.currentImage + ":Puzzle:" + jl.currentPuzzle + ":Completed:" + score.ToString());
				}
			}
			if (jl.facebookIntegration) {
				jl.ShowTournament();
			}
		}

		public void FinishedRandomizing() {
			if (jl != null) {
				jl.EnableRestart(true);
				if (jl.slideshow) {
					Tween.Delay(3.0f, () => { StartCoroutine("AutoComplete"); });
				}
			}
		}

		private void LateUpdate() {
			touchManager.Update();
		}
 
		// Behaviours
 
		void Update()
		{
			// The clock only runs while pieces exist and the round is neither paused nor finished,
			// and it never goes below 0.
			if (pieces != null && !paused && !finished) {
				time -= Time.deltaTime;
				if (time < 0) {
					time = 0;
				}
			}

			var seconds = time % 60;
			// {0:0} rounds the remaining time to whole seconds.
			timer.text = string.Format("\uf017 {0:0}", seconds);
			timer.UpdateNGUIText();

			if (bestScore == 0) {
				scoreLabel.text = string.Format("\uf005 {0:0}", score);
			} else {
				scoreLabel.text = string.Format("\uf005 {0:0}   \uf091 {1:0}", score, bestScore);
			}
			scoreLabel.UpdateNGUIText();

			timeLabel.text = DateTime.Now.ToString("dd MMMM\nh:mm:ss");
			timeLabel.UpdateNGUIText();

			// In normal play, running out of time starts auto-complete. This check is true on
			// every later frame, but AutoComplete returns at once once the autocomplete flag is
			// set.
			if (time < 1 && !autocomplete && !finished && !freeTime && !jl.slideshow) {
				StartCoroutine("AutoComplete");
			}

			// In a slideshow the round starts at 60 s, so auto-complete begins after about 10 s.
			// Setting finished stops the clock and makes this branch fire only once.
			if (time < 50 && jl != null && jl.slideshow && !finished) {
				finished = true;
				StartCoroutine("AutoComplete");
			}
		}

		public void EnableAutoComplete() {
			StartCoroutine("AutoComplete");
		}

		/// <summary>
		/// Moves the pieces one by one in array order, 0.3 s apart, then either moves the slideshow
		/// on or shows the menu.
		/// </summary>
		private IEnumerator AutoComplete() {
			// Only one auto-complete runs at a time; StartGame clears the flag for the next board.
			if (autocomplete) {
				yield break;
			}
			autocomplete = true;
			if (jl != null) {
				jl.EnableRestart(false);
			}
			if (pieces != null) {
				for (var i = 0; i < pieces.Length; i++) {
					// The target is (cx, cy) divided by 100. For example, cx 250 and cy -100 give
					// (2.5, -1, 0).
					touchManager.DropPieceTo(pieces[i],new Vector3(pieces[i].cx,pieces[i].cy)/100,0);
					yield return new WaitForSeconds(0.3f);
				}
				if (jl != null) {
					if (jl.slideshow) {
						print("slideshow - show next image and play next puzzle");
						jl.StartCoroutine(jl.changeImage(2f));
						jl.StartCoroutine(jl.changePuzzle(5f));
					} else {
						print("game over - enable restart and menu");
						jl.EnableRestart(true);
						jl.EnableAuto(false);
						jl.ShowMenu();
					}
				}
			}
		} 
 
		public void SetPreview(bool visible)
		{
			// A visible preview is drawn at 1.0; a hidden one is drawn at 0.25.
			creator.SetPreview(visible?1.0f:0.25f);
		}
 
		public void Save()
		{
			// Nothing is written without an id, without pieces, or when nothing changed since the
			// last save or load.
			if(saveProgress && changed && !string.IsNullOrEmpty(id) && pieces!=null)
			{
				ArrayList list = new ArrayList(pieces.Length);
				for(int i=0; i<pieces.Length; i++)
				{
                    Piece piece = pieces[i];
                    Hashtable hash = new Hashtable(4);
                    // Casting to Vector2 stores only x and y.
                    hash["position"] = (Vector2)piece.position;
                    hash["angle"] = piece.angle;
                    // The stored connected indices begin with the piece's own index, and Load
                    // checks that first entry.
                    hash["connected"] = piece.connectedPieces.ConvertAll(p => p.index).ToArray();
                    hash["placed"] = piece.placed;
                    list.Add(hash);
				}
 
				Prefs.Save(id,list);
				changed = false;
			}
		}
 
		public bool Load()
		{
			if(!saveProgress)
				return false;
 
			var list = Prefs.Load<ArrayList>(id);
			// A missing save, or one for a different piece count, is ignored, so StartGame
			// shuffles a new board.
			if(list==null || pieces==null || list.Count!=pieces.Length)
				return false;
 
			changed = false;
			for(int i=0; i<pieces.Length; i++)
			{
				var hash = list[i] as Hashtable;
				var piece = pieces[i];
				var connected = (int[])hash["connected"];
				// Entries whose first connected index is not this piece's index are skipped, and
				// those pieces keep their created positions. Load still returns true.
				if(piece.index == connected[0]) {
					piece.placed = (bool)hash["placed"];
					// Indices are resolved against the current pieces array, so the saved order
					// must match the creation order.
					piece.connectedPieces = new List<Piece>(Array.ConvertAll(connected,j => pieces[j]));
					piece.SetInitialPosition((Vector2)hash["position"], (float)hash["angle"]);
				}
			}
 
			return true;
		}
 
		public void Delete()
		{
			// Removing the save makes the next StartGame shuffle instead of restoring.
			if(saveProgress)
				Prefs.Remove(id);
		}
 
		void OnApplicationPause(bool paused)
		{
			// Saves when the app is sent to the background, not when it resumes.
			if(paused)
				Save();
		}
 
		void OnApplicationQuit()
		{
			Save();
		}
 
    }
}
