/*
 * Keeps score, chain, multiplier, cubes, lives and a countdown. Start runs the countdown only when
 * isTimer is nonzero. While it runs, each Update takes Time.deltaTime off timer, holds timer at 0
 * and stops there, then copies it into timerShown. Score adds points times the multiplier that
 * Chain last set: at a chain of 0.1, 100 points add 110.
 */
using UnityEngine;

[System.Serializable]
public class ScoreController : MonoBehaviour {
    public float score;
    public float chain;
    public float multiplier = 1;
    public int cubes;
    public int lives;
    // 0 plays on lives; any other value plays against the timer.
    public int isTimer;
    public float timer;
    public float timerStepsDown;
    public float timerShown;
    public bool timerRunning;
    
    public virtual void Start() {
        timerRunning = isTimer != 0;
        newTimer();
    }
    
    public virtual void Update() {
        if(timerRunning) {
            timer -= Time.deltaTime;
            if(timer <= 0) {
                timer = 0;
                StopTimer();
            }
            newTimer();
        }
    }
    
    public virtual void Score( float points ) {
        score += points * multiplier;
    }
    
    // The multiplier follows the chain: 1 with no chain, 1.5 after a chain of 0.5.
    public virtual void Chain( float multi ) {
        chain += multi;
        multiplier = 1 + chain;
    }
    
    public virtual void CubeUp() {
        cubes++;
    }
    
    public virtual void newLife( int n ) {
        lives = n;
    }
    
    public virtual void StopTimer() {
        timerRunning = false;
    }
    
    public virtual void newTimer() {
        timerShown = timer;
    }
    
    /// <summary>
    /// Clears only the chain; the multiplier stays as it is until ResetMultiplier or the next
    /// Chain.
    /// </summary>
    public virtual void resetChainOnDead() {
        chain = 0;
    }
    
    public virtual void ResetMultiplier() {
        multiplier = 1;
    }
} // class ScoreController
