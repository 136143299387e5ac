using UnityEngine;
using UnityEngine.UI;


// A script to control the behaviour of the player when the dash button is enabled
public class Dash : MonoBehaviour
{

	/// <summary>
	/// Drives the dash as a one-way cycle stepped once per Update: Ready, TimeSlowed, TimeSlowEnd,
	/// Dashing, Cooldown, then back to Ready.
	/// </summary>
	public enum DashState
	{
		Ready,
		TimeSlowed,	// Time is slowed because the player has starting charging the dash
		TimeSlowEnd,
		Dashing,
		Cooldown
	};


	public ParticleSystem burstPS;
	public ParticleSystem slowTrailPS;
	public ParticleSystem normalTrailPS;

	private DashState dashState = DashState.Ready;
	private DashArrow dashArrow;

	private PlayerManager player;

	private Rigidbody rigidBody;

	private Slider dashSlider;

	private Vector3 startDashLocation = Vector3.zero;
	private float dashDistance = 3.0f;
	private float DASH_CD = 2.0f;

	private float timer;
	private float velocityMultiplyer = 7.0f;
	private float angle;

	private bool allowDash = false;
	private bool dashDown = false;
	private bool firstDash = false;
	private bool gameInMenu = true;

	#region PUBLIC METHODS

	public bool IsPlayerDashing()
	{
		bool returnValue = false;
		if (dashState == DashState.Dashing)
			returnValue = true;

		return returnValue;
	}

	public bool IsDashOnCooldown()
	{
		bool returnValue = false;
		if (dashState == DashState.Cooldown)
			returnValue = true;

		return returnValue;
	}

	public bool PlayerHasDashed()
	{
		return firstDash;
	}

	/// <summary>
	/// Forces the dash back to Ready and restores the normal trail, skipping any cooldown still
	/// running.
	/// </summary>
	public void SetDashOffCD()
	{
		StopPlayNormalTrail(true);
		StopPlaySlowTrail(false);

		dashState = DashState.Ready;
	}


	/// <summary>
	/// Removes the particle systems attached to the player. Used if the player needs to be
	/// reset.
	/// </summary>
	public void ClearParticleSystems()
	{
		SetBurstActive(false);
	}

	public bool DashDown()
	{
		return dashDown;
	}

	#endregion

	#region PRIVATE METHODS
	
	/// <summary>
	/// Enables or disables the blue flash that occurs at the source of the burst. The burst begins at the moment
	/// the player touches Dash and continues as the player hovers their finger over Dash. The burst ends when the
	/// player releases their finger from Dash.
	/// </summary>
	private void SetBurstActive(bool setActive)
	{
		if( burstPS != null )
		{
			burstPS.Clear();
			burstPS.gameObject.SetActive(setActive);
		}
	}

	private void StopPlaySlowTrail(bool play)
	{
		if( slowTrailPS != null )
		{
			if( play )
				slowTrailPS.Play();
			else
				slowTrailPS.Stop();
		}
	}

	private void StopPlayNormalTrail(bool play)
	{
		if( normalTrailPS != null )
		{
			if( play )
				normalTrailPS.Play();
			else
				normalTrailPS.Stop();
		}
	}

	// Called by the Player Manager. The Dash script holds the particle system effects attached to the players ship.
	public void SetShipParticleEffects(GameObject ship)
	{
		GameObject childObj = HelperMethods.FindChildObjectWithName(ship, "BurstSystem");
		if( childObj != null )
		{
			burstPS = childObj.GetComponent<ParticleSystem>();
			SetBurstActive(false);
		}

		childObj = HelperMethods.FindChildObjectWithName(ship, "SlowTrail");
		if( childObj != null )
		{
			slowTrailPS = childObj.GetComponent<ParticleSystem>();
			StopPlaySlowTrail(false);
		}

		childObj = HelperMethods.FindChildObjectWithName(ship, "StandardTrail");
		if( childObj != null )
		{
			normalTrailPS = childObj.GetComponent<ParticleSystem>();
		}
	}

