/*
 * Flies the player ship. Each frame Update turns input into direction, from two virtual thumb
 * sticks on touch devices or from axes and buttons on desktop, then eases the ship and camera
 * angles toward it, and FixedUpdate moves the rigidbody sideways and up from direction and forward
 * by speedVel. RotateShip swaps between a forward and a reversed state through DirOne and DirTwo;
 * this flips the speed signs, camera, particles and shot yaw. A collision costs a life or timer
 * time through ScoreController, hides the ship for one second, then either saves the score and
 * loads level 8 or respawns at startPoint.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Player : MonoBehaviour{
	/// <summary>
	/// Steering input, each axis at most 1 in size: x drives sideways motion and ship tilt, y
	/// vertical motion and roll. Update writes it and FixedUpdate reads it.
	/// </summary>
	public UnityEngine.Vector3 direction;
	public UnityEngine.Transform thisTransform;
	public UnityEngine.Transform aimReticle;
	public float vel;
	/// <summary>
	/// Sideways speed actually used: vel when facing forward, -vel when reversed.
	/// </summary>
	public float realVel;
	/// <summary>
	/// Forward speed read from PlayerPrefs "Speed"; speedVel is set back to it (or its negative)
	/// after turns and respawns.
	/// </summary>
	public float fwdVel;
	[System.NonSerialized]
	public static float playerSpeed;
	/// <summary>
	/// Current z speed: fwdVel, -fwdVel while reversed, or 0 during a turn or after a crash.
	/// </summary>
	public float speedVel;
	public UnityEngine.Vector3 startPoint;
	/// <summary>
	/// True while the ship flies reversed; RotateShip reads it to choose the next turn.
	/// </summary>
	public bool rotate;
	/// <summary>
	/// Cooldown gate for RotateShip, cleared at the end of each turn coroutine and set again by
	/// CanRotateAgain.
	/// </summary>
	public bool canRotate;
	/// <summary>
	/// Ship yaw applied every Update: 180 forward, 0 reversed.
	/// </summary>
	public float shipFacing;
	public UnityEngine.Transform gameCamera;
	public UnityEngine.Transform ship;
	public bool controlEnabled;
	public UnityEngine.Transform shipMesh;
	public bool yInvert;
	public bool paused;
	public PauseMenu linktoPauseMenu;
	public UnityEngine.Transform shot;
	/// <summary>
	/// Yaw given to spawned shots: 0 forward, 180 reversed.
	/// </summary>
	public float shotFacing;
	/// <summary>
	/// Gates for the two fire coroutines; only those coroutines set them back to true, so they must
	/// start true for shooting to work.
	/// </summary>
	public bool canFire;
	public bool singleFire;
	public int lifeNumber;
	public UnityEngine.ParticleSystem playerExplosion;
	public UnityEngine.Transform playerSpeedParticles;
	/// <summary>
	/// Camera yaw and local z, swapped between 0/-10 and 180/10 so the camera stays behind the ship
	/// in either direction.
	/// </summary>
	public float cameraRot;
	public float cameraPos;
	public UnityEngine.AudioSource shootSound;
	public UnityEngine.Transform explosionSound;
	public ScoreController linktoScoreController;
	public int leftTouchZoneWidth = 60;
	public int leftTouchZoneHeight = 60;
	public int rightTouchZoneWidth = 60;
	public int rightTouchZoneHeight = 60;
	private bool leftStickDown;
	private bool rightStickDown;
	public UnityEngine.Rect leftStickBounds;
	private UnityEngine.Vector2 leftStickCenter;
	public UnityEngine.Rect rightStickBounds;
	private UnityEngine.Vector2 rightStickCenter;
	/// <summary>
	/// -1 means no finger owns that stick.
	/// </summary>
	private int leftStickTouchId = -1;
	private int rightStickTouchId = -1;
	public UnityEngine.Rect pauseButtonBounds;
	public bool pauseButtonDown;
	public float touchTimeRight;
	public float startTimeRight;
	public float minSwipeDistX;
	public float minSwipeDistY;
	public float swipeX;
	public float swipeY;
	public float swipeDirection;
	public float comfortVerticalSwipe;
	public float comfortHorizontalSwipe;
	public float maxSwipeTime;
	public bool couldBeSwipe;
	public float minHoldTimeRight;
	public float couldBeHoldTimeRight;
	/// <summary>
	/// Left-stick offset from where the finger landed, scaled to length 1 or less.
	/// </summary>
	public UnityEngine.Vector2 lDiff;
	public UnityEngine.Vector2 rDiff;
	public virtual void  Awake (){
		UnityEngine.Screen.showCursor = false;
		// -1 asks Unity for the platform's default frame rate.
		UnityEngine.Application.targetFrameRate = -1;
		startPoint = this.transform.position;
		thisTransform =  this.transform;

		// PlayerPrefs returns 0 for a missing key, which leaves the ship with no forward speed.
		fwdVel = UnityEngine.PlayerPrefs.GetFloat("Speed");
		playerSpeed = fwdVel;
		canRotate = true;
		realVel = vel;
		// Lives also come from PlayerPrefs; 0 if never stored.
		lifeNumber = UnityEngine.PlayerPrefs.GetInt("Lives");
		linktoScoreController.newLife(lifeNumber);

		speedVel = fwdVel;
		controlEnabled = true;
		cameraRot = 0;
		cameraPos = -10;
		shipFacing = 180;
		shotFacing = 0;
		this.collider.enabled = true;

		rDiff = new UnityEngine.Vector2(0, 0);
		lDiff = new UnityEngine.Vector2(0, 0);
		// Left half of the screen is the left stick, right half the right. With a width of 1920
		// the rects span x 0 to 960 and 960 to 2880; Rect.Contains excludes xMax, so a touch at x
		// 960 goes right.
		leftStickBounds = new UnityEngine.Rect (0, 0, Screen.width/2, Screen.height );
		rightStickBounds = new UnityEngine.Rect (Screen.width/2, 0, Screen.width, Screen.height);
		pauseButtonBounds = new UnityEngine.Rect(Screen.width - 100, Screen.height - 50, 100, 50);
	}
	public virtual void  Update (){
		if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer){
			var count = UnityEngine.Input.touchCount;			
			for (int i = 0; i < count; i++) {
				var touch = UnityEngine.Input.GetTouch(i);
				if(touch.phase == UnityEngine.TouchPhase.Began){
					// A new touch claims the free left stick first; continue stops the same touch
					// from also claiming the right stick.
					if (!leftStickDown){
						leftStickDown = IsThumbInsideBounds(touch.position, leftStickBounds);
						if (leftStickDown){
							this.leftStickTouchId = touch.fingerId;
							this.leftStickCenter = touch.position;
							continue;
						}
					}
					if (!rightStickDown){
						rightStickDown = IsThumbInsideBounds(touch.position, rightStickBounds);
						if (rightStickDown){
							this.rightStickTouchId = touch.fingerId;
							this.rightStickCenter = touch.position;
							// Touch-down time and point are the baseline for swipe and hold timing
							// on release.
							startTimeRight = UnityEngine.Time.time;
							couldBeSwipe = true;
							continue;
						}
					}
				}else if (touch.phase == UnityEngine.TouchPhase.Moved){
					if (this.leftStickDown && this.leftStickTouchId == touch.fingerId){
						// A drag of (30, 40) pixels normalizes to (0.6, 0.8); only offsets of 1
						// pixel or less keep their raw size.
						this.lDiff = touch.position - this.leftStickCenter;
						if (this.lDiff.sqrMagnitude > 1){
							this.lDiff.Normalize();
						}
						continue;
					}
				}else if (touch.phase == UnityEngine.TouchPhase.Stationary) {
					// A resting right finger calls ShotMissile every frame; its canFire gate
					// limits this to one pair per 0.2 s.
					if (this.rightStickDown && this.rightStickTouchId == touch.fingerId) {
						StartCoroutine(ShotMissile());
						touchTimeRight = UnityEngine.Time.time - startTimeRight;
						continue;
					}
				}else if(touch.phase == UnityEngine.TouchPhase.Ended || touch.phase == UnityEngine.TouchPhase.Canceled ){
					// Releasing the left stick zeroes steering so the ship stops drifting.
					if (this.leftStickDown && this.leftStickTouchId == touch.fingerId) {
						this.lDiff = new UnityEngine.Vector2(0, 0);
						this.leftStickDown = false;
						this.leftStickTouchId = -1;
						continue;
					}
					if (this.rightStickDown && this.rightStickTouchId == touch.fingerId) {
						this.rDiff = new UnityEngine.Vector2(0, 0);
						this.rightStickDown = false;
						this.rightStickTouchId = -1;
						touchTimeRight = UnityEngine.Time.time - startTimeRight;
						// Swipe size is measured from where the right finger first touched.
						swipeX = Mathf.Abs(touch.position.x - this.rightStickCenter.x);
						swipeY = Mathf.Abs(touch.position.y - this.rightStickCenter.y);	
						// Horizontal swipes are tested before vertical ones and only record their
						// sign in swipeDirection.
						if ( swipeX > this.minSwipeDistX && couldBeSwipe && this.touchTimeRight < this.maxSwipeTime ){
							swipeDirection = Mathf.Sign(touch.position.x - this.rightStickCenter.x);
							continue;
							//swipe
						}else if( swipeY > this.minSwipeDistY && couldBeSwipe && this.touchTimeRight < this.maxSwipeTime ){
							// Touch y grows upward, so only an upward vertical swipe gives sign 1
							// and triggers the U-turn.
							swipeDirection = Mathf.Sign(touch.position.y - this.rightStickCenter.y);
							if (swipeDirection >= 1){
								RotateShip();
							}
							continue;
							//swipe
						}else if ( this.touchTimeRight > this.minHoldTimeRight ){
							//hold
							continue;
						}
						
						continue;
						//tap
						
					}
				}
			}
			// Copied every frame, so yInvert below flips a fresh value each time on this path.
			direction = lDiff;
		}
		if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer){
			// Unlike the touch path, this path reads input only while controlEnabled is set.
			if (controlEnabled){
				direction.y = UnityEngine.Input.GetAxis("Vertical");
				direction.x = UnityEngine.Input.GetAxis("Horizontal");
				// Holding Fire fires every 0.2 s; the press frame also starts ShotMissileSingle,
				// so two pairs can spawn at once.
				if (UnityEngine.Input.GetButton("Fire")){
					StartCoroutine(ShotMissile());
				}
				if (UnityEngine.Input.GetButtonDown("Fire")){
					StartCoroutine(ShotMissileSingle());
				}
				// Held UTurn calls RotateShip each frame; canRotate decides whether a turn
				// actually starts.
				if (UnityEngine.Input.GetButton("UTurn")){
					RotateShip();
				}
				if (UnityEngine.Input.GetButtonDown("Pause") && !paused){
					linktoPauseMenu.enabled = true;
					// A timeScale of 0 halts deltaTime-based easing, physics steps and
					// WaitForSeconds waits until it is raised again.
					UnityEngine.Time.timeScale = 0;
					paused = true;
				}
			}
		}
		if (yInvert){
			direction.y = -direction.y;
		}
		
		// Eases toward direction.x * 50 degrees with t = deltaTime * 3; at 60 fps t is 0.05, so
		// each frame covers 5% of the remaining angle and full stick settles near 50 degrees of
		// tilt.
		float shipTilt = UnityEngine.Mathf.LerpAngle(ship.eulerAngles.z, direction.x * 50, UnityEngine.Time.deltaTime * 3);
		float shipRoll = UnityEngine.Mathf.LerpAngle(ship.eulerAngles.x, direction.y * 15, UnityEngine.Time.deltaTime * 3);
		
		// The camera eases faster (factor 5) toward smaller angles, and its roll is opposite in
		// sign to the input.
		float cameraTilt = UnityEngine.Mathf.LerpAngle(gameCamera.eulerAngles.z, direction.x * 30, UnityEngine.Time.deltaTime * 5);
		float cameraRoll = UnityEngine.Mathf.LerpAngle(gameCamera.eulerAngles.x, direction.y * (-5), UnityEngine.Time.deltaTime * 5);
		
		gameCamera.localEulerAngles = new UnityEngine.Vector3(cameraRoll, cameraRot, cameraTilt);
		gameCamera.localPosition = new UnityEngine.Vector3(0, 2.35f, cameraPos);
		ship.localEulerAngles = new UnityEngine.Vector3(shipRoll, shipFacing, shipTilt);
		
	}
	public virtual void  FixedUpdate (){
		// In FixedUpdate, deltaTime is the fixed step; with fwdVel 100 and a 0.02 s step the ship
		// gains 2 units of z per step. x uses realVel so that, with the camera turned 180 degrees,
		// the stick still moves the ship the way it looks on screen.
		UnityEngine.Vector3 moveVector = new UnityEngine.Vector3(direction.x * realVel * UnityEngine.Time.deltaTime, direction.y * vel * UnityEngine.Time.deltaTime, speedVel * UnityEngine.Time.deltaTime);
		this.rigidbody.MovePosition(this.rigidbody.position + moveVector);
	}
	/// <summary>
	/// Unity lets OnCollisionEnter return IEnumerator and runs it as a coroutine, which allows the
	/// one-second wait below.
	/// </summary>
	public virtual System.Collections.IEnumerator OnCollisionEnter ( UnityEngine.Collision collision  ){
		UnityEngine.Debug.Log("Collision");
		// Disabling the collider first keeps further contacts during the wait from re-entering
		// this handler.
		this.collider.enabled = false;
		speedVel = 0;

		// isTimer 0 means the lives mode; otherwise each hit removes timerStepsDown from the
		// timer. With timer 5 and step 10 the result -5 is clamped to 0 and the timer stops.
		if( linktoScoreController.isTimer == 0 ){
			lifeNumber--;
			linktoScoreController.newLife(lifeNumber);
		}
		if( linktoScoreController.isTimer  != 0 ){
			linktoScoreController.timer -= linktoScoreController.timerStepsDown;
			if( linktoScoreController.timer <= 0  ){
				linktoScoreController.timer = 0;
				linktoScoreController.StopTimer();
			}
			linktoScoreController.newTimer();
		}
		linktoScoreController.resetChainOnDead();

		shipMesh.renderer.enabled = false;
		PoolManager.Pools["Player"].Spawn (playerExplosion, thisTransform.position, UnityEngine.Quaternion.identity);
		controlEnabled = false;
		
		direction.x = 0;
		direction.y = 0;

		linktoScoreController.ResetMultiplier();
		PoolManager.Pools["Audio"].Spawn ( explosionSound, ship.position, UnityEngine.Quaternion.identity);
		// Scaled-time wait while the ship is hidden and the explosion plays.
		yield return new UnityEngine.WaitForSeconds (1);

		if( linktoScoreController.isTimer == 0 ){
			if( lifeNumber <= 0 ){
				// Saves the current score as hiScore whatever value was stored before.
				UnityEngine.PlayerPrefs.SetFloat("hiScore", linktoScoreController.score);
				UnityEngine.PlayerPrefs.Save();
				UnityEngine.Application.LoadLevel(8);
			}
		} else if( linktoScoreController.isTimer != 0 && linktoScoreController.timer <= 0 ){
			linktoScoreController.timer = 0;
			linktoScoreController.newTimer();
			UnityEngine.PlayerPrefs.SetFloat("hiScore", linktoScoreController.score);
			UnityEngine.PlayerPrefs.Save();
			UnityEngine.Application.LoadLevel(8);
		}

		// Respawn restores the forward-facing state with the same values as DirOne; rotate must be
		// false so the next RotateShip reverses again.
		rotate = false;

		controlEnabled = true;
		shipMesh.renderer.enabled = true;
		thisTransform.position = startPoint;
		playerSpeedParticles.localPosition = new UnityEngine.Vector3(0, 0, 50);
		playerSpeedParticles.eulerAngles = new UnityEngine.Vector3(0, 0, 0);
		cameraRot = 0;
		cameraPos = -10;
		thisTransform.eulerAngles = new UnityEngine.Vector3(0, 0, 0);
		this.collider.enabled = true;
		shipFacing = 180;
		shotFacing = 0;
		realVel = vel;
		speedVel = fwdVel;
 
	}
	/// <summary>
	/// Chooses DirOne when reversed and DirTwo when forward, only while canRotate is true.
	/// </summary>
	public virtual void  RotateShip (){

		if (rotate && canRotate){
			StartCoroutine(DirOne());
		}else if (rotate == false && canRotate){
			StartCoroutine(DirTwo());
		}
	}
   	/// <summary>
   	/// Ends the turn cooldown 0.2 s (scaled time) after a turn coroutine finishes.
   	/// </summary>
   	public virtual System.Collections.IEnumerator CanRotateAgain (){
		yield return new UnityEngine.WaitForSeconds (0.2f);
			canRotate = true;
	}
   	/// <summary>
   	/// Turns back to forward: halts motion and input for 0.2 s while "invertShip2" plays, then
   	/// restores camera, particles ahead at z 50, positive speeds and the yaws.
   	/// </summary>
   	public virtual System.Collections.IEnumerator DirOne (){
		speedVel = 0;
		controlEnabled = false;
		
		direction.x = 0;
		direction.y = 0;
		this.animation.Play("invertShip2");
		yield return new UnityEngine.WaitForSeconds (0.2f);
		controlEnabled = true;
		cameraRot = 0;
		cameraPos = -10;
		playerSpeedParticles.localPosition = new UnityEngine.Vector3(0, 0, 50);
		playerSpeedParticles.eulerAngles = new UnityEngine.Vector3(0, 0, 0);
		shipFacing = 180;
		shotFacing = 0;
		speedVel = fwdVel;
		realVel = vel;
		rotate = false;
		canRotate = false;
		StartCoroutine(CanRotateAgain());
	}
   	/// <summary>
   	/// Reverses: the same 0.2 s pause with "invertShip", then moves particles to z -50 turned 180
   	/// degrees, puts the camera at z 10 facing back and negates both speeds.
   	/// </summary>
   	public virtual System.Collections.IEnumerator DirTwo (){
		speedVel = 0;
		controlEnabled = false;
		direction.x = 0;
		direction.y = 0;
		this.animation.Play("invertShip");
		yield return new UnityEngine.WaitForSeconds (0.2f);
		controlEnabled = true;
		playerSpeedParticles.localPosition = new UnityEngine.Vector3(0, 0, -50);
		playerSpeedParticles.eulerAngles = new UnityEngine.Vector3(0, 180, 0);

		cameraRot = 180;
		cameraPos = 10;

		shipFacing = 0;
		shotFacing = 180;
		speedVel = -fwdVel;
		realVel = -vel;
		rotate = true;
		canRotate = false;
		StartCoroutine(CanRotateAgain());
	}
   	public virtual System.Collections.IEnumerator ShotMissile (){
		if (canFire){
			UnityEngine.Debug.Log("Shoot!");
			shootSound.Play();
			UnityEngine.Quaternion spawnRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0,shotFacing,0));
			// Two shots spawn 0.6 units either side and 2 units along the ship's local -z, which
			// points along the direction of travel in both facings.
			PoolManager.Pools["Player"].Spawn (shot, ship.TransformPoint(-0.6f, 0, -2), spawnRotation );
			PoolManager.Pools["Player"].Spawn (shot, ship.TransformPoint(0.6f, 0, -2), spawnRotation );
			// While canFire is false, later calls skip the body and end at once; it is restored
			// 0.2 s later.
			canFire = false;
			yield return new UnityEngine.WaitForSeconds (0.2f);
			canFire = true;
		}
	}
	// Shoot single
   	public virtual System.Collections.IEnumerator ShotMissileSingle (){
		if (singleFire){
			UnityEngine.Debug.Log("Shoot!");
			shootSound.Play();
			UnityEngine.Quaternion spawnRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0,shotFacing,0));
			PoolManager.Pools["Player"].Spawn (shot, ship.TransformPoint(-0.6f, 0, -2), spawnRotation );
			PoolManager.Pools["Player"].Spawn (shot, ship.TransformPoint(0.6f, 0, -2), spawnRotation );
			singleFire = false;
			// Same pattern as ShotMissile but with singleFire and a 0.05 s gate.
			yield return new UnityEngine.WaitForSeconds (0.05f);
			singleFire = true;
		}
	}
   	public virtual bool IsThumbInsideBounds ( UnityEngine.Vector2 touchPosition  , UnityEngine.Rect analogBounds  ){
		// Rect.Contains includes xMin and yMin but excludes xMax and yMax.
		return analogBounds.Contains(touchPosition);
	}
	
}
