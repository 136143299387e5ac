using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections;
using UnityEngine.UI;
using System.Runtime.Serialization;

public class GameManager : MonoBehaviour
{
	public static GameManager sharedInstance;

	private TutorialManager tutorialManager;

	public PlayerManager player;
	public ScenarioSpawner scenarioSpawner;

	public float realWorldDeltaTime = 0f;
	private float previousTimeSinceStartup;

	//Resolution
	public float screenHeight;
	public float screenWidth;

	//In App purchase stuff
	public long collectedCoins;
	private float highScore;
	public int continuePrice = 25;

	public int numberOfSkins = 6;
	private bool[] unlockedSkins;
	private string[] skinNames;

	private bool adsRemoved;
	private bool shieldUnlocked;
	private bool invunerableDashUnlocked;

	//Games
	public int deathsSinceStart;
	public bool tutorialCompleted = true;
	public bool soundMuted;
	public bool gameRunning;
	public bool gamePaused;
	private string playerSprite = string.Empty;


	//Loading data
	public bool dataLoaded;

	//Ratings
	private int gamesPlayedSinceLastAd;
	private RateGameEnum rateGameState;
	public bool shownRate;

	public bool replayingTutorial;


	private void Awake()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = 60;

		Debug.Log("Max Texture size: " + SystemInfo.maxTextureSize);

		numberOfSkins = 6;
		// Both arrays must exist before LoadData, which fills them by index. numberOfSkins is
		// reset to 6 first, so an Inspector value cannot change their size.
		skinNames = new string[numberOfSkins];
		unlockedSkins = new bool[numberOfSkins];

		// The static reference points at the most recent Awake, and DontDestroyOnLoad keeps this
		// object across scene loads.
		sharedInstance = this;
		GameObject.DontDestroyOnLoad(gameObject);

		// Size of the orthographic view in world units. For example, orthographicSize 5 gives a
		// height of 10, and aspect 0.5625 gives a width of 5.625.
		screenHeight = Camera.main.orthographicSize*2f;
		screenWidth = screenHeight*Camera.main.aspect;

		scenarioSpawner = HelperMethods.FindObjectWithName("Scripts").GetComponent<ScenarioSpawner>();
		// The player has to be found before LoadData, because SetPlayerSprite parents the ship
		// prefab under it.
		player = HelperMethods.FindObjectWithName("Player").GetComponent<PlayerManager>();

		tutorialManager = HelperMethods.FindObjectWithName("Tutorial").GetComponent<TutorialManager>();


		LoadData();

		dataLoaded = true;

		StartCoroutine(SetUpInGameUiOnLoad());
		StartCoroutine(WaitForSplashScreenEnd());
		StartCoroutine(SetRateGameStateOnLoad());