	public void DashButtonTapped(bool down)
	{
		// Used to determine if player has the dash button held
		dashDown = down;

		// A press only starts a dash from Ready with dash allowed; a press in any other state just
		// records that the button is held.
		if( dashDown && dashState == DashState.Ready && allowDash )
		{

			SoundManager.sharedInstance.PlayDashHeld();

			firstDash = true;

			// Player has tapped on Dash, time starts to slow
			dashState = DashState.TimeSlowed;

			// Time scale 0 freezes physics and Time.deltaTime, so the TimeSlowed state never
			// advances by time; it waits only for the button release.
			Time.timeScale = 0.0f;		// Slows time to a halt

			timer = 0.0f;
		}
	}

	/// <summary>
	/// Enables the player to dash
	/// </summary>
	public void EnablePlayerDash()
	{
		allowDash = true;
	}

	/// <summary>
	/// Prevents dash from activating
	/// </summary>
	public void DisablePlayerDash()
	{
		allowDash = false;
	}

	#endregion

	#region VOID UPDATE METHODS

	private void Awake()
	{
		GetPlayer();
		gameInMenu = true;
		dashState = DashState.Ready;
		dashSlider = UiManager.sharedInstance.GetInGameSlider();
		dashArrow = GetComponentInChildren<DashArrow>();
	}

	/// <summary>
	/// Slider and player are fetched again each frame until found, because either may not exist yet
	/// at Awake.
	/// </summary>
	void Update()
	{
		if( dashSlider == null )
		{
			dashSlider = UiManager.sharedInstance.GetInGameSlider();
		}

		if( player == null )
		{
			GetPlayer();
		}

		// While a menu is open, no state advances, so a dash in progress stays frozen in its
		// current state.
		if( !gameInMenu )
		{
			switch( dashState )
			{
				case DashState.Ready:
					DashIsReadyToUse();
					break;
				case DashState.TimeSlowed:
					TimeSlowedBeforeDash();
					break;
				case DashState.TimeSlowEnd:
					TimeSlowEnded();
					break;
				case DashState.Dashing:
					PlayerInDash();
					break;
				case DashState.Cooldown:
					DashOnCooldown();
					break;
			}
		}
	}

	private void GetPlayer()
	{
		player = gameObject.GetComponent<PlayerManager>();

		if( player != null )
		{
			rigidBody = player.GetComponent<Rigidbody>();
		}
	}

	// State 0: Ready to use (before the player taps on the Dash button)
	private void DashIsReadyToUse()
	{
		SetBurstActive(false);
	}

	// State 1: Player has tapped on dash and time has slowed down, but the dash has not happened yet
	private void TimeSlowedBeforeDash()
	{

		if( GameManager.sharedInstance.CheckInvunerableDashUnlocked() )
		{
			player.dashInvulnerable = true;
		}

		dashArrow.EnableArrow();
		dashArrow.updateArrowLocation(dashSlider.value);

		// Player has released their finger on the Dash button, dash now begins
		if( !dashDown )
		{
			// The STOP of the burst
			dashState = DashState.TimeSlowEnd;


			if( GameManager.sharedInstance.CheckInvunerableDashUnlocked() )
			{
				player.HideShipInDash();
			}
			else
			{
				// A null burst makes SetBurstActive do nothing, so this branch has no visible
				// effect; a burst on the ship plays the flame burst instead.
				if( burstPS == null )
				{
					SetBurstActive(true);
				}
				else
				{
					player.PlayBurst();
				}
			}

			// Progresses the tutorial
			if( !GameManager.sharedInstance.tutorialCompleted || GameManager.sharedInstance.replayingTutorial )
			{
				TeachDash.sharedInstance.ContinueTutorial();
			}

			// The slider value is read as degrees from the +x axis, so 90 sends the dash straight
			// up (forward).
			angle = dashSlider.value * Mathf.Deg2Rad;

			dashArrow.DisableArrow();

			// Restoring the time scale here lets the next Update, in TimeSlowEnd, apply the dash
			// velocity with physics running again.
			Time.timeScale = 1.0f;
		}
	}

