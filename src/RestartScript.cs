/*
 * Each time it starts, raises the stored "Speed" by 50 and saves it, then loads level 3 on any
 * key.
 */
using UnityEngine;

[System.Serializable]
public class RestartScript : MonoBehaviour{
	public float spd;
	public virtual void  Start (){
		spd = PlayerPrefs.GetFloat("Speed");
		spd += 50;
		PlayerPrefs.SetFloat("Speed", spd);
		PlayerPrefs.Save();
	}
	public virtual void  Update (){
		if (Input.anyKey){
			Application.LoadLevel(3);
		}
	}
}
