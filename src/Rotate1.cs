/*
 * Same as Rotate but spins about local y, using velocity in degrees per second and right to
 * reverse it.
 */
using UnityEngine;

[System.Serializable]
public class Rotate1 : MonoBehaviour{
	public float velocity;
	public bool right;
	public virtual void  Start (){
		if (right){
			velocity = -velocity;
		}
	}
	public virtual void  Update (){
		transform.Rotate(UnityEngine.Vector3.up * UnityEngine.Time.deltaTime * velocity);
	}
}
