/*
 * Trail that copies a target's position and rotation every frame while follow is set, then returns
 * to the "Enemy" pool timeOut seconds after CancelTrail.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SciaProiettili : MonoBehaviour{
	public UnityEngine.Transform  thisTransform;
	public UnityEngine.Transform  target;
	public bool follow;
	public float timeOut;
	public virtual void  Awake (){
		thisTransform = (UnityEngine.Transform)GetComponent(typeof(UnityEngine.Transform));
	}
	public virtual void  Update (){
		if (follow){
			thisTransform.position = target.position;
			thisTransform.rotation = target.rotation;
		}
	}
	/// <summary>
	/// Snaps to the target at once so the trail does not start from its old pose.
	/// </summary>
	public virtual void  ActivateTrail ( UnityEngine.Transform trs  ){
		target = trs;
		thisTransform.position = target.position;
		thisTransform.rotation = target.rotation;
		follow = true;
	}
	/// <summary>
	/// Must run through StartCoroutine; as a C# iterator, calling it directly runs none of its
	/// body.
	/// </summary>
	public virtual System.Collections.IEnumerator CancelTrail (){
		follow = false;
		target = null;
		yield return new UnityEngine.WaitForSeconds(timeOut);
		PoolManager.Pools["Enemy"].Despawn ( this.transform );
	}
}