	// State 2: Time has resumed, the dash velocity is applied
	private void TimeSlowEnded()
	{
		SoundManager.sharedInstance.PlayDashReleased();

		// The START of the dash speed burst forward
		float calculatedVelocity = player.playerMaxVelocity * velocityMultiplyer;
		float x = calculatedVelocity * Mathf.Cos(angle);
		float y = calculatedVelocity * Mathf.Sin(angle);
		rigidBody.velocity = new Vector3(x, y, 0);

		// The dash ends by distance, not time: the position here is the origin the travelled
		// distance is measured from.
		startDashLocation = player.transform.position;

		dashState = DashState.Dashing;

		timer = 0.0f;
	}

	// State 3: Player is dashing (velocity boost occurred). After a set distance, player begins cooldown state.
	private void PlayerInDash()
	{
		timer += Time.deltaTime;

		// Vector2.Distance ignores z, so only movement in the play plane counts toward the dash
		// distance of 3.
		float distanceDashed = Vector2.Distance(player.transform.position, startDashLocation);

		if( distanceDashed >= dashDistance )
		{
			StopPlayNormalTrail(false);
			StopPlaySlowTrail(true);

			player.FlameEnableDisable(false);

			float tempX = rigidBody.velocity.x;
			float tempY = rigidBody.velocity.y;

			// Scales the velocity so its Y part equals the forward speed while keeping the dash
			// direction; for example (10, 20) with MAX_VELOCITY_Y 5 becomes (2.5, 5). A Y velocity
			// of zero is left as it is, since no scale gives it the forward speed.
			float divideBy = tempY / player.MAX_VELOCITY_Y;

			if( divideBy != 0 )
			{
				tempY /= divideBy;
				tempX /= divideBy;
			}

			rigidBody.velocity = new Vector3(tempX, tempY, 0);

			dashState = DashState.Cooldown;

			timer = 0.0f;

			InGameUI.sharedInstance.UpdateDashButtonAlpha(0.25f);


			// The ship is shown again only if the overlap check in ShowShipAfterDash finds no
			// asteroid, particle or planet; otherwise it stays hidden.
			if( GameManager.sharedInstance.CheckInvunerableDashUnlocked() )
			{
				player.dashInvulnerable = false;
				player.ShowShipAfterDash();
			}
		}
	}

	// State 4: Player is in the cooldown phase of the dash and cannot dash yet
	private void DashOnCooldown()
	{
		timer += Time.deltaTime;
		// Ranges from 0 at the start of cooldown to 1 at DASH_CD and is then remapped to 0.25..1,
		// matching the button alpha range used here; the value is not read.
		float DASH_COOLDOWN = timer / DASH_CD;
		DASH_COOLDOWN = (DASH_COOLDOWN / 4.0f * 3.0f) + 0.25f;
		// With DASH_CD 2, the dash is ready again two seconds of scaled time after the dash ends.
		if( timer >= DASH_CD )
		{
			InGameUI.sharedInstance.UpdateDashButtonAlpha(1.0f);
			player.FlameEnableDisable(true);
			StopPlayNormalTrail(true);
			StopPlaySlowTrail(false);
			dashState = DashState.Ready;
		}
	}

	#endregion

	#region MESSAGING

	private void OnResumeWithVelocity()
	{
		gameInMenu = false;
	}

	private void OnStartGame()
	{
		gameInMenu = false;
	}

	private void OnContinueButtonPressed()
	{
		OnResetGame();
	}

	/// <summary>
	/// Only the state is reset; the time scale is left as it is, so a game over during TimeSlowed
	/// leaves time at 0 until OnResetGame.
	/// </summary>
	private void OnGameOver()
	{
		dashState = DashState.Ready;
		OnPauseGame();
	}

	private void OnPauseGame()
	{
		gameInMenu = true;
	}

	/// <summary>
	/// Restores the time scale in case the game was reset while time was frozen for aiming.
	/// </summary>
	private void OnResetGame()
	{
		gameInMenu = true;
		firstDash = false;
		dashState = DashState.Ready;
		Time.timeScale = 1.0f;
		timer = 0.0f;
	}

	#endregion

}
