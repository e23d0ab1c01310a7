using UnityEngine;

[System.Serializable]
public class EnemyShooter : MonoBehaviour {
    public EnemyBase linkToEnemyScript;
    public float startfire;
    public float firerate;
    public Transform enemymissileprefab;
    public LayerMask layerToTest;
    public bool fixedPosition;
    public bool checkDistance;
    public float distance;
    public bool inSight;
    public bool cacheShoot;
    public Transform cachedShoot;
    public bool sendMessageShoot;
    public bool destroyedMessage;
    public bool audioShot;
    
    // Use this for initialization
    public virtual void Start() {
        // Firing begins after startfire seconds and repeats every firerate seconds; with
        // checkDistance set, Update starts it in range instead.
        if(!checkDistance) InvokeRepeating( "Shot", startfire, firerate );
    }
    
    public virtual void Update() {
        if(!fixedPosition) linkToEnemyScript.thisTransform.LookAt( linkToEnemyScript.target.position );
        if(checkDistance)
            if(linkToEnemyScript.CheckDistance() <= distance && !inSight) {
                InvokeRepeating( "Shot", 0, firerate );
                inSight = true;
            } else if(linkToEnemyScript.CheckDistance() > distance) {
                // CancelInvoke stops every invoke on this component.
                CancelInvoke();
                inSight = false;
            }
    }
    
    public virtual void Activate() {}
    
    public virtual void Deactivate() {
        CancelInvoke();
    }
    
    public virtual void Shot() {
        Vector3 pos = linkToEnemyScript.thisTransform.position;
        Quaternion dir = linkToEnemyScript.thisTransform.rotation;
        if(audioShot) audio.Play();
        // Keeping the spawned shot lets Destroyed tell it to explode when this enemy dies.
        if(cacheShoot) cachedShoot = PoolManager.Pools["Enemy"].Spawn( enemymissileprefab, pos, dir );
        else if(!cacheShoot) PoolManager.Pools["Enemy"].Spawn( enemymissileprefab, pos, dir );
    }
    
    public virtual void Destroyed() {
        // Only the most recently cached shot receives Explode, if one was fired.
        if(destroyedMessage && sendMessageShoot && cachedShoot) cachedShoot.SendMessage( "Explode", SendMessageOptions.DontRequireReceiver );
    }
} // class EnemyShooter
