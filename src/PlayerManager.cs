using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerManager : MonoBehaviour
{
	public Rigidbody rigidBody;
	public Dash dash;

	public float playerMaxVelocity;
	public bool dashInvulnerable;
	public bool shieldInvulnerable;

	/// <summary>
	/// Besides the lateral speed clamp, this value is also the constant forward force added each
	/// physics step.
	/// </summary>
	private float MAX_VELOCITY_X = 3.5f;	// lateral speed
	public float MAX_VELOCITY_Y = 5.0f;	// forward speed
	private float accelerationX;
	private float savedVelocityX;
	private float savedVelocityY;
	private Vector2 position;
	private Vector3 respawnPoint;

	private bool takingInput;		// True if the player should respond to the button Input
	private bool playerCanMove;		// True if player should move, used for the case when the player is moving to the top of the tutorial
	private bool leftHeldDown;
	private bool rightHeldDown;

	// Trail of the player's ship
	private ParticleSystem normalTrailPS;
	private ParticleSystem slowTrailPS;

	private Animator explosionAnimation;

	private Animator teleportFlashAnimation;

	private Animator flameAnimator;

	private PlayerShield playerShield;
	private GameObject shipGameObject;
	private SpriteRenderer shipSprite;

	// Deal with shrink animation, if there is one
	private DeathType deathAnimation;
	private float maxTimer = 0.5f;
	private float timer = 0.5f;
	private bool shrink = false;

	private float radius = 1.0f;

	#region PUBLIC METHODS

	/// <summary>
	/// Sets the respawn point of the player.
	/// </summary>
	/// <param name="point">Point.</param>
	public void SetRespawnPoint(Vector3 point)
	{
		respawnPoint = point;
	}

	public void StartPlayerMovement()
	{
		playerCanMove = true;
	}

	public void SetShipSprite(GameObject ship)
	{
		shipGameObject = ship;
		shipSprite = ship.GetComponentInChildren<SpriteRenderer>();
		radius = shipSprite.GetComponent<CapsuleCollider>().radius;

		GameObject childObj = HelperMethods.FindChildObjectWithName(shipSprite.gameObject, "StandardTrail");
		if( childObj != null )
		{
			normalTrailPS = childObj.GetComponent<ParticleSystem>();
		}

		childObj = HelperMethods.FindChildObjectWithName(shipSprite.gameObject, "SlowTrail");
		if( childObj != null )
		{
			slowTrailPS = childObj.GetComponent<ParticleSystem>();
		}

		childObj = HelperMethods.FindChildObjectWithName(shipSprite.gameObject, "ShipTrail");
		if( childObj != null )
		{
			flameAnimator = childObj.GetComponent<Animator>();
		}

		dash.SetShipParticleEffects(shipSprite.gameObject);
	}

	public void FlameEnableDisable(bool flameEnabled)
	{
		if( flameAnimator != null )
		{
			if( flameEnabled )
			{
				flameAnimator.Play("FlameAnimation");
			}
			else
			{
				flameAnimator.Play("SmokeTrail");
			}
		}
	}

	public void MovePlayerInTutorial(Vector3 respawnPos)
	{
		// Important: MUST call this on the player because otherwise the explosion
		// animation is played
		respawnPoint = respawnPos;

		position = respawnPos;
		transform.position = position;

		transform.rotation = Quaternion.AngleAxis(0, Vector3.forward);

		dash.SetDashOffCD();
		dash.ClearParticleSystems();

		rigidBody.velocity = Vector3.zero;
		rigidBody.angularVelocity = Vector3.zero;
	}

	public void EnableDash()
	{
		dash.EnablePlayerDash();
	}

	public void DisableDash()
	{
		dash.DisablePlayerDash();
	}

	public void StopTakingInput()
	{
		takingInput = false;
	}

	public void StartTakingInput()
	{
		takingInput = true;
	}

	// Called by an obstacle that will play a special animation upon death
	public void SetDeathAnimation(DeathType deathType)
	{
		deathAnimation = deathType;
	}

	/// <summary>
	/// Starts the left button input and returns true if the player is taking input
	/// </summary>
	/// <returns><c>true</c>, if player was taking input, <c>false</c> otherwise.</returns>
	public bool LeftButtonInput(bool down)
	{
		if( takingInput )
		{
			leftHeldDown = down;
		}

		return takingInput;
	}

	/// <summary>
	/// Starts the right button input and returns tru if the player is taking input
	/// </summary>
	/// <returns><c>true</c>, if player was taking input, <c>false</c> otherwise.</returns>
	public bool RightButtonInput(bool down)
	{
		if( takingInput )
		{
			rightHeldDown = down;
		}

		return takingInput;
	}

	public bool CheckTurningInput()
	{
		bool playerIsTurning = false;
		if( rightHeldDown || leftHeldDown )
			playerIsTurning = true;

		return playerIsTurning;
	}

	public bool CheckDashInput()
	{
		return dash.DashDown();
	}

	public void DisableHeldButtons()
	{
		leftHeldDown = false;
		rightHeldDown = false;
	}
	
	public void DisableShieldOnDeath()
	{
		if( GameManager.sharedInstance.CheckShieldUnlocked() )
		{
			if( playerShield.gameObject.activeInHierarchy )
			{
				playerShield.DisableShield();
			}
		}
	}

	public void ShieldCollision()
	{
		if( GameManager.sharedInstance.CheckShieldUnlocked() )
		{
			if( playerShield.gameObject.activeInHierarchy )
			{
				playerShield.Collision();
			}
		}
	}

	public void HideShipInDash()
	{
		// Hide sprite
		shipSprite.enabled = false;

		// Trails off
		if( normalTrailPS != null )
		{
			normalTrailPS.gameObject.SetActive(false);
		}
		if( slowTrailPS != null )
		{
			slowTrailPS.gameObject.SetActive(false);
		}

		// Do the special 'tele' effect
		if( teleportFlashAnimation != null )
		{
			teleportFlashAnimation.transform.position = transform.position;
			teleportFlashAnimation.Play("TeleportFlash");
		}

		// Don't show a player trail for dash effect, and if a flame exists, don't play
		// hide it on the dash
		if( flameAnimator != null )
		{
			flameAnimator.Play("Blank");
		}

		// If a shield exists for the player, hide it as well
		if( playerShield.shieldSprite.enabled == true )
		{
			playerShield.shieldSprite.enabled = false;
		}
	}

	public void PlayBurst()
	{
		if( flameAnimator != null )
		{
			flameAnimator.Play("FlameBurst");
		}
	}

	/// <summary>
	/// The overlap sphere uses the ship collider radius. Asteroids and particles block reappearing
	/// only when the shield is down; planets always block.
	/// </summary>
	public void ShowShipAfterDash(bool flameEnabled = false)
	{
		// Catch the Player right before the re-enable, in case he has flown into something
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, radius);

		bool checkForObstacle = false;

		for( int i = 0; i < hitColliders.Length; i++ )
		{
			Obstacle obstacle = hitColliders[ i ].GetComponent<Obstacle>();

			if( obstacle != null )
			{
				if( obstacle.obstacleType == ObstacleType.Asteroid ||
				   obstacle.obstacleType == ObstacleType.Particle )
				{
					if( !shieldInvulnerable )
					{
						checkForObstacle = true;
					}
				}
				else if( obstacle.obstacleType == ObstacleType.Planet )
				{
					checkForObstacle = true;
				}
			}
		}

		if( checkForObstacle == false )
		{
			ReEnableShipSprite(flameEnabled);
		}
	}

	#endregion

	#region COROUTINE METHODS

	/// <summary>
	/// Meant to be called in the tutorial level only. If the player should experience an explosion in the tutorial sequence,
	/// this method is called. 
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void PlayExplosionInTutorial(GameObject callback)
	{
		if( normalTrailPS != null )
		{
			normalTrailPS.Stop();
			normalTrailPS.Clear();
		}

		shipSprite.enabled = false;

		StartCoroutine(PlayExplosionAnimation(callback));
	}

	private void ReEnableShipSprite(bool flameEnabled = true)
	{
		// Used to re-enable and turn off animations after the dash
		shipSprite.enabled = true;

		if( normalTrailPS != null )
		{
			normalTrailPS.gameObject.SetActive(true);
		}

		if( slowTrailPS != null )
		{
			slowTrailPS.gameObject.SetActive(true);
			slowTrailPS.Stop();
		}

		FlameEnableDisable(flameEnabled);

		// If player has the shield object, enable that ship sprite too
		if( GameManager.sharedInstance.CheckShieldUnlocked() && shieldInvulnerable )
		{
			playerShield.shieldSprite.enabled = true;
		}
	}

	private void ResetPlayerScale()
	{
		// Needs to return back to default scale if it shifted in animation
		if( slowTrailPS != null )
		{
			slowTrailPS.gameObject.transform.localScale = Vector3.one;
		}

		if( normalTrailPS != null )
		{
			normalTrailPS.gameObject.transform.localScale = Vector3.one;
		}

		shipGameObject.transform.localScale = Vector3.one;
	}

	private IEnumerator WaitForGameManager()
	{
		while( GameManager.sharedInstance == null )
		{
			yield return null;
		}

		while( !GameManager.sharedInstance.dataLoaded )
		{
			yield return null;
		}

		if( !GameManager.sharedInstance.CheckShieldUnlocked() )
		{
			playerShield.gameObject.SetActive(false);
		}
	}

	private IEnumerator PlayExplosionAnimation(GameObject obj = null)
	{


		explosionAnimation.Play("Explosion");

		bool waitForAnimation = true;

		// Sets the explosion to true until the code can catch up and run the animation
		while(waitForAnimation || explosionAnimation.GetCurrentAnimatorStateInfo(0).IsName("Explosion"))
		{
			waitForAnimation = false;
			yield return null;
		}

		// Callback method to send a message back to whatever called this method
		if( obj != null )
		{
			// SendMessage makes the caller need an ExplosionOver method; without a receiver, Unity
			// logs an error.
			obj.SendMessage("ExplosionOver");
		}
	}

	#endregion

	#region VOID METHODS

	void Awake()
	{
		explosionAnimation = HelperMethods.FindChildObjectWithName(gameObject, "ExplosionAnimation").GetComponent<Animator>();
		teleportFlashAnimation = GameObject.Find("TeleportFlash").GetComponent<Animator>();

		// Used to gain access in the Dash class to determine the forward speed the ship will get from
		// a dash.
		playerMaxVelocity = MAX_VELOCITY_Y;

		rigidBody = GetComponent<Rigidbody>();

		dash = GetComponent<Dash>();

		playerShield = GetComponentInChildren<PlayerShield>();

		StartCoroutine(WaitForGameManager());
	}

	/// <summary>
	/// Input is read each frame into accelerationX; FixedUpdate turns it into force, so the two run
	/// at different rates.
	/// </summary>
	void Update()
	{
		if( takingInput )
		{
			bool moveLeft = false;
			bool moveRight = false;

			if( Application.isMobilePlatform )
			{
				moveLeft = leftHeldDown;
				moveRight = rightHeldDown;
			}
			else
			{
				moveLeft = Input.GetKey(KeyCode.LeftArrow);
				moveRight = Input.GetKey(KeyCode.RightArrow);
			}

			accelerationX = 0;
			// Holding both directions cancels out to an acceleration of 0.
			if( moveLeft )
			{
				accelerationX += -1.0f;
			}

			if( moveRight )
			{
				accelerationX++;
			}

			float posX = transform.position.x;
			float posY = transform.position.y;
			// Z is forced back to 0 each frame so physics cannot push the ship out of the play
			// plane.
			float posZ = 0.0f;	// Needs to remain 0 so that we dont drift towards the camera, lateral drift
			transform.position = new Vector3(posX, posY, posZ);

		}
		else
		{
			// Stops swinging touch movement
			rigidBody.Sleep();
		}

		if( shrink )
		{
			timer -= Time.deltaTime;

			// Scale falls linearly from 1 to 0 over maxTimer (0.5 s) after a shrink death; value
			// is clamped at 0 and shrinking then stops.
			float value = timer / maxTimer;

			if( value <= 0.0f )
			{
				value = 0.0f;
				shrink = false;		// Neccessary because timer in Dash is preventing player from dashing
			}

			if( normalTrailPS != null )
			{
				normalTrailPS.gameObject.transform.localScale = new Vector3(value, value, value);
			}

			if( slowTrailPS != null )
			{
				slowTrailPS.gameObject.transform.localScale = new Vector3(value, value, value);
			}

			shipGameObject.transform.localScale = new Vector3(value, value, value);
		}

	}

	void FixedUpdate()
	{
		float yForce = 0;
		float xForce = 0;

		if( takingInput )
		{
			// The clamp to ±0.5 means one held button gives a sideways force of 10 on mobile and
			// 12.5 on desktop.
			if( accelerationX < -0.5f )
			{
				accelerationX = -0.5f;
			}
			else if( accelerationX > 0.5f )
			{
				accelerationX = 0.5f;
			}
			else if( accelerationX < 0.01f &&
				accelerationX > -0.01f )
			{
				accelerationX = 0;
			}

			if( Application.isMobilePlatform )
			{
				xForce = accelerationX * 20.0f;
			}
			else
			{
				xForce = accelerationX * 25.0f;
			}

			yForce = MAX_VELOCITY_X;
		}

		// Fix possible bug below where player initially started going left with extreme velocity 
		// Includes the playerCanMove bool, as well as any bool that can disable the player in the tutorial level
		if( playerCanMove )
		{

			// Prevents velocity to add a Y addtion while we are dashing
			if( !dash.IsPlayerDashing() )
			{
				Vector2 forceToAdd = new Vector2(xForce, yForce);
				rigidBody.AddForce(forceToAdd);

				// Constant forward velocity
				rigidBody.velocity = new Vector2(rigidBody.velocity.x, MAX_VELOCITY_Y);

				// Clamp the lateral velocity
				if( rigidBody.velocity.x > MAX_VELOCITY_X )
				{
					rigidBody.velocity = new Vector3(MAX_VELOCITY_X, rigidBody.velocity.y);
				}
				else if( rigidBody.velocity.x < -MAX_VELOCITY_X )
				{
					rigidBody.velocity = new Vector3(-MAX_VELOCITY_X, rigidBody.velocity.y);
				}
			}

			Vector3 velocityVector = rigidBody.velocity.normalized;
			float angle = Mathf.Atan2(velocityVector.y, velocityVector.x) * Mathf.Rad2Deg;
			// Atan2 gives 0 for motion along +x, but the ship faces up at rotation 0, so 90 is
			// subtracted to align sprite and travel.
			angle -= 90.0f;			// Because up is our 'start position'
			// The Lerp factor is deltaTime × 30; with a 0.02 s step that is 0.6, so the ship turns
			// most of the way toward its travel direction each step.
			rigidBody.MoveRotation(Quaternion.Lerp(rigidBody.rotation, Quaternion.AngleAxis(angle, Vector3.forward), Time.deltaTime * 30.0f));
		}
	}
	#endregion

	#region MESSAGING
	// For menu animations

	private void OnResumeWithVelocity()
	{
		rigidBody.velocity = new Vector2(savedVelocityX, savedVelocityY);
		takingInput = true;
		playerCanMove = true;
		savedVelocityX = 0.0f;
		savedVelocityY = 0.0f;
	}

	private void OnStartGame()
	{
		// Reset
		accelerationX = 0;	// Reset the accelerationX fed into the FixedUpdate
		takingInput = true;
		playerCanMove = true;

		if( GameManager.sharedInstance.CheckShieldUnlocked() )
		{
			playerShield.gameObject.SetActive(true);
			playerShield.StartShieldCharging();

			InGameUI.sharedInstance.TurnOnShieldChargingSlider();
		}
		else
		{
			InGameUI.sharedInstance.TurnOffShieldChargingSlider();
		}
	}

	private void OnContinueButtonPressed()
	{
		// Reset things
		savedVelocityX = 0.0f;
		savedVelocityY = 0.0f;

		// Reset
		shipGameObject.SetActive(true);
		// Reset before ReEnableShipSprite so a shrink death does not leave the ship at a scale of
		// zero.
		ResetPlayerScale();
		ReEnableShipSprite();

		if( normalTrailPS != null )
		{
			normalTrailPS.Play();
		}

		rigidBody.velocity = Vector3.zero;
		rigidBody.angularVelocity = Vector3.zero;
		position = respawnPoint;
		transform.rotation = Quaternion.AngleAxis(0, Vector3.forward);

		// Reset scale
		ResetPlayerScale();

		// Reset shrink variables
		shrink = false;

		rigidBody.Sleep();
	}

	private void OnGameOver()
	{
		// Nymph's animations (instant death)
		if( deathAnimation == DeathType.Instant )
		{
			if( normalTrailPS != null )
			{
				normalTrailPS.Stop();
				normalTrailPS.Clear();
			}
			shipGameObject.SetActive(false);

			StartCoroutine(PlayExplosionAnimation(null));
		}
		else if( deathAnimation == DeathType.Shrink)
		{
			// Buoy's animation
			rigidBody.velocity = Vector3.zero;
			timer = maxTimer;
			shrink = true;
		}

		// Disables held buttons so it doesnt dictate movement after the player is reset
		DisableHeldButtons();
		OnPauseGame();
	}

	/// <summary>
	/// Velocity is saved before zeroing so OnResumeWithVelocity can restore the same motion; dash
	/// is also disabled while paused.
	/// </summary>
	private void OnPauseGame()
	{
		takingInput = false;
		playerCanMove = false;
		savedVelocityX = rigidBody.velocity.x;
		savedVelocityY = rigidBody.velocity.y;

		position = transform.position;

		rigidBody.velocity = Vector3.zero;
		rigidBody.angularVelocity = Vector3.zero;
		rigidBody.Sleep();

		DisableDash();
	}

	private void OnResetGame()
	{
		shipGameObject.SetActive(true);
		if( normalTrailPS != null )
		{
			normalTrailPS.Play();
		}

		savedVelocityX = 0.0f;
		savedVelocityY = 0.0f;

		rigidBody.velocity = Vector3.zero;
		rigidBody.angularVelocity = Vector3.zero;

		// Set position for replay
		position = new Vector2(0, -5); // Load Game which starts with a fade into the level
		gameObject.transform.position = position;
		transform.rotation = Quaternion.AngleAxis(0, Vector3.forward);

		// Reset scale
		ResetPlayerScale();

		ReEnableShipSprite();

		// Reset ShieldValue if it exists for the player has it
		if( GameManager.sharedInstance.CheckShieldUnlocked() && playerShield.gameObject.activeInHierarchy )
		{
			playerShield.ResetChargedValue();
		}

		// Reset shrink variables
		shrink = false;

		rigidBody.Sleep();
	}

	#endregion
}
