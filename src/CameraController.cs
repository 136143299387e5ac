/*
 * Moves the camera's rigidbody upward in step with the player's vertical speed, after fitting the
 * orthographic size and child walls to the screen's aspect ratio on wake. Following starts only
 * when StartFollowingPlayer is called and stops on pause, game over, reset or a tutorial
 * relocation. On game over, time slows to a quarter, the view may shake around a frozen point, and
 * once the timer runs out, time scale and position are restored and the game over menu fades in.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

	//Controls the position of the camera
	public static CameraController sharedInstance;

	private PlayerManager player;
	private Rigidbody rigidBody;

	private GameObject leftWall;
	private GameObject rightWall;
	private GameObject spawnTrigger;

	private float startY;

	private Vector3 respawnLocation = Vector3.zero;
	private Vector3 playerSpeed = Vector3.zero;
	private Vector3 savedVelocity = Vector3.zero;
	private float yVelocity = 5.0f;
	private float gameOverTimer = 0.0f;
	private float maxGameOverTimer = 0.5f;
	private float elapsed = 0.0f;
	private bool gameOver = false;
	private bool keepMoving = false;
	private bool followPlayer = false;
	private bool shakeCamera = false;
	private Vector3 cameraShakePos = Vector3.zero;
	private float magnitude = 0.23f;

	public void SetPlayerRespawnLocation (Vector3 loc) {
		respawnLocation = loc;
	}

	public void StartFollowingPlayer () {
		followPlayer = true;
	}

	public void TutorialMoveCameraAfterCollision (Vector3 respawnLoc) {
		float xSpawn = 0.0f;
		float ySpawn = respawnLoc.y - 10.0f;
		float zSpawn = 0.0f;

		float xPos = 0.0f;
		float yPos = respawnLoc.y + 2.75f;
		float zPos = -10.0f;

		transform.position = new Vector3 (xPos, yPos, zPos);

		player.MovePlayerInTutorial(new Vector3(xSpawn, ySpawn, zSpawn));

		followPlayer = false;
		rigidBody.velocity = Vector3.zero;
	}

	/// <summary>
	/// Clamps the wall into the viewport, then pushes it outward by half its width so its inner
	/// face lines up with the screen edge; positive x is treated as the right side.
	/// </summary>
	GameObject MoveSideWallsToEdgeOfCamera (GameObject obj) {
		Vector3 screenPos = Camera.main.WorldToViewportPoint(obj.transform.position);
		screenPos.x = Mathf.Clamp01(screenPos.x);
		screenPos.y = Mathf.Clamp01(screenPos.y);
		obj.transform.position = Camera.main.ViewportToWorldPoint(screenPos);

		float xPos = obj.transform.position.x;
		float yPos = obj.transform.position.y;
		float zPos = obj.transform.position.z;

		if (xPos > 0.0) {
			xPos += obj.transform.localScale.x / 2.0f;
		} else {
			xPos -= obj.transform.localScale.x / 2.0f;
		}

		obj.transform.position = new Vector3 (xPos, yPos, zPos);

		return obj;
	}

	/// <summary>
	/// Sets the local y to orthoSize minus half the object's height, so its top edge meets the top
	/// of the view.
	/// </summary>
	GameObject MoveTopWallToEdgeOfCamera (GameObject obj) {
		float xPos = obj.transform.localPosition.x;
		float yPos = 0.0f;
		float zPos = obj.transform.localPosition.z;

		yPos = Camera.main.orthographicSize - obj.transform.localScale.y / 2.0f;

		obj.transform.localPosition = new Vector3 (xPos, yPos, zPos);
		return obj;
	}

	/// <summary>
	/// Registers itself as the shared instance and fits the view so the visible width stays about
	/// 6.2 world units.
	/// </summary>
	void Awake () {
		sharedInstance = this;
		rigidBody = GetComponent<Rigidbody>();
		startY = transform.position.y;

		// Fix camera and width for aspect ratio
		GameObject wallHolder = HelperMethods.FindChildObjectWithName (gameObject, "Wall Holder");
		leftWall = HelperMethods.FindChildObjectWithName (wallHolder, "Left Wall");
		rightWall = HelperMethods.FindChildObjectWithName (wallHolder, "Right Wall");
		spawnTrigger = HelperMethods.FindChildObjectWithName (gameObject, "SpawnTrigger");

		// Half-height equals half the target width divided by aspect; at 9:16 (aspect 0.5625) this
		// gives 6.2 / 1.125 = 5.511, rounded to 5.51.
		float orthoSize = 6.2f / (2.0f * Camera.main.aspect);
		orthoSize = Mathf.Round (orthoSize * 100.0f) / 100.0f;

		Camera.main.orthographicSize = orthoSize;

		// Must run after orthographicSize is set, since the wall placement reads the camera's
		// viewport.
		leftWall = MoveSideWallsToEdgeOfCamera (leftWall);
		rightWall = MoveSideWallsToEdgeOfCamera (rightWall);
		spawnTrigger = MoveTopWallToEdgeOfCamera (spawnTrigger);
	}

	void Update () {

		if (player == null) {
			player = GameObject.Find("Player").GetComponent<PlayerManager>();
		}

		if (player != null && !gameOver && followPlayer) {
			// Falls back to a speed of 5 while dashing or when the player has no vertical motion.
			if (player.dash.IsPlayerDashing() || player.rigidBody.velocity.y == 0.0f) {
				yVelocity = 5.0f;
			} else {
				yVelocity = player.rigidBody.velocity.y;
			}

			// If the player lags more than 2.8 units below the camera, the camera slows to 0.75x;
			// a player speed of 8 gives 6. After a dash, with the player above that band, it
			// speeds up to 1.4x, giving 11.2.
			if (player.transform.position.y < transform.position.y - 2.8) {
				rigidBody.velocity = new Vector3 (0.0f, yVelocity * 0.75f, 0.0f);
			} else if (player.dash.PlayerHasDashed() && (player.transform.position.y > transform.position.y - 2.75)) {
				rigidBody.velocity = new Vector3 (0.0f, yVelocity * 1.40f, 0.0f);
			} else {
				rigidBody.velocity = new Vector3 (0.0f, yVelocity, 0.0f);
			}

			if (player.rigidBody.velocity.y > playerSpeed.y) {
				playerSpeed = new Vector3 (0.0f, player.playerMaxVelocity, 0.0f);
			}
		} else if (gameOver && keepMoving) {
			rigidBody.velocity = Vector3.zero;
			cameraShakePos = new Vector3 (transform.position.x, transform.position.y, -10.0f);
			keepMoving = false;
		}

		if ((gameOverTimer > 0.0f) && gameOver && shakeCamera) {
			elapsed += Time.deltaTime;
			float percentComplete = elapsed / maxGameOverTimer;
			// Damper stays 1 for the first 75% of the timer, then falls linearly to 0: at 87.5% it
			// is 0.5, so the offset is at most ±0.115.
			float damper = 1.0f - Mathf.Clamp(4 * percentComplete - 3, 0.0f, 1.0f);

			float x = Random.value * 2.0f - 1.0f;
			float y = Random.value * 2.0f - 1.0f;
			x *= magnitude * damper;
			y *= magnitude * damper;

			transform.position = new Vector3 (cameraShakePos.x + x, cameraShakePos.y + y, cameraShakePos.z);
		}

		// Because deltaTime is scaled, the 0.5 timer set in OnGameOver lasts about 2 real seconds
		// at time scale 0.25.
		if (gameOver) {
			gameOverTimer -= Time.deltaTime;
			if (gameOverTimer <= 0.0f) {
				transform.position = new Vector3 (0.0f, transform.position.y, -10.0f);
				gameOverTimer = 0.0f;
				Time.timeScale = 1.0f;
				gameOver = false;
				rigidBody.velocity = Vector3.zero;
				UiManager.sharedInstance.FadeEnableGameOverMenu ();
			}
		}
	}

	/// <summary>
	/// Restores the velocity stored by OnPauseGame.
	/// </summary>
	void OnResumeWithVelocity () {
		rigidBody.velocity = savedVelocity;
		OnStartGame ();
	}

	void OnStartGame () {
		gameOver = false;
	}

	void OnContinueButtonPressed () {
		float xSpawn = 0.0f;
		// Places the camera 12.75 above the respawn point, recentred on x.
		float ySpawn = respawnLocation.y + 10.0f + 2.75f;
		float zSpawn = -10.0f;

		transform.position = new Vector3 (xSpawn, ySpawn, zSpawn);

		gameOver = false;
	}

	void OnGameOver (DeathType deathType) {
		keepMoving = true;
		gameOver = true;
		followPlayer = false;
		gameOverTimer = 2.0f;
		Time.timeScale = 0.25f;
		// The timer is kept in scaled time, so with the 0.25 scale it becomes 0.5, and that value
		// also becomes the shake duration.
		gameOverTimer = gameOverTimer * Time.timeScale;
		maxGameOverTimer = gameOverTimer;
		elapsed = 0.0f;
		
		if (deathType == DeathType.AIR) {
			shakeCamera = true;
		} else {
			shakeCamera = false;
		}

		// Runs last, so savedVelocity holds the velocity from just before game over.
		OnPauseGame ();
	}

	void OnPauseGame () {
		savedVelocity = rigidBody.velocity;
		rigidBody.velocity = Vector3.zero;
		followPlayer = false;
	}

	/// <summary>
	/// Puts the camera back at the height it had on wake.
	/// </summary>
	void OnResetGame() {
		followPlayer = false;
		gameOver = false;
		playerSpeed = Vector3.zero;
		transform.position = new Vector3(transform.position.x, startY, transform.position.z);
	}
}
