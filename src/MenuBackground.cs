/*
 * Animates the menu background. It builds a pool of 12 asteroids, four from each of three prefabs,
 * releases them onto the screen at most 3 at once, and fades every child sprite in or out.
 * Asteroids move between onScreenAsteroids and offScreenAsteroids: Update takes a random
 * off-screen one, AsteroidOffScreen hands one back, and ResetAsteroids returns all of them.
 * FadeIn, FadeOut and TurnBgOff switch the spawn and fade flags, and Update keeps the background
 * at the camera's height.
 */
using UnityEngine;
using System.Collections;

public class MenuBackground : MonoBehaviour {
	/// <summary>
	/// Becomes true when a fade-in completes and false when a fade-out completes. TurnBgOff leaves
	/// it unchanged.
	/// </summary>
	public bool backgroundFadedIn;

	//spawn area
	private int spawnAreaRight;
	private int spawnAreaLeft;

	private int spawnAreaTop;
	private int spawnAreaBottom;

	//fade in and out
	private bool fadeIn;
	private float fadeInTimer;
	private float fadeInMaxTime = 1.0f;

	private bool fadeOut;
	private float fadeOutTimer = 1.0f;
	private float fadeOutMaxTime = 1.0f;

	//asteroids
	private float spawnTimer = 0.45f;
	private float spawnMaxTimer = 0.55f;

	private bool spawn = true;

	private ArrayList onScreenAsteroids;
	private ArrayList offScreenAsteroids;

	void Awake(){
		onScreenAsteroids = new ArrayList();
		offScreenAsteroids = new ArrayList();

		GetSpawnArea();

		// Loads the prefabs Asteroid_1 to Asteroid_3, four copies of each.
		for (int n=1; n<=3; n++){
			for (int i=0; i<4; i++){
				offScreenAsteroids.Add(SpawnAsteroid(n));
			}
		}

		// The asteroids are parented by now, so they are included and also start opaque.
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();

		foreach (SpriteRenderer sprite in sprites){
			Color newColor = sprite.color;
			sprite.color = new Color(newColor.r,newColor.g,newColor.b,1);
		}

		MoveBackground();
	}

	public void FadeIn(float speed){
		fadeIn = true;
		// The argument is a duration in seconds. fadeInTimer is not reset here, so a fade-in
		// already under way keeps its progress.
		fadeInMaxTime = speed;

		spawn = true;
	}

	public void FadeOut(float speed){
		spawn = false;
		fadeIn = false;

		fadeOut = true;
		fadeOutMaxTime = speed;
		// The timer starts at the full duration and counts down, so alpha goes from 1 to 0.
		fadeOutTimer = speed;

		ResetAsteroids();
	}

	public void TurnBgOff(){
		spawn = false;
		fadeOut = false;
		fadeIn = false;
		
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
		
		foreach (SpriteRenderer sprite in sprites){
			Color newColor = sprite.color;
			sprite.color = new Color(newColor.r,newColor.g,newColor.b,0);
		}
		
		ResetAsteroids();
	}

	void Update(){
		//Spawn asteroids
		if (spawn){
			spawnTimer += Time.deltaTime;

			if (onScreenAsteroids != null){
				if (onScreenAsteroids.Count < 3 && spawnTimer >= spawnMaxTimer){
					spawnTimer = 0;

					// With 12 pooled and at most 3 on screen, at least 9 remain off screen, so the
					// int Random.Range draws a valid index.
					int move = Random.Range(0,offScreenAsteroids.Count);

					MenuAsteroid newAsteroid = (MenuAsteroid)offScreenAsteroids[move];

					offScreenAsteroids.Remove(newAsteroid);
					onScreenAsteroids.Add(newAsteroid);

					SetAsteroidProperties(newAsteroid);

					newAsteroid.StartMovement();
				}
			}
		}

		// Position is rewritten with z = -1, so unless the camera's z is also -1 this branch runs
		// every frame.
		if (transform.position != Camera.main.transform.position){
			float x = transform.position.x;
			float y = Camera.main.transform.position.y;
			float z = -1.0f;
			transform.position = new Vector3(x,y,z);
		}

		if (fadeIn){
			fadeInTimer += Time.deltaTime;

			// Alpha rises linearly: 0.5 s into a 1 s fade gives 0.5. Children are fetched each
			// frame, so newly parented sprites are included.
			float percent = fadeInTimer/fadeInMaxTime;

			SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();

			foreach (SpriteRenderer sprite in sprites){
				Color newColor = sprite.color;
				sprite.color = new Color(newColor.r,newColor.g,newColor.b,percent);
			}

			if (fadeInTimer >= fadeInMaxTime){
				fadeInTimer = 0;
				fadeIn = false;
				backgroundFadedIn = true;
			}
		}

		if (fadeOut){
			fadeOutTimer -= Time.deltaTime;

			float percent = fadeOutTimer/fadeOutMaxTime;

			SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();

			foreach (SpriteRenderer sprite in sprites){
				Color newColor = sprite.color;
				sprite.color = new Color(newColor.r,newColor.g,newColor.b,percent);
			}

			if (fadeOutTimer <= 0){
				fadeOutTimer = fadeOutMaxTime;
				fadeOut = false;
				backgroundFadedIn = false;
			}
		}
	}

