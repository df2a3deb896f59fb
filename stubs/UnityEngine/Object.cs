// Stand-in for the Unity engine's objects, game objects, components, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string _name;
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		/// <summary>
		/// Destruction happens at once here: OnDestroy runs, and components and the object leave
		/// their lists during the call, unlike Unity, which defers Destroy to the end of the
		/// current frame.
		/// </summary>
		public static void Destroy( Object o ) {
			if( o ) o.Kill();
		}

		internal virtual void Kill() {
			destroyed = true;
		}

		static bool Dead( Object o ) {
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==( Object a, Object b ) {
			return ReferenceEquals( a, b ) || Dead( a ) && Dead( b );
		}

		public static bool operator !=( Object a, Object b ) {
			return !( a == b );
		}

		public static implicit operator bool( Object o ) {
			return !Dead( o );
		}

		public override bool Equals( object o ) {
			return base.Equals( o );
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		public Transform transform;
		public int layer;
		bool active = true;

		public GameObject() : this( "New Game Object" ) {
		}

		public GameObject( string name ) {
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add( transform );
			Engine.objects.Add( this );
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy ); }
		}

		/// <summary>
		/// Deactivating calls no OnDisable in this stub, unlike Unity, which calls OnDisable on the
		/// object's enabled behaviours. Here it only stops coroutines whose owners are now
		/// inactive.
		/// </summary>
		public void SetActive( bool value ) {
			if( active == value ) return;
			active = value;
			if( value ) {
				Activate();
			} else {
				foreach( var c in Engine.coroutines ) if( !c.owner.gameObject.activeInHierarchy ) c.done = true;
			}
		}

		void Activate() {
			if( !activeInHierarchy ) return;
			foreach( var m in components.OfType<MonoBehaviour>().ToList() ) m.Enable();
			foreach( var c in transform.children.ToList() ) c.gameObject.Activate();
		}

		public T AddComponent<T>() where T : Component, new() {
			return (T)AddComponent( typeof( T ) );
		}

		public Component AddComponent( Type type ) {
			foreach( RequireComponent r in type.GetCustomAttributes( typeof( RequireComponent ), true ) ) {
				if( !components.Any( r.type.IsInstanceOfType ) ) AddComponent( r.type );
			}
			var c = (Component)Activator.CreateInstance( type );
			c.gameObject = this;
			components.Add( c );
			c.Added();
			if( c is MonoBehaviour m && activeInHierarchy ) m.Enable();
			return c;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		public Component[] GetComponents() {
			return components.ToArray();
		}

		internal override void Kill() {
			foreach( var c in transform.children.ToList() ) Destroy( c.gameObject );
			foreach( var c in components.ToList() ) c.Kill();
			transform.parent = null;
			Engine.objects.Remove( this );
			destroyed = true;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		internal virtual void Added() {
		}

		internal override void Kill() {
			gameObject.components.Remove( this );
			destroyed = true;
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal bool awoken, started;

		internal bool alive {
			get { return !destroyed && enabled && gameObject.activeInHierarchy; }
		}

		internal static MethodInfo Find( Type type, string name, int argc ) {
			var key = ( type, name, argc );
			if( methods.TryGetValue( key, out var found ) ) return found;
			MethodInfo m = null;
			for( var t = type; t != null && m == null; t = t.BaseType ) {
				m = t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ).FirstOrDefault( x => x.Name == name && x.GetParameters().Length == argc );
			}
			return methods[key] = m;
		}

		internal void Call( string name, params object[] args ) {
			var m = Find( GetType(), name, args.Length );
			if( m == null ) return;
			try {
				m.Invoke( this, args );
			} catch( Exception e ) {
				Engine.Fail( e );
			}
		}

		internal void Enable() {
			if( !awoken ) {
				awoken = true;
				Call( "Awake" );
			}
			if( enabled && !destroyed ) Call( "OnEnable" );
		}

		public Coroutine StartCoroutine( string methodName ) {
			var m = Find( GetType(), methodName, 0 );
			if( m == null || !typeof( IEnumerator ).IsAssignableFrom( m.ReturnType ) ) {
				Engine.Fail( new MissingMethodException( GetType().Name, methodName ) );
				return null;
			}
			return StartCoroutine( (IEnumerator)m.Invoke( this, null ) );
		}

		public Coroutine StartCoroutine( IEnumerator routine ) {
			var c = new Coroutine { owner = this, routine = routine };
			Engine.coroutines.Add( c );
			c.Step();
			return c;
		}

		public void StopAllCoroutines() {
			foreach( var c in Engine.coroutines ) if( c.owner == this ) c.done = true;
		}

		public static void print( object message ) {
			Console.WriteLine( message );
		}

		/// <summary>
		/// No OnDisable comes before OnDestroy here, unlike Unity, which disables an active
		/// behaviour before destroying it.
		/// </summary>
		internal override void Kill() {
			Call( "OnDestroy" );
			StopAllCoroutines();
			base.Kill();
		}
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		object wait;
		int frame;
		double start;

		internal bool due {
			get {
				if( done || Engine.frame <= frame ) return false;
				if( wait is WaitForSeconds w ) return Time.now + 1e-5 >= start + w.seconds;
				if( wait is WWW www ) return www.isDone;
				return true;
			}
		}

		internal void Step() {
			bool more = false;
			try {
				more = routine.MoveNext();
			} catch( Exception e ) {
				Engine.Fail( e );
			}
			if( !more ) {
				done = true;
				return;
			}
			wait = routine.Current;
			frame = Engine.frame;
			start = Time.now;
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds( float seconds ) {
			this.seconds = seconds;
		}
	}

	public class ScriptableObject : Object {
	}

	public class TextAsset : Object {
		public string text;
	}

	public class AudioClip : Object {
	}
}
