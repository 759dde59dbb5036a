/*
 * Moves a pooled tracer along its forward axis each frame and stretches it along local z as it
 * ages. It goes back to the "Pool_Standard" pool after one second, when it reaches or passes its
 * target, or when the target goes inactive. Setting target also turns it toward a point lifted by
 * yAdjust.
 */
using UnityEngine;

public class Tracer : MonoBehaviour {

	private const float MAX_LIFETIME = 1; // seconds
	
	private GameObject _target;
	public GameObject target {
		get { return _target; }
		set {
			if( value != null ) {
				// Aim at the raised point rather than the target's pivot, the same point used by
				// the hit test in Update.
				transform.LookAt( value.transform.position + yAdjust );
			}
			_target = value;
		}
	}
	private float lifeTimer = 0f;
	
	public float velocity = 10f;
	
	Vector3 yAdjust = new Vector3( 0, 1.6f, 0 );
	
	void Awake() {
	}

	/// <summary>
	/// Runs when the pool hands the tracer out again, so the timer and z stretch from the last
	/// flight are cleared.
	/// </summary>
	void OnSpawned() {
		lifeTimer = 0;
		transform.localScale = new Vector3( transform.localScale.x, transform.localScale.y, 1.5f );
	}

	// Update is called once per frame
	public void Update () {
		lifeTimer += Time.deltaTime;
		
		// Unity's object test also treats a destroyed target as missing; such a tracer flies
		// straight until MAX_LIFETIME.
		if( !_target ) {
			if( lifeTimer >= MAX_LIFETIME ) {
				PoolManager.Pools["Pool_Standard"].Despawn( transform );
				return;	
			}

			// Length grows 30 units of z scale per second, e.g. at 0.5 s it is 1.5 + 15 = 16.5.
			transform.localScale = new Vector3( transform.localScale.x, transform.localScale.y, 1.5f + ( 30f * lifeTimer ) );
			transform.position += velocity * transform.forward * Time.deltaTime;
			return;
		}
		
		if( !_target.activeSelf || lifeTimer >= MAX_LIFETIME ) {
			PoolManager.Pools["Pool_Standard"].Despawn( transform );
			return;	
		}
		
		transform.localScale = new Vector3( transform.localScale.x, transform.localScale.y, 1.5f + ( 30f * lifeTimer ) );
		transform.LookAt( target.transform.position + yAdjust );
		
		// always move forward
		transform.position += velocity * transform.forward * Time.deltaTime;
			
		// Measured after this frame's move and to the target's pivot, without yAdjust; only its
		// direction is used.
		Vector3 toTarget = target.transform.position - transform.position;
		toTarget.Normalize();
		
		// if we get within some distance of the target, then despawn
		if( Vector3.Distance( transform.position, _target.transform.position + yAdjust ) <= 0.5f ) {
			PoolManager.Pools["Pool_Standard"].Despawn( transform );
			return;	
		}
		
		// or if the target is now behind us, we missed, so vanish off
		if( Vector3.Dot( toTarget, transform.forward ) < 0  ) {
			PoolManager.Pools["Pool_Standard"].Despawn( transform );
			return;	
		}
	}
}
