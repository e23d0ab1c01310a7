using UnityEngine;

[System.Serializable]
public class PauseMenu : MonoBehaviour {
    public Player linktoPlayer;
    
    // Runs when the Player first enables the menu.
    public virtual void Start() {
        GameObject player = GameObject.Find( "Player" );
        linktoPlayer = (Player)player.GetComponent( "Player" );
    }
    
    // Updates only while enabled, so the press that paused the game does not resume it.
    public virtual void Update() {
        if(Input.GetButtonDown( "Pause" )) {
            Time.timeScale = 1;
            linktoPlayer.paused = false;
            enabled = false;
        }
    }
} // class PauseMenu