	public void AsteroidOffScreen(MenuAsteroid asteroid){
		onScreenAsteroids.Remove(asteroid);
		offScreenAsteroids.Add(asteroid);
	}

	private void ResetAsteroids(){
		ArrayList removeAsteroids = new ArrayList();

		// Collects into a second list first, because removing from onScreenAsteroids while
		// enumerating it would throw InvalidOperationException.
		foreach (MenuAsteroid asteroid in onScreenAsteroids){
			// Each asteroid gets a fresh start position and heading before it is parked.
			SetAsteroidProperties(asteroid);
			asteroid.StopMovement();
			removeAsteroids.Add(asteroid);
		}

		foreach (MenuAsteroid asteroid in removeAsteroids){
			offScreenAsteroids.Add(asteroid);
			onScreenAsteroids.Remove(asteroid);
		}
	}

	private void GetSpawnArea(){
		float height = Camera.main.orthographicSize*2;
		float width = height * Camera.main.aspect;

		// Example: orthographicSize 5 and aspect 1.6 give height 10 and width 16, so right = -8,
		// left = -10, top = 9 and bottom = 9 - 9/3 = 6 (integer division).
		spawnAreaRight = ((int)Mathf.Ceil(width/2))*-1;
		spawnAreaLeft = spawnAreaRight-2;

		spawnAreaTop = (int)Mathf.Ceil(height-1);
		spawnAreaBottom = spawnAreaTop - spawnAreaTop/3;
	}

	private void MoveBackground(){

		float x = transform.position.x;
		float y = Camera.main.transform.position.y;
		float z = transform.position.z;

		transform.position = new Vector3(x,y,z);
	}

	private MenuAsteroid SpawnAsteroid(int asteroidNumber){
		MenuAsteroid asteroidScript = null;

		// A top of 0 makes this return null without creating an asteroid.
		if (spawnAreaTop != 0){
			Vector3 newSpawnPos = GenerateAsteroidSpawnLocation();
			float newAngle = GenerateAngle();
			float newSpeed = GenerateSpeed();

			GameObject asteroid = (GameObject)Instantiate(Resources.Load("Prefabs/Menu Objects/Asteroid_" + asteroidNumber));
			asteroidScript = asteroid.GetComponent<MenuAsteroid>();

			asteroidScript.transform.position = newSpawnPos;
			asteroidScript.InitAsteroid(newAngle, newSpeed);
			asteroidScript.SetParent(this);
		}
		return asteroidScript;
	}

	private void SetAsteroidProperties(MenuAsteroid asteroid){
		Vector3 newSpawnPos = GenerateAsteroidSpawnLocation();
		float newAngle = GenerateAngle();
		float newSpeed = GenerateSpeed();

		asteroid.transform.position = newSpawnPos;
		asteroid.InitAsteroid(newAngle,newSpeed);
	}

	private Vector3 GenerateAsteroidSpawnLocation(){
		// The bounds are ints, so the integer overload is used and x and y come out whole before
		// the y offset is added.
		float spawnX = Random.Range(spawnAreaRight,spawnAreaLeft);
		float spawnY = Random.Range(spawnAreaBottom, spawnAreaTop);

		spawnY += gameObject.transform.position.y - 2.75f;

		float spawnZ = 0.0f;

		return new Vector3(spawnX, spawnY, spawnZ);
	}

	private float GenerateAngle(){
		// Headings run from -25 to -50 degrees.
		float angle = -1*Random.Range(25.0f,50.0f);
		return angle;
	}

	private float GenerateSpeed(){
		// Units per frame, since MenuAsteroid moves by this amount on every Update.
		float speed = Random.Range(0.05f,0.075f);
		return speed;
	}

	#region Interface Methods

	void OnResumeWithVelocity(){ OnStartGame(); }
	void OnStartGame(){
	}

	void OnContinueButtonPressed(){
	}

	void OnGameOver(){ OnPauseGame(); }
	void OnPauseGame(){
	}

	void OnResetGame(){ }
	#endregion
}
