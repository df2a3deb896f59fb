// Stand-in for the Facebook SDK's FB, the sign-in service: it keeps the scores posted to it and answers score queries from them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public enum HttpMethod { GET, POST }

public class FBResult {
	public string Text;
	public string Error;
}

public static class FB {
	public static bool IsLoggedIn;
	public static string UserName = "Player";
	public static Dictionary<string, int> scores = new Dictionary<string, int>();

	public static void Init( Action onInitComplete ) {
		Debug.Log( "FB: initialized" );
		if( onInitComplete != null ) onInitComplete();
	}

	/// <summary>
	/// Login succeeds at once and ignores the scope, unlike the Facebook SDK, which asks the user
	/// through a dialog.
	/// </summary>
	public static void Login( string scope, Action<FBResult> callback ) {
		IsLoggedIn = true;
		Debug.Log( "FB: logged in as " + UserName );
		if( callback != null ) callback( new FBResult { Text = "" } );
	}

	/// <summary>
	/// Answers from the local scores table instead of sending a Graph API request.
	/// </summary>
	public static void API( string query, HttpMethod method, Action<FBResult> callback, Dictionary<string, string> formData = null ) {
		Debug.Log( "FB: " + method + " " + query );
		var result = new FBResult();
		int score;
		if( !IsLoggedIn ) {
			result.Error = "not logged in";
		} else if( method == HttpMethod.POST && query == "/me/scores" && formData != null && formData.ContainsKey( "score" ) && int.TryParse( formData["score"], out score ) ) {
			scores[UserName] = score;
			result.Text = "true";
		} else if( method == HttpMethod.GET && query.EndsWith( "/scores" ) ) {
			var data = scores.Select( s => new { user = new { name = s.Key }, score = s.Value } );
			result.Text = JsonSerializer.Serialize( new { data } );
		} else {
			result.Error = "unsupported request";
		}
		if( callback != null ) callback( result );
	}
}