		// This check comes after LoadData, because the saved or default value replaces the field's
		// initial true.
		if(tutorialCompleted == true)
		{
			Destroy(tutorialManager.gameObject);
		}
	}


	void Update()
	{
		float currentTimeSinceStartup = Time.realtimeSinceStartup;
		// Real time is used, so this delta keeps counting when Time.timeScale is 0. On the first
		// frame the previous value is 0, so the delta is the whole time since startup.
		realWorldDeltaTime = currentTimeSinceStartup - previousTimeSinceStartup;
		previousTimeSinceStartup = currentTimeSinceStartup;

		//just a safe guard
		if(realWorldDeltaTime < 0f)
		{
			Debug.LogWarning("Delta time less than zero, discarding (delta time was " + realWorldDeltaTime + ")");
			realWorldDeltaTime = 0f;
		}
	}


	private void OnApplicationPause(bool pausedStatus)
	{
		// The PauseGame broadcast also reaches this object's OnPauseGame, which sets gameRunning
		// to false.
		if(gameRunning == true)
		{
			gamePaused = true;
			SaveData();
			HelperMethods.PauseGame();
		}
		else
		{
			SaveData();
		}
	}

	private void OnApplicationQuit()
	{
		SaveData();
	}




	//This is called when the tutorial finishs(is not appilicable if not playing tutorial)
	//or when we reach the right side of the tutorial part of the level without dieing
	private void OnTriggerEnter(Collider obj)
	{
		// Only acts once the tutorial is done, and only for a collider carrying PlayerShipCollider
		// at y 0 or above.
		if(tutorialCompleted == true)
		{
			replayingTutorial = false;
			PlayerShipCollider playerShipCollider = obj.gameObject.GetComponent<PlayerShipCollider>();
			if(playerShipCollider != null)
			{
				if(playerShipCollider.gameObject.transform.position.y >= 0)
				{
					CameraController.sharedInstance.StartFollowingPlayer();
					UiManager.sharedInstance.FirstCountDown();
				}
			}
		}
	}


	//Playyer skins stuff
	public void SwapPlayerSkin(string skinName)
	{
		// SetPlayerSprite always places the ship first among the player's children, so child 0 is
		// the current ship.
		Transform childSpriteTransform = player.transform.GetChild(0);
		Destroy(childSpriteTransform.gameObject);
		SetPlayerSprite(skinName);
		UiManager.sharedInstance.FadeDisableStoreIntoStartMenu();
	}


	//This method checks to see if the new score is greater than the previous high score.  If it is
	//it calls a method to update the leaderboard.
	public void UpdateHighScore(float score, long leaderboardScore)
	{
		if(score > highScore)
		{
			highScore = score;
			SubmitScoreToLeaderboard(leaderboardScore); 
		}	
	}


	public void SubmitScoreToLeaderboard(long leaderboardScore)
	{

		NativeMobileManager.sharedInstance.SubmitScore(leaderboardScore);
	}




	public void CollectCoin()
	{
		collectedCoins++;
		UpdateInGameUiCoins();
	}

	public void AddCoins(int amount)
	{
		collectedCoins += amount;
		UpdateInGameUiCoins();
	}
	 
	public void SubtractCoins(int subtractAmount)
	{
		collectedCoins -=subtractAmount;
		UpdateInGameUiCoins();
	}


	public void UnlockSkin(string shipName)
	{
		//Find the correct skin, and mark it as unlocked.
		int length = skinNames.Length;
		// Only the first matching name is unlocked. An unknown name leaves every entry unchanged.
		for(int i = 0; i < length; i++)
		{
			if(skinNames[i] == shipName)
			{
				unlockedSkins[i] = true;
				break;
			}
		}
	}

	public bool[] GetSavedUnlocks()
	{
		// This returns the live array, so a caller that writes to it changes what SaveData stores.
		return unlockedSkins;
	}



	public string GetPlayerSprite()
	{
		return playerSprite;
	}




	public void GameOver(DeathType deathType = DeathType.Explode)
	{	
		deathsSinceStart += 1;

		if(CoinsForAd.sharedInstance != null)
		{
			CoinsForAd.sharedInstance.UpdateOffer(collectedCoins);
		}
			
		GameOverMenu.sharedInstance.SetCoins();

		if(deathType ==  DeathType.Explode)
		{
			SoundManager.sharedInstance.PlayExplode();
		}
		else
		{
			SoundManager.sharedInstance.PlayBlackhole();
		}

		StartMenuMusic(true);

		player.DisableDash();
		HelperMethods.GameOver(deathType);
	}

	public void SaveGameData()
	{
		SaveData();
	}


	public void SetTutorialCompleted()
	{
		tutorialCompleted = true;
		UiManager.sharedInstance.FirstCountDown();
		Destroy(tutorialManager.gameObject);
	}



	public float GetHighScore()
	{
		return highScore;
	}


	//This method chooses which games you will get an ad on when you die.
	public bool ShowAdOnDeath()
	{
		bool adShown = false;
		// The counter starts at 0 and is neither saved nor reset here, so deaths at counts 0, 4, 8
		// and so on return true. For example, after four GameWasStarted calls, 4 % 4 == 0.
		if(gamesPlayedSinceLastAd%4 == 0)
		{
			adShown = true;
		}
		return adShown;
	}


	//This keeps track of how many games have been played.
	//The count is used to determine when to display an ad.
	public void GameWasStarted()
	{
		gamesPlayedSinceLastAd += 1;
	}



	public void SpawnFirstScenarioAfterCountdown()
	{
		// Spawns at the top edge of the view. With the camera at y 0 and a screenHeight of 10, the
		// spawn is at y 5.
		scenarioSpawner.SpawnScenario(CameraController.sharedInstance.transform.position.y + (screenHeight/2));
	}


	public void StartMenuMusic(bool start)
	{
		if(start == true)
		{
			SoundManager.sharedInstance.StartMenuMusic();
		}
		else
		{
			SoundManager.sharedInstance.StartInGameMusic();
		}
	}


	public void PauseButtonTapped()
	{
		gamePaused = true;
		SaveData();
		HelperMethods.PauseGame();
	}



	public void SetRateGameState(RateGameEnum status)
	{
		rateGameState = status;
	}


	public bool CheckAdsRemoved()
	{
		return adsRemoved;
	}

	public bool CheckShieldUnlocked()
	{
		return shieldUnlocked;
	}


	public bool CheckInvunerableDashUnlocked()
	{
		return invunerableDashUnlocked;
	}

	public void UnlockShield()
	{
		shieldUnlocked = true;
		//Update in game ui. if needed update the store
		CheckForInGameUiChanges();
		//Only do this is the store is active. If it is not, the
		//temporary store will check on load.
		if(StoreController.sharedInstance.gameObject.activeInHierarchy == true)
		{
			StoreController.sharedInstance.IapMadeCheckForStoreUpdates();
		}
	}

	public void UnlockInvunerableDash()
	{
		invunerableDashUnlocked = true;
		//Update in game ui. if needed update the store
		CheckForInGameUiChanges();
		//Only do this is the store is active. If it is not, the
		//temporary store will check on load.
		if(StoreController.sharedInstance.gameObject.activeInHierarchy == true)
		{
			StoreController.sharedInstance.IapMadeCheckForStoreUpdates();
		}
		
	}



	public void RemoveAds()
	{
		adsRemoved = true;
	}


	public void ReplayTutorial()
	{
		string exactPath = "Prefabs/Tutorial";

		//If this is from the start of the game, the tutorial has not been run.  So just start the game
		//as normal, and the tutorial will run.
		if(tutorialCompleted == false)
		{
			UiManager.sharedInstance.StartButtonTapped();
		}
		else
		{
			replayingTutorial = true;

			//Else we want to rerun the tutorial, so set tutorial completed to false
			//and respawn(from the prefab) the tutorial.
			tutorialCompleted = false;

			// The tutorial object was destroyed when it was completed, so a fresh copy comes from
			// Resources and tutorialManager must point at it.
			GameObject prefabObject = (GameObject)Instantiate(Resources.Load(exactPath));
			tutorialManager = prefabObject.GetComponent<TutorialManager>();

			UiManager.sharedInstance.StartButtonTapped();
		}

	}



	//Called from the splash script
	public void CovalentSplashOver(GameObject obj)
	{
		//The splash screen is over, so destroy the object
		//showing the splash screen.
		Destroy(obj);

		//Enable the banner(from native manager)
		//And fade in the ui.
		if(UiManager.sharedInstance.IsMenuEnabled() == true)
		{
			NativeMobileManager.sharedInstance.ShowBanner();
			StartMenuMusic(true);
			UiManager.sharedInstance.EnableStartMenuButtonsAfterSplashScreen();
		}

	}



	private void SetPlayerSprite(string playerSprite)
	{

		GameObject prefabObject = Instantiate(Resources.Load("Prefabs/Ships/" + playerSprite)) as GameObject;
		prefabObject.transform.position = player.gameObject.transform.position;
		prefabObject.transform.rotation = player.gameObject.transform.rotation;
		prefabObject.transform.parent = player.gameObject.transform;
		prefabObject.transform.SetAsFirstSibling();
		prefabObject.transform.name = playerSprite;
		this.playerSprite = playerSprite;
		player.SetShipSprite(prefabObject);
	}


	//This method updates the in game ui coins if it is active
	private void UpdateInGameUiCoins()
	{
		if(InGameUI.sharedInstance != null)
		{
			if(InGameUI.sharedInstance.gameObject.activeInHierarchy == true)
			{
				InGameUI.sharedInstance.UpdateCoins(collectedCoins);
			}
			else
			{
				// The UI is activated just long enough to take the update and is then returned to
				// its inactive state.
				InGameUI.sharedInstance.gameObject.SetActive(true);
				InGameUI.sharedInstance.UpdateCoins(collectedCoins);
				InGameUI.sharedInstance.gameObject.SetActive(false);
			}
		}
		// Both menus are assumed to exist whenever coins change. Only InGameUI is null-checked.
		GameOverMenu.sharedInstance.SetCoins();
		MainMenuManager.sharedInstance.CheckForShake();
	}


	private void CheckForInGameUiChanges()
	{
		//If the inGameUi is not turned on, the script is not called(awake or start)
		//so enable it, call the functions, and then disable it.
		bool disableInGameUi = false;
		if(InGameUI.sharedInstance.gameObject.activeInHierarchy == false)
		{
			disableInGameUi = true;
			InGameUI.sharedInstance.gameObject.SetActive(true);
		}

		if(shieldUnlocked == true)
		{
			InGameUI.sharedInstance.TurnOnShieldChargingSlider();
		}
		else
		{
			InGameUI.sharedInstance.TurnOffShieldChargingSlider();
		}

		if(invunerableDashUnlocked == true)
		{
			InGameUI.sharedInstance.SetDashButtonTextToTeleport();
		}
		else
		{
			InGameUI.sharedInstance.SetDashButtonTextToDash();
		}

		if(disableInGameUi == true)
		{
			InGameUI.sharedInstance.gameObject.SetActive(false);
		}	

	}




	//IAP - Store methods
	private IEnumerator SetUpInGameUiOnLoad()
	{
		// Each coroutine waits frame by frame until the other object has set its sharedInstance.
		while(InGameUI.sharedInstance == null)
		{
			yield return null;
		}
		UpdateInGameUiCoins();
		CheckForInGameUiChanges();
	}


	private IEnumerator WaitForSplashScreenEnd()
	{
		while(Application.isShowingSplashScreen == true)
		{
			yield return null;
		}

		//wait for main Menu UI manager to turn Splash screen icon back on
		//if coming back from paused state.
		while(SplashScreen.sharedInstance == null)
		{
			yield return null;
		}

		SplashScreen.sharedInstance.FadeInIcon();
	}


	private IEnumerator SetRateGameStateOnLoad()
	{
		while(NativeMobileManager.sharedInstance == null)
		{
			yield return null;
		}
		NativeMobileManager.sharedInstance.SetRateGameState(rateGameState);
	}






	private void LoadData()
	{
		if (File.Exists(Application.persistentDataPath + "/gameData_0.dat"))
		{
			BinaryFormatter bf = new BinaryFormatter();
			// The binder limits what Deserialize will build. Any other type makes it throw
			// SerializationException, as does a file cut short; such a file is refused and the
			// defaults are loaded.
			bf.Binder = new SaveDataBinder();

			FileStream file = File.Open (Application.persistentDataPath + "/gameData_0.dat", FileMode.Open);
			SaveData data;
			try
			{
				data = (SaveData)bf.Deserialize (file);
			}
			catch (SerializationException)
			{
				LoadDefaultSavedData();
				return;
			}
			finally
			{
				file.Close ();
			}

			collectedCoins = data.coinsCollected;
			highScore = data.highScoreTimer;
			tutorialCompleted = data.tutorialCompleted;
			soundMuted = data.soundMuted;
			rateGameState = data.rateGameState;

			adsRemoved = data.adsRemoved;
			shieldUnlocked = data.shieldUnlocked;
			invunerableDashUnlocked = data.invunerableDashUnlocked;

			// Skin names are rebuilt rather than saved, so they always run from Ship_1 to Ship_6.
			for (int i = 0; i < numberOfSkins; i++) {
				skinNames [i] = "Ship_" + (i + 1);
				unlockedSkins[i] = false;
			}

			if(data.unlockedSkins != null)
			{
				// The saved array is copied into the one allocated in Awake, so its length must
				// not exceed numberOfSkins.
				for (int i = 0; i < data.unlockedSkins.Length; i++) {
					unlockedSkins [i] = data.unlockedSkins [i];
				}
				unlockedSkins[0] = true;
			}

			//Set player ship
			if(data.playerSprite != string.Empty)
			{
				playerSprite = data.playerSprite;
				SetPlayerSprite(playerSprite);
			}
			else
			{
				playerSprite = "Ship_1";
				SetPlayerSprite(playerSprite);
			}
		}
		else
		{
			LoadDefaultSavedData();
		}
	}




	//If there is no saved data, load the default values.
	//This happends when a user first opens the app.
	private void LoadDefaultSavedData()
	{
		for(int i = 0; i < numberOfSkins; i++)
		{
			skinNames[i] = "Ship_" + (i+1);
			unlockedSkins[i] = false;
		}
		unlockedSkins[0] = true;

		tutorialCompleted = false;
		soundMuted = false;
		adsRemoved = false;
		shieldUnlocked = false;
		invunerableDashUnlocked = false;
		collectedCoins = 0;

		highScore = 0f;

		rateGameState = RateGameEnum.none;

		playerSprite = "Ship_1";
		SetPlayerSprite(playerSprite);
	}



	private void SaveData()
	{
		BinaryFormatter bf = new BinaryFormatter ();
		FileStream file = File.Create (Application.persistentDataPath + "/gameData_0.dat");

		SaveData data = new SaveData();
		data.playerSprite = playerSprite;

		data.coinsCollected = collectedCoins;
		data.highScoreTimer = highScore;
		data.unlockedSkins = unlockedSkins;

		// Exiting during a replay still saves the tutorial as completed, so the next launch does
		// not force it again.
		if(tutorialCompleted == true || replayingTutorial == true)
		{
			data.tutorialCompleted = true;
		}
		else
		{
			data.tutorialCompleted = false;
		}


		data.soundMuted = soundMuted;

		data.adsRemoved = adsRemoved;
		data.shieldUnlocked = shieldUnlocked;
		data.invunerableDashUnlocked = invunerableDashUnlocked;

		data.rateGameState = rateGameState;

		bf.Serialize (file, data);
		file.Close ();
	}




	//Messages
	private void OnResumeWithVelocity()
	{
		gamePaused = false;
		//This is used so the scroller script knows to start scrolling again
		OnStartGame();
	}

	private void OnStartGame()
	{
		gameRunning = true;
	}

	private void OnContinueButtonPressed()
	{
	}


	private void OnGameOver()
	{
		// Restores normal time scale, then marks the game as stopped the same way a pause does.
		Time.timeScale = 1f;
		OnPauseGame();
	}





	private void OnPauseGame()
	{
		gameRunning = false;
	}


	private void OnResetGame()
	{
	}


	//Only lets the save file's own types be read back
	private sealed class SaveDataBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			// The save file's own types are matched by full name alone, so the assembly name
			// stored in the file is ignored for them.
			if(typeName == typeof(SaveData).FullName)
			{
				return typeof(SaveData);
			}
			if(typeName == typeof(RateGameEnum).FullName)
			{
				return typeof(RateGameEnum);
			}

			Type type = Type.GetType(typeName + ", " + assemblyName);
			if(type != null)
			{
				// Other types are allowed only if they, or their array element type, are
				// primitives or strings.
				Type elementType = type.IsArray ? type.GetElementType() : type;
				if(elementType.IsPrimitive || elementType == typeof(string))
				{
					return type;
				}
			}
			throw new SerializationException("Unexpected type in save data: " + typeName);
		}
	}
	
}
