/*
 * Sends a ChangeDir message to every collider that enters this trigger.
 */
using UnityEngine;

[System.Serializable]
public class ChangeDir : MonoBehaviour {
    public virtual void OnTriggerEnter( Collider other ) {
        other.SendMessage( "ChangeDir" );
    }
} // class ChangeDir
