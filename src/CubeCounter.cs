using UnityEngine;

[System.Serializable]
public class CubeCounter : MonoBehaviour {
    // Cubes left in the level.
    public int cubes;
    
    public virtual void minusCube() {
        cubes--;
    }
} // class CubeCounter
