// Replacement for PoolManager, a third-party pooling asset that no registry serves: named pools
// that reuse the despawned copies of a prefab. Only the members the scripts call.
using System.Collections.Generic;
using UnityEngine;

public class PoolManager {
    public static SpawnPools Pools = new SpawnPools();
}

public class SpawnPools {
    Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

    // A pool is made the first time its name is asked for.
    public SpawnPool this[string name] {
        get {
            if(!pools.ContainsKey( name )) pools[name] = new SpawnPool();
            return pools[name];
        }
    }
}

public class SpawnPool {
    List<Transform> despawned = new List<Transform>();
    Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();

    public Transform Spawn( Transform prefab, Vector3 pos, Quaternion rot ) {
        Transform instance = despawned.Find( t => t && prefabOf.TryGetValue( t, out Transform p ) && p == prefab );
        if(instance) despawned.Remove( instance );
        else {
            instance = Object.Instantiate( prefab.gameObject ).transform;
            prefabOf[instance] = prefab;
        }
        instance.position = pos;
        instance.rotation = rot;
        instance.gameObject.SetActive( true );
        instance.SendMessage( "OnSpawned", SendMessageOptions.DontRequireReceiver );
        return instance;
    }

    public ParticleSystem Spawn( ParticleSystem prefab, Vector3 pos, Quaternion rot ) {
        ParticleSystem instance = (ParticleSystem)Spawn( prefab.transform, pos, rot ).GetComponent( typeof(ParticleSystem) );
        instance.Play();
        return instance;
    }

    public void Despawn( Transform instance ) {
        if(despawned.Contains( instance )) return;
        instance.SendMessage( "OnDespawned", SendMessageOptions.DontRequireReceiver );
        instance.gameObject.SetActive( false );
        despawned.Add( instance );
    }
}
