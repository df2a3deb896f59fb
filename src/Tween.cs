/*
 * Runs float tweens and delayed calls: Value or Delay makes a Float, its chained setters configure
 * it, and Start adds it to a shared running list that a hidden Ticker behaviour advances every
 * frame by Time.deltaTime. Each tick waits out the delay, passes the linear value from From to To
 * to OnUpdate, and at full time ends the tween, running OnComplete and then OnFinal. A tween whose
 * Target object has been destroyed is dropped without any callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Float tweens and delayed calls, ticked each frame by a hidden behaviour made on first use.
/// </summary>
public static class Tween
{
	public enum Ease { linear }

	static Ticker ticker;
	static List<Float> running = new List<Float>();

	public static Float Value(float duration, float delay)
	{
		return new Float(duration, delay);
	}

	// A delayed call starts at once; a later Start() on it does nothing.
	public static Float Delay(float delay, Action action)
	{
		return new Float(0, delay).OnComplete(action).Start();
	}

	// Stopped tweens run OnFinal but not OnComplete.
	public static void Stop(string tag)
	{
		// With no ticker, leftover tweens could never advance, so the list is emptied instead.
		if(ticker == null)
			running.Clear();
		foreach(Float tween in running.ToArray())
		{
			if(tween.tags.Contains(tag))
				tween.End(false);
		}
	}

	public class Float
	{
		float duration, delay, from, to, elapsed;
		UnityEngine.Object target;
		bool hasTarget, started;
		internal List<string> tags = new List<string>();
		Action<float> onUpdate;
		Action onComplete, onFinal;

		internal Float(float duration, float delay)
		{
			this.duration = duration;
			this.delay = delay;
		}

		public Float From(float f) { from = f; return this; }
		public Float To(float f) { to = f; return this; }
		public Float Target(UnityEngine.Object obj) { target = obj; hasTarget = true; return this; }
		public Float Ease(Tween.Ease ease) { return this; }
		public Float Tags(params string[] names) { tags.AddRange(names); return this; }
		public Float OnUpdate(Action<float> action) { onUpdate = action; return this; }
		public Float OnComplete(Action action) { onComplete = action; return this; }
		public Float OnFinal(Action action) { onFinal = action; return this; }

		public Float Start()
		{
			if(started)
				return this;
			started = true;
			if(ticker == null)
			{
				running.Clear();
				ticker = new GameObject("Tween").AddComponent<Ticker>();
			}
			running.Add(this);
			return this;
		}

		internal void Tick(float dt)
		{
			if(hasTarget && target == null)
			{
				running.Remove(this);
				return;
			}
			elapsed += dt;
			if(elapsed < delay)
				return;
			// For example duration 2, delay 1 and elapsed 2 give t = 0.5; a zero duration goes
			// straight to t = 1 once the delay has passed.
			float t = duration > 0 ? Mathf.Clamp01((elapsed - delay) / duration) : 1;
			if(onUpdate != null)
				onUpdate(from + (to - from) * t);
			if(t >= 1)
				End(true);
		}

		internal void End(bool complete)
		{
			// Remove fails for a tween already ended or never started, so the callbacks run at
			// most once.
			if(!running.Remove(this))
				return;
			if(complete && onComplete != null)
				onComplete();
			if(onFinal != null)
				onFinal();
		}
	}

	class Ticker : MonoBehaviour
	{
		void Update()
		{
			foreach(Float tween in running.ToArray())
			{
				// A tween ended by another tween's callback during this same pass is skipped.
				if(running.Contains(tween))
					tween.Tick(Time.deltaTime);
			}
		}
	}
}
