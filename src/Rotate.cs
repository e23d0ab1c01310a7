/*
 * Spins its object about local z at velocity degrees per second; right reverses the sign once at
 * Start.
 */
using UnityEngine;

[System.Serializable]
public class Rotate : MonoBehaviour{
	public float velocity;
	public bool right;
	public virtual void  Start (){
		if (right){
			velocity = -velocity;
		}
	}
	public virtual void  Update (){
		transform.Rotate(UnityEngine.Vector3.forward * UnityEngine.Time.deltaTime * velocity);
	}
}
