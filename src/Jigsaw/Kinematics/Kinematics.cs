/*
 * Animates a 2D vector, a scalar and an angle in degrees toward targets with a damped spring. A
 * caller sets a target or bounds and then calls Update once per frame. Update moves current by
 * velocity times Time.deltaTime times 10, shrinks velocity by the same factor, and returns true
 * only when the value has moved past a 0.0005 threshold since the last reported value (used). Once
 * motion dies out the object freezes, and calls do nothing until a target setter runs again.
 */
using UnityEngine;

namespace Jigsaw.Kinematics {
	public class Vector2 {
		public UnityEngine.Vector2 current = UnityEngine.Vector2.zero;
		public UnityEngine.Vector2 used = UnityEngine.Vector2.zero;
		public UnityEngine.Vector2 target = UnityEngine.Vector2.zero;
		public UnityEngine.Vector2 velocity = UnityEngine.Vector2.zero;
		/// <summary>
		/// These edges are read only after SetBounds has overwritten all four, because Update
		/// checks hasBounds first.
		/// </summary>
		public Rect bounds = Rect.MinMaxRect( -float.MaxValue, float.MaxValue, -float.MaxValue, float.MaxValue );

		bool frozen = false;
		/// <summary>
		/// When an axis flag is false, that axis just coasts on its decaying velocity; when it is
		/// true, Update also pulls it toward target.
		/// </summary>
		bool hasXTarget = false; 
		bool hasYTarget = false;
		bool hasBounds = false;

		public Vector2( UnityEngine.Vector2 initialValue ) {
			current = target = initialValue;
			// Offsetting used by one makes the first Update report a change.
			used = current + UnityEngine.Vector2.one;
		}

		public void SetTarget( UnityEngine.Vector2 t ) {
			target = t;
			// Moving by velocity*k while velocity shrinks by (1-k) sums to the whole velocity. For
			// example, with velocity 10 and k 0.1 the steps are 1, 0.9, 0.81 and so on, reaching
			// about 10 in total.
			velocity = t - current;
			frozen = hasXTarget = hasYTarget = false;
		}

		public void SetExactTarget( UnityEngine.Vector2 t ) {
			target = t;
			velocity = t - current;
			frozen = false;
			// Both axis springs stay on, so drift left over after the decay is still corrected,
			// but only inside the bounds branch of Update.
			hasXTarget = hasYTarget = true;
		}

		public void SetBounds( float minx, float maxx, float miny, float maxy ) {
			bounds.xMin = minx;
			bounds.xMax = maxx;
			bounds.yMin = miny;
			bounds.yMax = maxy;
			hasBounds = true;
		}

		public bool Update() {
			if ( !frozen ) {
				if ( hasBounds ) {
					// If an axis leaves the bounds, its target becomes the nearest edge and its
					// spring turns on.
					if ( current.x < bounds.xMin ) { hasXTarget = true; target.x = bounds.xMin; }
					else if ( current.x > bounds.xMax ) { hasXTarget = true; target.x = bounds.xMax; }

					if ( current.y < bounds.yMin ) { hasYTarget = true; target.y = bounds.yMin; }
					else if ( current.y > bounds.yMax ) { hasYTarget = true; target.y = bounds.yMax; }

					// This moves velocity a quarter of the way toward the remaining distance. For
					// example, velocity 0 with 8 units left gives 2.
					if ( hasXTarget ) velocity.x = Mathf.Lerp( velocity.x, target.x - current.x, 0.25f );
					if ( hasYTarget ) velocity.y = Mathf.Lerp( velocity.y, target.y - current.y, 0.25f );
				}

				// If a frame lasts longer than 0.1 s, the factor passes 1 and velocity flips sign.
				current += velocity * Time.deltaTime * 10;
				velocity -= velocity * Time.deltaTime * 10;

				if ( Mathf.Abs( current.x - used.x ) + Mathf.Abs( current.y - used.y ) > 0.0005f ) {
					used = current;
					return true;
				} else {
					// The object freezes only when both axes are still and, where a spring is on,
					// at the target.
					frozen = Mathf.Abs( velocity.x ) + ( hasXTarget ? Mathf.Abs( current.x - target.x ) : 0 ) < 0.0005f &&
						Mathf.Abs( velocity.y ) + ( hasYTarget ? Mathf.Abs( current.y - target.y ) : 0 ) < 0.0005f;
				}
			}

			return false;
		}
	}

	public class Value {
		public float current = 0;
		public float used = 0;
		public float target = 0;
		public float velocity = 0;

		float minValue, maxValue;

		bool frozen = false;
		bool hasTarget = false;
		bool hasBounds = false;

		public Value( float initialValue ) {
			current = target = initialValue;
			used = current + 1;
		}

		public void SetTarget( float t ) {
			target = t;
			velocity = t - current;
			frozen = hasTarget = false;
		}

		public void SetBounds( float min, float max ) {
			minValue = min;
			maxValue = max;

			hasBounds = true;
		}

		public bool Update() {
			if ( !frozen ) {
				if ( hasBounds ) {
					if ( current < minValue ) { hasTarget = true; target = minValue; }
					else if ( current > maxValue ) { hasTarget = true; target = maxValue; }

					if ( hasTarget ) velocity = Mathf.Lerp( velocity, target - current, 0.25f );
				}

				current += velocity * Time.deltaTime * 10;
				velocity -= velocity * Time.deltaTime * 10;

				// Unlike the vector, this check also counts the distance to target and the
				// velocity, so it keeps reporting while the value is still moving.
				if ( Mathf.Abs( current - used ) + Mathf.Abs( target - current ) + Mathf.Abs( velocity ) > 0.0005f ) {
					used = current;
					return true;
				} else {
					frozen = Mathf.Abs( velocity ) + ( hasTarget ? Mathf.Abs( current - target ) : 0 ) < 0.0005f;	
				}
			}

			return false;
		}
	}

	public class Angle {
		public float current = 0;
		public float used = 0;
		public float target = 0;
		public float velocity = 0;

		bool frozen = false;
		bool hasTarget = false;

		public Angle( float initialValue ) {
			while ( initialValue < 0 ) initialValue += 360;
			current = target = initialValue % 360f;
			used = current + 1;
		}

		public void SetTarget( float t ) {
			while ( t < 0 ) t += 360;
			t %= 360f;
			target = t;
			velocity = GetDelta();
			frozen = hasTarget = false;
		}

		public void SetExactTarget( float t ) {
			SetTarget( t );
			hasTarget = true;
		}

		public bool Update() {
			if ( !frozen ) {
				// The spring uses the shortest signed arc, so it never turns the long way round.
				if ( hasTarget ) velocity = Mathf.Lerp( velocity, GetDelta(), 0.25f );

				current += velocity * Time.deltaTime * 10;
				velocity -= velocity * Time.deltaTime * 10;

				// Wraps current back into [0, 360) after each step.
				if ( current < 0 ) current += 360;
				if ( current >= 360 ) current -= 360;

				if ( Mathf.Abs( current - used ) > 0.0005f ) {
					used = current;
					return true;
				} else {
					frozen = Mathf.Abs( velocity ) + ( hasTarget ? Mathf.Abs( current - target ) : 0 ) < 0.0005f;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns target minus current folded into [-180, 180]. For example, target 10 with
		/// current 350 gives -340, which becomes +20.
		/// </summary>
		float GetDelta() {
			float d = target - current;
			if ( d > 180 ) d -= 360;
			else if ( d < -180 ) d += 360;

			return d;
		}
	}
}
