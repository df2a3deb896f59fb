// Stand-in for NGUI's UIToggle: an on/off value whose change runs the onChange handlers.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour {
	public static UIToggle current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mValue;

	public bool value {
		get { return mValue; }
		set {
			if( value == mValue ) return;
			mValue = value;
			var previous = current;
			current = this;
			EventDelegate.Execute( onChange );
			current = previous;
		}
	}
}
