// The scenes and prefabs, built in code in place of Unity's scene and prefab files: each object has the
// name and components its scripts look up, and art is blank.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds the whole game world in code. Start is the only entry point; the engine builds scenes and
/// prefabs later, on demand, from the factories registered there.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// A portrait 9:16 ratio for the main camera, the same ratio as the 1080 by 1920 canvases.
	/// </summary>
	public const float Aspect = 9f / 16f;
	/// <summary>
	/// The height of each scenario prefab: its End Trigger sits this far above the scenario's
	/// origin.
	/// </summary>
	public const float ScenarioHeight = 12f;

	// The touch controls (pointer down and up) by object, for the host's press and release.
	public static readonly Dictionary<GameObject, Action<bool>> TouchControls = new Dictionary<GameObject, Action<bool>>();

	// A fresh world with the scenes and prefabs registered, scene 0 loaded and scene 1 loading; the seed
	// starts UnityEngine.Random.
	public static void Start(string dataPath, bool mobile, int seed = 0)
	{
		// The engine is reset first, so the scenes, prefabs and objects of an earlier world are
		// gone before anything is registered. PluginStandIns and the touch map are cleared for the
		// same reason.
		Engine.Reset(seed);
		PluginStandIns.Reset();
		TouchControls.Clear();
		// The data path and platform flag are set before any scene loads, so scripts can read them
		// from their first Awake.
		Application.persistentDataPath = dataPath;
		Application.isMobilePlatform = mobile;

		// Only factories are registered here; a scene's objects are made when the scene loads.
		Engine.RegisterScene(0, BuildLoadingScene);
		Engine.RegisterScene(1, BuildGameScene);
		RegisterPrefabs();

		// Loading scene 0 builds the LoadScenes object, whose sharedInstance the next line uses to
		// start loading scene 1.
		SceneManager.LoadScene(0);
		LoadScenes.sharedInstance.LoadAsync(1);
	}

	#region Helpers

	static GameObject Obj(string name, Transform parent, float x = 0, float y = 0)
	{
		// A plain world object, placed by local position relative to its parent, or to the world
		// when the parent is null.
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			// Passing false keeps the new object's local values instead of its world position.
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	static GameObject Ui(string name, Transform parent)
	{
		// CanvasObj casts the transforms of objects made here to RectTransform. Unlike Obj, this
		// sets no position, so the object stays at its parent's origin.
		GameObject go = new GameObject(name, true);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		return go;
	}

	static GameObject CanvasObj(string name, Transform parent, bool group = true)
	{
		GameObject go = Ui(name, parent);
		// With group false there is no CanvasGroup, so that screen has no alpha to fade.
		go.AddComponent<Canvas>();
		if (group)
		{
			go.AddComponent<CanvasGroup>();
		}
		((RectTransform)go.transform).sizeDelta = new Vector2(1080, 1920);
		return go;
	}

	static Image Img(string name, Transform parent)
	{
		return Ui(name, parent).AddComponent<Image>();
	}

	static Text Txt(string name, Transform parent, string text)
	{
		Text t = Ui(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static Button Btn(string name, Transform parent, Action onClick)
	{
		GameObject go = Ui(name, parent);
		go.AddComponent<Image>();
		Button button = go.AddComponent<Button>();
		// The listener is added at build time and runs when Program.Tap invokes onClick.
		button.onClick.AddListener(onClick);
		return button;
	}

	// A button that calls a method of the component it belongs to.
	static Button Btn<T>(string name, Transform parent, GameObject owner, Action<T> call) where T : Component
	{
		// The component is fetched at each click, not now, because BuildGameScene adds the scripts
		// only after the UI is built.
		return Btn(name, parent, () => call(owner.GetComponent<T>()));
	}

	static GameObject Touch(string name, Transform parent, Action<bool> pointer)
	{
		GameObject go = Ui(name, parent);
		go.AddComponent<Image>();
		// Registering here is what lets the host's press and release reach this object;
		// registering the same object again replaces its handler.
		TouchControls[go] = pointer;
		return go;
	}

	static SpriteRenderer Sprite(GameObject go)
	{
		return go.AddComponent<SpriteRenderer>();
	}

	static T Sphere<T>(GameObject go, float radius) where T : Collider
	{
		// Only sphere and capsule colliders are handled; any other collider type falls into the
		// capsule branch.
		T c = go.AddComponent<T>();
		if (c is SphereCollider)
		{
			(c as SphereCollider).radius = radius;
		}
		else
		{
			(c as CapsuleCollider).radius = radius;
		}
		return c;
	}

	static BoxCollider Box(GameObject go, float width, float height)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		// Depth is fixed at 1, since everything lies on one plane.
		box.size = new Vector3(width, height, 1);
		return box;
	}

	#endregion

	#region Scene 0: loading

	static void BuildLoadingScene()
	{
		// This canvas has no CanvasGroup. Its Slider is the bar that Summary reads at
		// Loading/Slider.
		GameObject loading = CanvasObj("Loading", null, false);
		Slider bar = Ui("Slider", loading.transform).AddComponent<Slider>();
		// Not interactable, so a typed slide on the loading bar is refused.
		bar.interactable = false;
		loading.AddComponent<LoadScenes>();
	}

	#endregion

	#region Scene 1: game

	static void BuildGameScene()
	{
		// Broadcasts reach objects in the order they were made: GameManager's OnGameOver puts time back
		// to normal before the camera's slows it down.
		GameObject gameManager = Obj("GameManager", null, 0, 1.5f);
		// A 6.2 by 1 box at y 1.5, the same as the Tutorial root.
		Box(gameManager, 6.2f, 1f);

		GameObject native = Obj("NativeMobileManager", null);
		GameObject sound = BuildSound();
		GameObject camera = BuildCamera();
		GameObject teleportFlash = Obj("TeleportFlash", null);
		Sprite(teleportFlash);
		teleportFlash.AddComponent<Animator>();
		GameObject player = BuildPlayer();
		GameObject ui = BuildUi(player);
		GameObject scripts = Obj("Scripts", null);
		GameObject menuBg = Obj("MenuBG", null);
		GameObject backgrounds = BuildBackgrounds();
		GameObject wormhole = Obj("Wormhole", null);
		// The wormhole has a radius 3 sphere and its art on a child sprite.
		Sphere<SphereCollider>(wormhole, 3f);
		Sprite(Obj("Sprite", wormhole.transform));
		GameObject starCollect = CanvasObj("StarCollect", null, false);
		// The same offset as MoveToLoc on the coins-for-ad screen.
		Ui("MoveStarToPoint", starCollect.transform).transform.localPosition = new Vector3(-400, 850, 0);
		GameObject splash = CanvasObj("SplashScreen", null);
		Img("Icon", splash.transform);
		GameObject frameTime = CanvasObj("FrameTime", null, false);
		Txt("FPS", frameTime.transform, string.Empty);
		GameObject splinePath = Obj("SplinePath", null);
		Sprite(splinePath);
		// The tutorial is built into the scene here and is also registered as a prefab, so scripts
		// can make a fresh copy.
		BuildTutorial();

		// The scripts, in an order of Awake that works: the services first; the error notice and the
		// game-over menu before UiManager hides their screens and before GameManager loads the save;
		// UiManager before the player's Dash asks it for the dash slider; the player before GameManager
		// gives it its ship; the shield after GameManager, so that it has its player before the player
		// switches an unbought shield off; the store after the save is loaded.
		native.AddComponent<NativeMobileManager>();
		native.AddComponent<SupersonicManager>();
		sound.AddComponent<SoundManager>();
		Find(ui, "ErrorScreen").AddComponent<ErrorMessageManager>();
		Find(ui, "GameOverUI").AddComponent<GameOverMenu>();
		Find(ui, "MainMenu").AddComponent<MainMenuManager>();
		ui.AddComponent<UiManager>();
		camera.AddComponent<CameraController>();
		scripts.AddComponent<ScenarioSpawner>();
		player.AddComponent<PlayerManager>();
		player.AddComponent<Dash>();
		Find(player, "DashArrow").AddComponent<DashArrow>();
		Find(ui, "InGame").AddComponent<InGameUI>();
		Find(ui, "CountDownScreen").AddComponent<CountDownScreen>();
		gameManager.AddComponent<GameManager>();
		Find(player, "Shield").AddComponent<PlayerShield>();
		Find(ui, "Store Screen").AddComponent<StoreController>();
		Find(ui, "Settings Screen").AddComponent<SettingsManager>();
		Find(ui, "CoinsForAdScreen").AddComponent<CoinsForAd>();
		Find(ui, "Feedback Screen").AddComponent<FeedbackManager>();
		menuBg.AddComponent<MenuBackground>();
		backgrounds.AddComponent<BackgroundManager>();
		wormhole.AddComponent<WormHoleAnimation>();
		starCollect.AddComponent<StarCollectUI>();
		splash.AddComponent<SplashScreen>();
		frameTime.AddComponent<FPS_Debug>();
		splinePath.AddComponent<SplinePath>();
	}

	static GameObject Find(GameObject root, string name)
	{
		// Uses the game's own helper, so these lookups match the ones its scripts make.
		return HelperMethods.FindChildObjectWithName(root, name);
	}

	static GameObject BuildSound()
	{
		GameObject sound = Obj("SoundManager", null);
		// Twelve sound objects, each found by its name under SoundManager.
		string[] names = { "MenuMusic", "InGameMusic", "321Go", "BlackholeDeath", "ExplodeDeath", "StarCollected", "ButtonTapped",
			"DashReleased", "DashHeld", "ShopSlide", "UnlockShip", "StoreError" };
		foreach (string name in names)
		{
			AudioSource source = Obj(name, sound.transform).AddComponent<AudioSource>();
			// Only MenuMusic and InGameMusic end in "Music", so only those two loop; the effects
			// play once.
			source.loop = name.EndsWith("Music");
		}
		return sound;
	}

	static GameObject BuildCamera()
	{
		GameObject camera = Obj("Main Camera", null);
		// At z -10 the camera sits in front of the z 0 plane where every object lies. An
		// orthographic size of 5.51 gives a view 11.02 tall and 11.02 × 9/16 ≈ 6.2 wide, which is
		// the width of the triggers and lesson boxes.
		camera.transform.position = new Vector3(0, 0, -10);
		Camera cam = camera.AddComponent<Camera>();
		cam.aspect = Aspect;
		cam.orthographicSize = 5.51f;
		camera.AddComponent<Rigidbody>();
		GameObject wallHolder = Obj("Wall Holder", camera.transform);
		foreach (float x in new[] { -3f, 3f })
		{
			// The walls are children of the camera, so they move with it.
			GameObject wall = Obj(x < 0 ? "Left Wall" : "Right Wall", wallHolder.transform, x, 0);
			// A unit box scaled 0.5 by 20 makes a solid wall 0.5 wide and 20 tall; the right one
			// spans x 2.75 to 3.25, taller than the view.
			wall.transform.localScale = new Vector3(0.5f, 20, 1);
			Box(wall, 1, 1).isTrigger = false;
		}
		GameObject spawnTrigger = Obj("SpawnTrigger", camera.transform);
		// The spawn trigger is 6.2 by 0.2, as wide as the view, and centred on the camera, which
		// it follows.
		spawnTrigger.transform.localScale = new Vector3(6.2f, 0.2f, 1);
		Box(spawnTrigger, 1, 1);
		spawnTrigger.AddComponent<ScenarioSpawnTrigger>();
		return camera;
	}

	static GameObject BuildPlayer()
	{
		// The player starts 5 below the origin, near the bottom of a view that reaches 5.51 down.
		GameObject player = Obj("Player", null, 0, -5);
		player.AddComponent<Rigidbody>();
		GameObject explosion = Obj("ExplosionAnimation", player.transform);
		Sprite(explosion);
		explosion.AddComponent<Animator>();
		// DashArrow and Shield get their scripts later, found by these names.
		Sprite(Obj("DashArrow", player.transform));
		Sprite(Obj("Shield", player.transform));
		return player;
	}

	static GameObject BuildUi(GameObject player)
	{
		// The UI root has no canvas of its own. Each screen below is its own canvas, so it can be
		// hidden alone.
		GameObject ui = Ui("UI", null);

		GameObject mainMenu = CanvasObj("MainMenu", ui.transform);
		// These lambdas read UiManager.sharedInstance at tap time, since UiManager is added after
		// the UI is built.
		Btn("Store", mainMenu.transform, () => UiManager.sharedInstance.OpenStoreButtonTapped());
		Button share = Btn("Share", mainMenu.transform, () => UiManager.sharedInstance.ShareButtonTapped());
		Img("Android_Share", share.transform);
		Img("IOS_Share", share.transform);
		Btn("Leaderboard", mainMenu.transform, () => UiManager.sharedInstance.OpenLeaderboardTapped());
		Btn("Settings", mainMenu.transform, () => UiManager.sharedInstance.SettingsButtonTapped());
		Btn("Feedback", mainMenu.transform, OpenFeedback);

		GameObject gameOver = CanvasObj("GameOverUI", ui.transform);
		Btn("Continue Button", gameOver.transform, () => UiManager.sharedInstance.ContinueButtonTapped());
		Btn("Restart", gameOver.transform, () => UiManager.sharedInstance.RestartButtonTapped());
		// The score texts sit three levels deep, under Score/This Run and Best/Best Run.
		Txt("This Run Score", Ui("This Run", Ui("Score", gameOver.transform).transform).transform, "00.0");
		Txt("Best Run Score", Ui("Best Run", Ui("Best", gameOver.transform).transform).transform, "00.0");
		Txt("Coins", Ui("Star", gameOver.transform).transform, "0");

		GameObject startButton = CanvasObj("StartButton", ui.transform);
		Btn("Start", startButton.transform, () => UiManager.sharedInstance.StartButtonTapped());

		GameObject inGame = CanvasObj("InGame", ui.transform, false);
		Txt("Score", inGame.transform, "0:00.0");
		// The shield bar is only a display, so a typed slide on it is refused.
		Ui("ShieldSlider", inGame.transform).AddComponent<Slider>().interactable = false;
		Txt("Coins", Ui("Star", inGame.transform).transform, "0");
		// The turn controls are touch controls, driven by the host's press and release, not by
		// tap.
		Touch("TurnLeft", inGame.transform, down => InGameUI.sharedInstance.LeftButtonInput(down));
		Touch("TurnRight", inGame.transform, down => InGameUI.sharedInstance.RightButtonInput(down));
		GameObject dashSliderObject = Ui("DashSlider", inGame.transform);
		Slider dashSlider = dashSliderObject.AddComponent<Slider>();
		// The dash slider runs from 30 to 150 and starts at 90, halfway.
		dashSlider.minValue = 30;
		dashSlider.maxValue = 150;
		dashSlider.value = 90;
		GameObject dashAlpha = Ui("DashAlpha", dashSliderObject.transform);
		dashAlpha.AddComponent<CanvasGroup>();
		// Dash is looked up on the captured player at each press, because BuildGameScene adds it
		// later. The control's path is UI/InGame/DashSlider/DashAlpha/Button.
		GameObject dashButton = Touch("Button", dashAlpha.transform, down => player.GetComponent<Dash>().DashButtonTapped(down));
		Txt("Label", dashButton.transform, "Dash");
		Btn("Pause", inGame.transform, () => UiManager.sharedInstance.PauseButtonTapped());
		Btn("Feedback", inGame.transform, OpenFeedback);

		GameObject continueButton = CanvasObj("ContinueButton", ui.transform, false);
		Btn("Button", continueButton.transform, () => UiManager.sharedInstance.StartContinueGameTapped());

		GameObject countDown = CanvasObj("CountDownScreen", ui.transform, false);
		foreach (string digit in new[] { "Three", "Two", "One", "Go" })
		{
			// Four texts in countdown order; only "Go" shows different text, "Go!".
			Txt(digit, countDown.transform, digit == "Go" ? "Go!" : digit);
		}

		GameObject paused = CanvasObj("PausedScreen", ui.transform, false);
		Txt("Title", paused.transform, "Paused");
		Btn("Resume", paused.transform, () => UiManager.sharedInstance.ResumeGameFromPauseTapped());

		BuildStore(ui);
		BuildSettings(ui);

		GameObject error = CanvasObj("ErrorScreen", ui.transform);
		Txt("Text", Img("Panel", error.transform).transform, string.Empty);

		GameObject coinsForAd = CanvasObj("CoinsForAdScreen", ui.transform);
		Txt("Offer", Img("Holder", coinsForAd.transform).transform, "Watch a video for 20 stars");
		Btn<CoinsForAd>("Button", coinsForAd.transform, coinsForAd, c => c.ButtonTapped());
		Ui("MoveToLoc", coinsForAd.transform).transform.localPosition = new Vector3(-400, 850, 0);

		GameObject starParticles = CanvasObj("StarParticleSpawnerScreen", ui.transform, false);
		Ui("StoreStarSpawner", starParticles.transform).AddComponent<ParticleSystem>();

		GameObject spinner = CanvasObj("LoadingSpinner", ui.transform, false);
		Img("Spinner", spinner.transform);

		// The feedback screen opens over whatever shows, and starts closed.
		GameObject feedback = CanvasObj("Feedback Screen", ui.transform, false);
		Ui("Input", feedback.transform).AddComponent<InputField>();
		Btn<FeedbackManager>("SendButton", feedback.transform, feedback, f => f.SendString());
		Img("LoadingCircle", feedback.transform);
		// Close both tells UiManager and deactivates the screen, mirroring OpenFeedback.
		Btn("Close", feedback.transform, () =>
		{
			UiManager.sharedInstance.CloseFeedbackScreenTapped();
			feedback.SetActive(false);
		});
		// Deactivated only after its children exist; OpenFeedback turns it on again.
		feedback.SetActive(false);
		return ui;
	}

	static void OpenFeedback()
	{
		UiManager.sharedInstance.OpenFeedbackScreenTapped();
		// UiManager lives on the UI root, so the feedback screen is searched for under it.
		Find(UiManager.sharedInstance.gameObject, "Feedback Screen").SetActive(true);
	}

	static void BuildStore(GameObject ui)
	{
		GameObject store = CanvasObj("Store Screen", ui.transform);
		Txt("Count", Ui("CoinCount", store.transform).transform, "0");
		Btn<StoreController>("Back", store.transform, store, s => s.BackButtonTapped());
		Btn<StoreController>("ShipsSelector", store.transform, store, s => s.ChangeLocatioinToShipView());
		Btn<StoreController>("UpgradesSelector", store.transform, store, s => s.ChangeLocationToUpgradesView());
		Btn<StoreController>("LeftButton", store.transform, store, s => s.LeftButtonTapped());
		Btn<StoreController>("RightButton", store.transform, store, s => s.RightButtonTapped());
		Btn<StoreController>("Select Skin Button", store.transform, store, s => s.SelectSkinTapped());
		// Unlock Skin Button and UnlockForStars both call UnlockSkinTapped; the cost texts start
		// with fixed values.
		Button unlock = Btn<StoreController>("Unlock Skin Button", store.transform, store, s => s.UnlockSkinTapped());
		Txt("Cost", Ui("CostHolder", unlock.transform).transform, "100");
		Btn<StoreController>("NoAdsButton", store.transform, store, s => s.RemoveAdsButtonTapped());
		Image blank = Img("BlankButton", store.transform);
		Txt("AlreadyUnlocked", blank.transform, "Unlocked");
		Image holder = Img("UnlockHolder", store.transform);
		Button forStars = Btn<StoreController>("UnlockForStars", holder.transform, store, s => s.UnlockSkinTapped());
		Txt("Cost", forStars.transform, "500");
		// UnlockForCash is the only store control that calls UnlockUpgradeForCash.
		Button forCash = Btn<StoreController>("UnlockForCash", holder.transform, store, s => s.UnlockUpgradeForCash());
		Txt("Cost", forCash.transform, "0.99");
	}

	static void BuildSettings(GameObject ui)
	{
		GameObject settings = CanvasObj("Settings Screen", ui.transform);
		Btn<SettingsManager>("Back", settings.transform, settings, s => s.BackButtonTapped());
		Button sound = Btn<SettingsManager>("Sound OnOff Holder", settings.transform, settings, s => s.SoundOnOffButtonTapped());
		// The sound button holds a Mute Icon with an on image and an off image.
		GameObject muteIcon = Ui("Mute Icon", sound.transform);
		Img("SoundOn", muteIcon.transform);
		Img("SoundOff", muteIcon.transform);
		Btn<SettingsManager>("Rate", settings.transform, settings, s => s.RateGameButtonTapped());
		Btn<SettingsManager>("Replay Tutorial", settings.transform, settings, s => s.ResetTutorialButtonTapped());
		Btn<SettingsManager>("Restore Purchases", settings.transform, settings, s => s.RestorePurchasesButtonTapped());
	}

	// Four backgrounds one above another, each with its two side walls at the edges of the view, just
	// inside the camera's walls.
	static GameObject BuildBackgrounds()
	{
		GameObject backgrounds = Obj("Backgrounds", null);
		for (int i = 1; i <= 4; i++)
		{
			// The backgrounds sit at y 0, 13.6, 27.2 and 40.8, stacked with no gaps, since each
			// one is 13.6 tall.
			GameObject bg = Obj("BG_" + i, backgrounds.transform, 0, (i - 1) * 13.6f);
			Sprite(bg);
			foreach (float x in new[] { -3.25f, 3.25f })
			{
				GameObject wall = Obj(x < 0 ? "Left Wall" : "Right Wall", bg.transform, x, 0);
				Sprite(wall);
				// Each wall's 0.5 by 13.6 box covers the full height of its background.
				Box(wall, 0.5f, 13.6f);
				wall.AddComponent<SideWallObstacle>();
			}
		}
		return backgrounds;
	}

	#endregion

	#region Tutorial

	// The lessons one above another: turning, dash, stars, then the end.
	public static GameObject BuildTutorial()
	{
		GameObject tutorial = Obj("Tutorial", null, 0, 1.5f);
		Box(tutorial, 6.2f, 1f);
		tutorial.AddComponent<TutorialManager>();

		// Lessons sit at local y 8, 20, 34 and 44, so with the root at 1.5 the turning lesson is
		// at world y 9.5.
		GameObject turning = Lesson("TeachTurning", tutorial, 8, "LeftHand", "RightHand", "LeftFlash", "RightFlash");
		Obj("RespawnPoint", turning.transform);
		// The turning lesson's respawn point is at the lesson's origin, with its asteroid 5 above
		// it on the straight path.
		Hazard("Asteroid", turning.transform, 0, 5, ObstacleType.Asteroid);
		turning.AddComponent<TeachTurning>();

		// A ship respawns 10 below a lesson's respawn point, so the dash lesson's is above the turning
		// lesson's asteroid.
		GameObject dash = Lesson("TeachDash", tutorial, 20, "Finger");
		// In numbers: this respawn point is at 20 + 6 = 26 in the tutorial, so the ship appears at
		// 16, above the asteroid at 8 + 5 = 13.
		Obj("RespawnPoint", dash.transform, 0, 6);
		// The particle starts at (9, 9) and heads for a MoveToObject 18 to its left, at x -9,
		// crossing the whole lane once a trigger starts it.
		Particle("Particle", dash.transform, 9, 9, -18, 0, true);
		dash.AddComponent<TeachDash>();

		GameObject coins = Lesson("TeachCoins", tutorial, 34);
		// Lesson returns only the lesson object, so its canvas is found again to hold the text.
		Txt("Text", coins.GetComponentInChildren<Canvas>().transform, "Collect stars to buy ships");
		for (int i = 0; i < 3; i++)
		{
			// Three stars on the straight path at y 3, 5 and 7.
			Star(coins.transform, 0, 3 + i * 2);
		}
		coins.AddComponent<TeachCoins>();

		GameObject end = Lesson("TutorialStartGame", tutorial, 44);
		Txt("Text", end.GetComponentInChildren<Canvas>().transform, "Tutorial completed");
		end.AddComponent<TutorialStartGame>();
		return tutorial;
	}

	static GameObject Lesson(string name, GameObject tutorial, float y, params string[] images)
	{
		GameObject lesson = Obj(name, tutorial.transform, 0, y);
		// Each lesson carries a 6.2 by 1 box, as wide as the view.
		Box(lesson, 6.2f, 1f);
		GameObject canvas = CanvasObj("Canvas", lesson.transform, false);
		foreach (string image in images)
		{
			Img(image, canvas.transform);
		}
		return lesson;
	}

	#endregion

	#region Prefabs

	static void RegisterPrefabs()
	{
		// Six ships, each registered twice. ship is a fresh local on each pass, so every factory
		// builds its own name.
		for (int i = 1; i <= 6; i++)
		{
			string ship = "Ship_" + i;
			Engine.RegisterPrefab("Prefabs/Ships/" + ship, () => BuildShip(ship));
			Engine.RegisterPrefab("Prefabs/StoreItems/" + ship, () => BuildStoreItem(ship));
		}
		Engine.RegisterPrefab("Prefabs/StoreItems/Shield", () => BuildStoreItem("Shield"));
		Engine.RegisterPrefab("Prefabs/StoreItems/Blink", () => BuildStoreItem("Blink"));
		Engine.RegisterPrefab("Prefabs/Menu Objects/MenuStar", BuildMenuStar);
		for (int i = 1; i <= 3; i++)
		{
			string asteroid = "Asteroid_" + i;
			Engine.RegisterPrefab("Prefabs/Menu Objects/" + asteroid, () =>
			{
				GameObject go = Obj(asteroid, null);
				Sprite(go);
				go.AddComponent<MenuAsteroid>();
				return go;
			});
		}
		Engine.RegisterPrefab("Prefabs/Tutorial", BuildTutorial);
		// 12 + 31 + 18 = 61 scenario prefabs. kind is n % 4, so Tier_2_Scenario_7 gets kind 3 and
		// Tier_2_Scenario_8 gets kind 0.
		int[] counts = { 12, 31, 18 };
		for (int tier = 1; tier <= 3; tier++)
		{
			for (int n = 1; n <= counts[tier - 1]; n++)
			{
				string name = "Tier_" + tier + "_Scenario_" + n;
				int kind = n % 4;
				Engine.RegisterPrefab("Prefabs/Scenarios/" + name, () => BuildScenario(name, kind));
			}
		}
	}

	static GameObject BuildShip(string name)
	{
		GameObject ship = Obj(name, null);
		Sprite(ship);
		// A solid capsule of radius 0.4 is the ship's hit shape.
		Sphere<CapsuleCollider>(ship, 0.4f).isTrigger = false;
		ship.AddComponent<PlayerShipCollider>();
		// Three particle trails and an animated trail, each found by name under the ship.
		Obj("StandardTrail", ship.transform).AddComponent<ParticleSystem>();
		Obj("SlowTrail", ship.transform).AddComponent<ParticleSystem>();
		Obj("ShipTrail", ship.transform).AddComponent<Animator>();
		Obj("BurstSystem", ship.transform).AddComponent<ParticleSystem>();
		return ship;
	}

	static GameObject BuildStoreItem(string name)
	{
		GameObject item = Ui(name, null);
		item.AddComponent<Image>();
		Txt("Name", item.transform, name);
		Ui("Lock", item.transform).AddComponent<Animator>();
		// The store names its ships in code; an upgrade's name comes with its prefab.
		item.AddComponent<StoreItem>().itemName = name;
		return item;
	}

	static GameObject BuildMenuStar()
	{
		GameObject star = Ui("MenuStar", null);
		star.AddComponent<Image>();
		// The flash starts white at alpha 0.8.
		Img("Flash", star.transform).color = new Color(1, 1, 1, 0.8f);
		star.AddComponent<UiStar>();
		return star;
	}

	static void Star(Transform parent, float x, float y)
	{
		GameObject star = Obj("Star", parent, x, y);
		Sprite(star);
		// A star's pickup sphere has radius 0.4, the same as the ship's capsule.
		Sphere<SphereCollider>(star, 0.4f);
		star.AddComponent<Coin>();
	}

	static Obstacle Hazard(string name, Transform parent, float x, float y, ObstacleType type, DeathType death = DeathType.Explode,
		Obstacle.ObstacleCollisionType collision = Obstacle.ObstacleCollisionType.none, float radius = 0.6f)
	{
		GameObject go = Obj(name, parent, x, y);
		Sprite(go);
		Sphere<SphereCollider>(go, radius);
		// Unless given, a hazard explodes the ship, has no collision effect and has a radius of
		// 0.6.
		Obstacle obstacle = go.AddComponent<Obstacle>();
		obstacle.obstacleType = type;
		obstacle.deathType = death;
		obstacle.collisionType = collision;
		return obstacle;
	}

	// A particle that moves toward its hidden MoveToObject (dx, dy away) with a trail behind it.
	static Obstacle Particle(string name, Transform parent, float x, float y, float dx, float dy, bool startOnTrigger,
		Obstacle.ObstacleCollisionType collision = Obstacle.ObstacleCollisionType.none)
	{
		Obstacle particle = Hazard(name, parent, x, y, ObstacleType.Particle, DeathType.Instant, collision, 0.4f);
		// Moving particles get a Rigidbody and speed 3; plain hazards have neither.
		particle.gameObject.AddComponent<Rigidbody>();
		particle.speed = 3;
		particle.startMoveOnTrigger = startOnTrigger;
		// The target sits (dx, dy) from the particle in local space; the tail trails half a unit
		// to its left.
		Sprite(Obj("MoveToObject", particle.transform, dx, dy));
		Sprite(Obj("particle_tail1", particle.transform, -0.5f, 0));
		return particle;
	}

	// Kinds of hazard, each with one on the ship's straight path (x 0): 0 asteroids; 1 a moving particle
	// set off by the start trigger; 2 a black hole; 3 a chain of particles that disable, start and shrink
	// each other, and an asteroid that shakes the camera.
	static GameObject BuildScenario(string name, int kind)
	{
		GameObject root = Obj(name, null);
		// Every scenario opens with a star at (0, 2) on the straight path.
		Star(root.transform, 0, 2);
		// The End Trigger sits at the top of the scenario, with its respawn point at the trigger's
		// own origin.
		GameObject end = Obj("End Trigger", root.transform, 0, ScenarioHeight);
		Box(end, 6.2f, 0.5f);
		Obj("Respawn Point", end.transform);
		end.AddComponent<EndScenarioTrigger>();
		if (kind == 1 || kind == 3)
		{
			// A start trigger at y 1, below the star, is added only for kinds 1 and 3, the ones
			// with moving particles.
			GameObject start = Obj("Start Movement Trigger", root.transform, 0, 1);
			Box(start, 6.2f, 0.5f);
			start.AddComponent<BeginScenarioTrigger>();
		}

		if (kind == 0)
		{
			// Kind 0: asteroids at (0, 6) and (-2, 9).
			Hazard("Asteroid", root.transform, 0, 6, ObstacleType.Asteroid);
			Hazard("Asteroid 2", root.transform, -2, 9, ObstacleType.Asteroid);
		}
		else if (kind == 1)
		{
			Hazard("Asteroid", root.transform, 0, 9, ObstacleType.Asteroid);
			// Kind 1: the particle starts at x -3 and moves 6 to the right, to x 3, across the
			// lane at y 6.
			Particle("Particle", root.transform, -3, 6, 6, 0, true);
		}
		else if (kind == 2)
		{
			// Kind 2: a black hole with radius 2.5 at y 6, with a planet at its centre that kills
			// by shrinking.
			GameObject blackhole = Obj("Blackhole", root.transform, 0, 6);
			Sprite(blackhole);
			Sphere<SphereCollider>(blackhole, 2.5f);
			blackhole.AddComponent<BlackholeConstantPull>();
			Hazard("Planet", blackhole.transform, 0, 0, ObstacleType.Planet, DeathType.Shrink);
		}
		else
		{
			// Kind 3: particle A crosses from x -3 to x 5 at y 9 and meets D at -1.5. B waits at x
			// 0.5 to move 3 up, to y 12, and C sits at (0.5, 11) on that track.
			Hazard("Asteroid", root.transform, 0, 6, ObstacleType.Asteroid, DeathType.AIR);
			Particle("Particle A", root.transform, -3, 9, 8, 0, true);
			Hazard("Particle D", root.transform, -1.5f, 9, ObstacleType.Particle, DeathType.Instant, Obstacle.ObstacleCollisionType.disable, 0.4f);
			Particle("Particle B", root.transform, 0.5f, 9, 0, 3, false, Obstacle.ObstacleCollisionType.startMove);
			Hazard("Asteroid C", root.transform, 0.5f, 11, ObstacleType.Asteroid, DeathType.Explode, Obstacle.ObstacleCollisionType.shrinkStop);
		}
		// SpawnedScenario is added last, after all the scenario's children exist.
		root.AddComponent<SpawnedScenario>();
		return root;
	}

	#endregion
}
