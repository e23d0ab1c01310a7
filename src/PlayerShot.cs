/*
 * Player bullet for the "Player" pool: it flies forward when spawned and returns to the pool on a
 * hit or when shotTimer runs out, spawning an impact effect on a hit.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PlayerShot : MonoBehaviour{
	public float shotTimer;
	public UnityEngine.ParticleSystem impact;
	public UnityEngine.Rigidbody thisRigidbody;
	public virtual void  Awake (){

		thisRigidbody = this.rigidbody;

	}
	/// <summary>
	/// Pool spawn callback; it restarts the lifetime timer and velocity each time the object is
	/// reused.
	/// </summary>
	public virtual void  OnSpawned (){
		StartCoroutine(KillMe());
		// Speed of 400 units per second along the shot's spawn rotation.
		thisRigidbody.velocity = this.transform.forward * 400;

	}
	public virtual void  OnDespawned (){
		thisRigidbody.velocity = new UnityEngine.Vector3(0, 0, 0);
	}
	public virtual void  OnCollisionEnter (){
		// Impact appears 2 units down the shot's local y.
		PoolManager.Pools["Explosion"].Spawn (impact, this.transform.TransformPoint(0, -2, 0), UnityEngine.Quaternion.identity );
		Explode();
	}
	public virtual System.Collections.IEnumerator KillMe (){
		yield return new UnityEngine.WaitForSeconds (shotTimer);
		Explode();
	}
	public virtual void  Explode (){
		DeSpawn();
	}
	public virtual void  DeSpawn (){
		PoolManager.Pools["Player"].Despawn ( this.transform );
	}
}
