// Stand-in for PlayMaker's PlayMakerFSM: the scene's state machine; the host registers the handlers of its events.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour {
	static List<PlayMakerFSM> all = new List<PlayMakerFSM>();
	Dictionary<string, List<Action>> handlers = new Dictionary<string, List<Action>>();

	public void On( string eventName, Action handler ) {
		if( !handlers.ContainsKey( eventName ) ) handlers[eventName] = new List<Action>();
		handlers[eventName].Add( handler );
		if( !all.Contains( this ) ) all.Add( this );
	}

	/// <summary>
	/// Calls the delegates at once, unlike PlayMaker, where an event drives state machine
	/// transitions.
	/// </summary>
	public static void BroadcastEvent( string eventName ) {
		Debug.Log( "fsm event: " + eventName );
		all.RemoveAll( f => f == null );
		foreach( var fsm in all.ToArray() ) {
			if( fsm == null || !fsm.handlers.ContainsKey( eventName ) ) continue;
			foreach( var h in fsm.handlers[eventName].ToArray() ) h();
		}
	}
}
