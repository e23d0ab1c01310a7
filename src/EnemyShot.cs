/*
 * A straight-flying pooled enemy projectile. On spawn it gets a velocity of forward times speed,
 * starts a lifetime timer and attaches a trail object from the Enemy pool. A collision or the end
 * of the timer calls Explode, which ends the trail and returns the shot to the pool.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class EnemyShot : MonoBehaviour {
    public float shotTimer;
    public ParticleSystem impact;
    public float speed;
    public Transform scia;
    public Transform sciaController;
    public SciaProiettili linktoSciaProiettili;
    public Rigidbody thisRigidbody;
    public Transform thisTransform;
    
    public virtual void Awake() {
        thisRigidbody = rigidbody;
        thisTransform = transform;
    }
    
    public virtual void OnSpawned() {
        StartCoroutine( KillMe() );
        thisRigidbody.velocity = transform.forward * speed;
        sciaController = PoolManager.Pools["Enemy"].Spawn( scia, thisTransform.position, thisTransform.rotation );
        linktoSciaProiettili = (SciaProiettili)sciaController.GetComponent( "SciaProiettili" );
        linktoSciaProiettili.ActivateTrail( thisTransform );
    }
    
    public virtual void OnDespawned() {
        // Clears the velocity while the shot waits in the pool.
        thisRigidbody.velocity = new Vector3( 0, 0, 0 );
    }
    
    public virtual void OnCollisionEnter() {
        // TransformPoint(0, -2, 0) places the impact two units along the shot's local down axis.
        PoolManager.Pools["Explosion"].Spawn( impact, transform.TransformPoint( 0, -2, 0 ), Quaternion.identity );
        Explode();
    }
    
    public virtual IEnumerator KillMe() {
        yield return new WaitForSeconds( shotTimer );
        Explode();
    }
    
    public virtual void Explode() {
        linktoSciaProiettili.StartCoroutine_Auto( linktoSciaProiettili.CancelTrail() );
        DeSpawn();
    }
    
    public virtual void DeSpawn() {
        PoolManager.Pools["Enemy"].Despawn( transform );
    }
} // class EnemyShot
