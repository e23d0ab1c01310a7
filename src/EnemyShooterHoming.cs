/*
 * Fires volleys of pooled missiles from an enemy, turning it toward the player each frame unless
 * fixedPosition is set. Without checkDistance the volleys start after startfire seconds; with it
 * they start 0.1 seconds after the player comes within distance and stop when the player leaves.
 * Each volley spawns numberOfMissile missiles at random points in a box of half-size area in the
 * enemy's local space, each with a launch particle.
 */
using UnityEngine;

[System.Serializable]
public class EnemyShooterHoming : MonoBehaviour {
    public EnemyBase linkToEnemyScript;
    public float startfire;
    public float firerate;
    public Transform enemymissileprefab;
    public LayerMask layerToTest;
    public bool fixedPosition;
    public bool checkDistance;
    public float distance;
    public bool inSight;
    public int numberOfMissile;
    public Vector3 area;
    public ParticleSystem shootParticle;
    
    // Use this for initialization
    public virtual void Start() {
        if(!checkDistance) InvokeRepeating( "Shot", startfire, firerate );
    }
    
    public virtual void Update() {
        if(!fixedPosition) linkToEnemyScript.thisTransform.LookAt( linkToEnemyScript.target.position );
        if(checkDistance)
            if(linkToEnemyScript.CheckDistance() <= distance && !inSight) {
                InvokeRepeating( "Shot", 0.1f, firerate );
                inSight = true;
            } else if(linkToEnemyScript.CheckDistance() > distance) {
                // CancelInvoke with no argument stops all invokes on this component, and clearing
                // inSight lets the next approach start them again.
                CancelInvoke();
                inSight = false;
            }
    }
    
    public virtual void Activate() {}
    
    public virtual void Deactivate() {
        CancelInvoke();
    }
    
    public virtual void Shot() {
        for ( int x = 0; x < numberOfMissile; x++ )
        {
            Vector3 pos = linkToEnemyScript.thisTransform.TransformPoint( Random.Range( -area.x, area.x ), Random.Range( -area.y, area.y ), Random.Range( -area.z, area.z ) );
            Quaternion dir = linkToEnemyScript.thisTransform.rotation;
            PoolManager.Pools["Enemy"].Spawn( enemymissileprefab, pos, dir );
            PoolManager.Pools["Explosion"].Spawn( shootParticle, pos, dir );
        }
    }
} // class EnemyShooterHoming
