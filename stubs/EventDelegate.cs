// Stand-in for NGUI's EventDelegate: a callback kept in a handler list.
using System.Collections.Generic;

public class EventDelegate {
	public delegate void Callback();

	public Callback callback;

	public static EventDelegate Add( List<EventDelegate> list, Callback callback ) {
		var d = new EventDelegate { callback = callback };
		list.Add( d );
		return d;
	}

	public static void Execute( List<EventDelegate> list ) {
		foreach( var d in list.ToArray() ) d.Execute();
	}

	public void Execute() {
		if( callback != null ) callback();
	}
}
