using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

/// <summary>
/// Signs in to Facebook, posts the player's score and lists the app's scores on the tournament panel.
/// </summary>
public class FacebookManager : MonoBehaviour {

	public bool isInit;
	public GameObject loginToFacebookPanel;
	public UILabel scoresLabel;

	public void CallFBInit()
	{
		FB.Init(OnInitComplete);
	}

	void OnInitComplete()
	{
		isInit = true;
		print("facebook initialized");
	}

	// The login panel's button.
	public void Login()
	{
		FB.Login("publish_actions", delegate(FBResult result)
		{
			if(FB.IsLoggedIn)
			{
				loginToFacebookPanel.SetActive(false);
				QueryScores();
			}
		});
	}

	public void PostScoreOnFacebook(int score)
	{
		if(!FB.IsLoggedIn)
			return;
		var form = new Dictionary<string, string>();
		form["score"] = score.ToString();
		FB.API("/me/scores", HttpMethod.POST, delegate(FBResult result)
		{
			print("score posted: " + score);
		}, form);
	}

	// Lists the app's scores best first, one "name score" a line.
	public void QueryScores()
	{
		FB.API("/app/scores", HttpMethod.GET, delegate(FBResult result)
		{
			if(!string.IsNullOrEmpty(result.Error))
			{
				print("scores: " + result.Error);
				return;
			}
			var scores = JsonDocument.Parse(result.Text).RootElement.GetProperty("data").EnumerateArray()
				.OrderByDescending(entry => entry.GetProperty("score").GetInt32())
				.Select(entry => entry.GetProperty("user").GetProperty("name").GetString() + " " + entry.GetProperty("score").GetInt32());
			scoresLabel.text = string.Join("\n", scores);
			scoresLabel.UpdateNGUIText();
		});
	}

	public void UnloadTournament()
	{
		scoresLabel.text = string.Empty;
		scoresLabel.UpdateNGUIText();
	}
}
