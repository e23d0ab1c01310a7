/*
 * Enemy behaviour shared by other scripts: it holds life, the player target found in Start, and
 * the link to scoring. Each collision from a PlayerShot spawns a hit particle turned along the
 * contact normal and removes half a point of life. At zero or below, unless invincible, ObjDestroy
 * pays out score and chain, spawns an explosion and a sound, and sends Destroyed to sibling
 * components such as a shooter. It then returns the object to the Enemy pool or destroys it.
 * Shooter and follower scripts read target, thisTransform and the distance helpers.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class EnemyBase : MonoBehaviour {
    public float life;
    public bool pooled;
    public bool invincible;
    public ParticleSystem explosion;
    public ParticleSystem hitParticle;
    public bool destroyed;
    public Transform explosionSound;
    public Transform target;
    public Transform thisTransform;
    public Rigidbody thisRigidbody;
    public ScoreController linktoScoreController;
    public float score;
    public float multi;
    float startLife;
    
    // Awake runs once, before the first OnSpawned, so it keeps the life to spawn with.
    public virtual void Awake() {
        startLife = life;
    }
    
    // Use this for initialization
    public virtual void Start() {
        GameObject player = GameObject.Find( "Player" );
        target = (Transform)player.GetComponent( "Transform" );
        linktoScoreController = (ScoreController)player.GetComponent( "ScoreController" );
        destroyed = false;
        thisTransform = transform;
        thisRigidbody = rigidbody;
    }
    
    // A pooled enemy comes back from the pool whole, so it can die and pay again.
    public virtual void OnSpawned() {
        life = startLife;
        destroyed = false;
    }
    
    /// <summary>
    /// Straight-line distance between the player and this enemy; Start must have run so that target
    /// and thisTransform are set.
    /// </summary>
    public virtual float CheckDistance() {
        return Vector3.Distance( target.position, thisTransform.position );
    }
    
    public virtual Vector3 CheckDirection() {
        // Unnormalized vector pointing from this enemy toward the player.
        return target.position - thisTransform.position;
    }
    
    public virtual void OnCollisionEnter( Collision collision ) {
        foreach ( ContactPoint contact in collision.contacts ) {
            if(contact.otherCollider.tag == "PlayerShot") {
                Quaternion normalDir = Quaternion.FromToRotation( Vector3.up, contact.normal );
                PoolManager.Pools["Explosion"].Spawn( hitParticle, contact.point, normalDir );
                // Each shot costs 0.5, so life 2 ends on the fourth hit: 1.5, 1, 0.5, 0.
                life -= 0.5f;
                if(life <= 0 && !invincible) StartCoroutine( ObjDestroy() );
            }
            break;
        }
    }
    
    public virtual IEnumerator ObjDestroy() {
        if(!destroyed) {
            linktoScoreController.Score( score );
            // A multi of zero or less skips the chain call entirely.
            if(multi > 0) linktoScoreController.Chain( multi );
            PoolManager.Pools["Explosion"].Spawn( explosion, transform.position, transform.rotation );
            PoolManager.Pools["Audio"].Spawn( explosionSound, transform.position, transform.rotation );
            SendMessage( "Destroyed", SendMessageOptions.DontRequireReceiver );
            if(pooled) {
                PoolManager.Pools["Enemy"].Despawn( transform );
                destroyed = true;
            } else if(!pooled) {
                Destroy( gameObject );
                destroyed = true;
            }
            yield return null;
        }
    }
} // class EnemyBase
