/*
 * Homing missile behaviour for pooled enemy projectiles. Each spawn resets the rigidbody, picks a
 * speed cap and a kill time at random, launches forward at initialVelocity and attaches a trail.
 * After a random delay, Follow can re-aim once, can turn on tracking every frame, and enables the
 * constant force as thrust. LateUpdate clamps speed to the cap, and a collision or the kill timer
 * calls Explode, which ends the trail, spawns an impact and returns the missile to the Enemy pool.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Follower : MonoBehaviour {
    public EnemyBase linkToEnemyScript;
    public bool usePlayerSpeed;
    public bool useEnemyBaseForCollision;
    public float maxVelocityDown;
    public float maxVelocityUp;
    public float maxVelocity;
    public ConstantForce linkToConstantForce;
    public bool useDynamicAcceleration;
    public float accelerationBase;
    public float accelerationMulti;
    public float accelerationModifier;
    public float accel;
    public Transform target;
    public Rigidbody thisRigidbody;
    public Transform thisTransform;
    public bool noKill;
    public float initialVelocity;
    public float killTimerMin;
    public float killTimerMax;
    public float killTimer;
    public bool follow;
    public bool aimOnce;
    public bool aimFollow;
    public float followTimerMin;
    public float followTimerMax;
    public ParticleSystem missileExplosion;
    public ParticleSystem engineParticle;
    public ParticleSystem impact;
    public Transform scia;
    public Transform sciaController;
    public SciaProiettili linktoSciaProiettili;
    /// <summary>
    /// Cached square of maxVelocity so LateUpdate can compare against sqrMagnitude without a square
    /// root; every place that sets maxVelocity also refreshes it.
    /// </summary>
    private float sqrMaxVelocity;
    // Use this for initialization
    public virtual void Awake() {
        thisRigidbody = rigidbody;
        thisTransform = transform;
        linkToConstantForce = (ConstantForce)gameObject.GetComponent( typeof(ConstantForce) );
        GameObject player = GameObject.Find( "Player" );
        target = (Transform)player.GetComponent( "Transform" );
        maxVelocity = Random.Range( maxVelocityDown, maxVelocityUp );
        sqrMaxVelocity = maxVelocity * maxVelocity;
    }
    
    public virtual void Start() {
        if(usePlayerSpeed) {
            // With usePlayerSpeed the cap sits on top of the player's speed; for example,
            // playerSpeed 20 plus a roll of 5 gives a cap of 25.
            maxVelocity = Player.playerSpeed + Random.Range( maxVelocityDown, maxVelocityUp );
            sqrMaxVelocity = maxVelocity * maxVelocity;
        }
        linkToConstantForce.enabled = false;
    }
    
    public virtual void Update() {
        if(follow) thisTransform.LookAt( target.position );
    }
    
    public virtual void LateUpdate() {
        Vector3 velocity = thisRigidbody.velocity;
        // Only the magnitude is clamped and the direction is kept, so with a cap of 25 a velocity
        // of length 30 keeps its direction at length 25.
        if(velocity.sqrMagnitude > sqrMaxVelocity) thisRigidbody.velocity = velocity.normalized * maxVelocity;
    }
    
    public virtual void OnSpawned() {
        thisRigidbody.velocity = new Vector3( 0, 0, 0 );
        linkToConstantForce.enabled = false;
        if(engineParticle) engineParticle.Stop();
        follow = false;
        killTimer = Random.Range( killTimerMin, killTimerMax );
        if(usePlayerSpeed) {
            maxVelocity = Player.playerSpeed + Random.Range( maxVelocityDown, maxVelocityUp );
            sqrMaxVelocity = maxVelocity * maxVelocity;
        } else {
            maxVelocity = Random.Range( maxVelocityDown, maxVelocityUp );
            sqrMaxVelocity = maxVelocity * maxVelocity;
        }
        if(useDynamicAcceleration) {
            accelerationBase = Player.playerSpeed;
            // Forward thrust along local z is accelerationBase times accelerationMulti plus
            // accelerationModifier; for example, speed 20, multi 0.5 and modifier 3 give 13.
            linkToConstantForce.relativeForce = new Vector3( 0, 0, accelerationBase * accelerationMulti + accelerationModifier );
        }
        // Missiles with noKill have no timeout and end only through a collision or another call to
        // Explode.
        if(!noKill) StartCoroutine( KillMe() );
        StartCoroutine( Follow() );
        thisRigidbody.velocity = transform.forward * initialVelocity;
        sciaController = PoolManager.Pools["Enemy"].Spawn( scia, thisTransform.position, thisTransform.rotation );
        linktoSciaProiettili = (SciaProiettili)sciaController.GetComponent( "SciaProiettili" );
        linktoSciaProiettili.ActivateTrail( thisTransform );
    }
    
    public virtual void OnDespawned() {
        follow = false;
        thisRigidbody.velocity = new Vector3( 0, 0, 0 );
        thisTransform.rotation = Quaternion.identity;
    }
    
    public virtual IEnumerator Follow() {
        yield return new WaitForSeconds( Random.Range( followTimerMin, followTimerMax ) );
        if(aimOnce) {
            thisRigidbody.velocity = new Vector3( 0, 0, 0 );
            // aimOnce zeroes the velocity, faces the player's current position and relaunches, so
            // the missile turns once with no later tracking.
            thisTransform.LookAt( target.position );
            thisRigidbody.velocity = transform.forward * initialVelocity;
        }
        if(aimFollow) follow = true;
        linkToConstantForce.enabled = true;
        if(engineParticle) engineParticle.Play();
    }
    
    public virtual void OnCollisionEnter() {
        if(!useEnemyBaseForCollision) Explode();
    }
    
    public virtual IEnumerator KillMe() {
        yield return new WaitForSeconds( killTimer );
        Explode();
    }
    
    public virtual void Explode() {
        StopCoroutine( "KillMe" );
        // CancelTrail runs on the trail's own component, so it can finish after this missile has
        // been despawned.
        linktoSciaProiettili.StartCoroutine_Auto( linktoSciaProiettili.CancelTrail() );
        PoolManager.Pools["Explosion"].Spawn( impact, thisTransform.position, Quaternion.identity );
        DeSpawn();
    }
    
    public virtual void DeSpawn() {
        follow = false;
        PoolManager.Pools["Enemy"].Despawn( transform );
    }
} // class Follower
