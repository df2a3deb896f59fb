// Stand-in for GameAnalytics, the analytics service: it keeps and says the events.
using System.Collections.Generic;
using UnityEngine;

public static class GA {
	public static List<string> events = new List<string>();
	public static readonly GA_API API = new GA_API();

	public class GA_API {
		public readonly GA_Design Design = new GA_Design();
	}

	public class GA_Design {
		public void NewEvent( string eventName ) {
			events.Add( eventName );
			Debug.Log( "GA event: " + eventName );
		}
	}
}
