/*
 * A cube that, when hit by a collider tagged PlayerShot, adds its score and chain multiplier to
 * the ScoreController on the Player object and counts itself off the CubeCounter. It then spawns a
 * pooled explosion and sound and destroys itself. Start must find objects named Player and
 * CubeCounter before ObjDestroy can use them.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class DestructableCube : MonoBehaviour {
    public ParticleSystem explosion;
    public bool destroyed;
    public Transform explosionSound;
    public ScoreController linktoScoreController;
    public CubeCounter linktoCubeCounter;
    public float score;
    public float multi;
    
    // Use this for initialization
    public virtual void Start() {
        GameObject player = GameObject.Find( "Player" );
        linktoScoreController = (ScoreController)player.GetComponent( "ScoreController" );
        GameObject cubeCounter = GameObject.Find( "CubeCounter" );
        linktoCubeCounter = (CubeCounter)cubeCounter.GetComponent( "CubeCounter" );
        destroyed = false;
    }
    
    public virtual void OnCollisionEnter( Collision collision ) {
        // Only the first contact point is examined, because the break ends the loop after it
        // whether or not it was a shot.
        foreach ( ContactPoint contact in collision.contacts ) {
            if(contact.otherCollider.tag == "PlayerShot") {
                 StartCoroutine( ObjDestroy() );
            }
            break;
        }
    }
    
    public virtual IEnumerator ObjDestroy() {
        // destroyed stops a second hit in the same frame from paying out twice, since Destroy only
        // takes effect at the end of the frame.
        if(!destroyed) {
            linktoScoreController.Score( score );
            linktoScoreController.Chain( multi );
            linktoScoreController.CubeUp();
            linktoCubeCounter.minusCube();
            PoolManager.Pools["Explosion"].Spawn( explosion, transform.position, transform.rotation );
            PoolManager.Pools["Audio"].Spawn( explosionSound, transform.position, transform.rotation );
            Destroy( gameObject );
            destroyed = true;
            yield return null;
        }
    }
} // class DestructableCube
