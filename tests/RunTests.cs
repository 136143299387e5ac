/*
 * Drives the game through the Play base's scripted taps, key presses and waits, then checks scene
 * objects, timers, audio and logged output. Scenarios lists the live spawned scenarios and Ahead
 * picks the lowest one the ship has not yet cleared. Fly uses Ahead on every simulated 60th of a
 * second to steer toward that scenario kind's lane, sending key changes through Hold. StartRun,
 * WaitUntil and CrashAndWaitForMenu cover the fixed waits around a run's start and end. The lanes
 * array is per-instance state that one test changes mid-run and then restores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The run: one test a job of JOBS.md 2-11, 16 and 19, played through the host's scenes;
// the rules they rest on are in RunRuleTests.cs.
public partial class RunTests : Play
{
	const string DashButton = "UI/InGame/DashSlider/DashAlpha/Button";
	/// <summary>
	/// Both labels are expected to show the run time formatted "00.0", so a crash at 3.27 s shows
	/// "03.3".
	/// </summary>
	const string ThisRun = "UI/GameOverUI/Score/This Run/This Run Score", BestRun = "UI/GameOverUI/Best/Best Run/Best Run Score";

	// The lane the autopilot keeps through each kind of scenario (kind = number % 4), and how far
	// above a scenario's root its hazards end.
	protected float[] lanes = { 2f, 2f, 2.2f, -1.4f };
	/// <summary>
	/// Indexed like lanes by scenarioNum % 4 and added to a scenario's root y by Ahead: a kind-3
	/// scenario rooted at y 40 stays ahead until the ship passes y 52.
	/// </summary>
	static readonly float[] clearAt = { 10f, 10f, 9.5f, 12f };

	/// <summary>
	/// Getters read the shared instances on every access, so they follow whatever GameManager the
	/// current scene holds.
	/// </summary>
	protected GameManager Game { get { return GameManager.sharedInstance; } }
	protected PlayerManager Player { get { return Game.player; } }
	protected float Timer { get { return InGameUI.sharedInstance.gameTimer; } }
	protected Vector3 Ship { get { return Player.transform.position; } }

	protected IEnumerable<SpawnedScenario> Scenarios()
	{
		// ToArray fixes the set once, so Single, Count and Max in a test all see the same
		// scenarios; inactive roots and roots without a SpawnedScenario are dropped.
		return Engine.Roots.Where(r => r.activeInHierarchy).Select(r => r.GetComponent<SpawnedScenario>()).Where(s => s != null).ToArray();
	}

	// The lowest scenario whose hazards are still ahead of the ship.
	protected SpawnedScenario Ahead()
	{
		// With the ship at y 20, a kind-0 scenario at y 5 (cleared at 15) is skipped and a kind-3
		// one at y 18 (cleared at 30) is chosen; with none left it returns null.
		return Scenarios().Where(s => s.transform.position.y + clearAt[s.scenarioNum % 4] > Ship.y).OrderBy(s => s.transform.position.y).FirstOrDefault();
	}

	// Taps Start and waits out the rise into the start trigger and the 3-2-1-Go.
	protected void StartRun()
	{
		Do("tap UI/StartButton/Start");
		// The start test sees the run begin after 0.3 + 1.3 + 1.6 = 3.2 s, which is why this wait
		// is that long.
		Wait(3.2f);
	}

	// Steers with the arrow keys through the scenarios ahead, keeping each kind's lane, for the
	// given time or until the condition holds (then true).
	protected bool Fly(float seconds, Func<bool> until = null)
	{
		string held = null;
		// The frame budget is seconds × 60, so Fly(1.5f) runs at most 90 frames; the condition is
		// checked before each frame, so one already true stops it at once.
		for (int frame = 0; frame < seconds * 60 && (until == null || !until()); frame++)
		{
			SpawnedScenario next = Ahead();
			// The wanted sideways speed is three times the distance to the lane, clamped to ±3.5:
			// lane 2 with the ship at -0.5 gives 7.5, clamped to 3.5, while the ship at 1.8 gives
			// 0.6.
			float want = Mathf.Clamp(((next == null ? 0 : lanes[next.scenarioNum % 4]) - Ship.x) * 3, -3.5f, 3.5f);
			float vx = Player.rigidBody.velocity.x;
			// The 0.3 dead band holds no key once the speed is close enough: with want 0.6 and vx
			// 0.5 both keys are released.
			held = Hold(held, vx < want - 0.3f ? "right" : vx > want + 0.3f ? "left" : null);
			Wait(1 / 60f);
		}
		// Releases whatever key is still down so the caller's next step starts with no key held.
		Hold(held, null);
		// Checked again after the loop so a timeout returns false; without a condition the result
		// is always false.
		return until != null && until();
	}

	/// <summary>
	/// Sends events only on a change, releasing the old key before pressing the new one: held
	/// "left" and key "right" sends left up then right down, while the same key twice sends
	/// nothing. The caller stores the returned key; null means none held.
	/// </summary>
	string Hold(string held, string key)
	{
		if (held != key && held != null)
		{
			Do("key " + held + " up");
		}
		if (held != key && key != null)
		{
			Do("key " + key + " down");
		}
		return key;
	}

	protected void WaitUntil(Func<bool> condition)
	{
		// At most 600 frames, 10 s of game time, then the assert fails if the condition still does
		// not hold.
		for (int frame = 0; frame < 600 && !condition(); frame++)
		{
			Wait(1 / 60f);
		}
		Assert.True(condition());
	}

	// Flies straight on into the next hazard, then waits for the slow motion and the game-over
	// menu's fade-in.
	protected void CrashAndWaitForMenu()
	{
		// Nothing steers here, so the ship flies straight into whatever hazard is ahead.
		WaitUntil(() => !Game.gameRunning);
		// The crash test sees the menu fully faded in 0.1 + 2 + 1.3 = 3.4 s after the run stops.
		Wait(3.4f);
	}

	[Fact]
	public void StartRisesIntoTheCountdownThenTheRunSpawnsScenariosAhead()
	{
		Launch();
		Do("tap UI/StartButton/Start");
		// At 0.3 s the start canvas is hidden and the ship has begun rising from y -5.
		Wait(0.3f);
		Assert.False(Get<Canvas>("UI/StartButton").enabled);
		Assert.True(Ship.y > -5);

		// At 1.6 s the countdown shows and the camera has moved up, but nothing has spawned yet.
		Wait(1.3f);
		Assert.True(Get<Canvas>("UI/CountDownScreen").enabled);
		Assert.True(Camera.main.transform.position.y > 0);
		Assert.False(Game.gameRunning);
		Assert.Empty(Scenarios());

		Wait(1.6f);
		Assert.True(Game.gameRunning);
		SpawnedScenario first = Scenarios().Single();
		Assert.Equal(ScenarioTier.Tier_1, first.scenarioTier);
		// The first scenario must spawn above the view's top edge, the camera's y plus its
		// orthographic half-height.
		Assert.True(first.transform.position.y > Camera.main.transform.position.y + Camera.main.orthographicSize);

		Fly(4);
		Assert.True(Game.gameRunning);
		Assert.Matches(@"^0:0[34]\.\d$", Get<Text>("UI/InGame/Score").text);
		Assert.Equal(2, Scenarios().Count());
		Assert.True(Scenarios().Max(s => s.transform.position.y) >= first.transform.position.y + 15);
		// 4 × 13.6 = 54.4, compared to three decimal places.
		Assert.Equal(4 * 13.6f, Find("Backgrounds/BG_1").transform.position.y, 3);
	}

	[Fact]
	public void ArrowKeysSteerTheShipOnceTheRunHasStarted()
	{
		Launch();
		Do("tap UI/StartButton/Start");
		Wait(2);
		Do("key left down");
		Wait(0.3f);
		Do("key left up");
		// Two seconds after Start the countdown is still on, so the key press must not move the
		// ship.
		Assert.Equal(0, Ship.x);

		Wait(1.2f);
		Do("key left down");
		Wait(0.3f);
		Do("key left up");
		float left = Ship.x;
		Assert.True(left < -0.3f);
		Do("key right down");
		Wait(1);
		Do("key right up");
		Assert.True(Ship.x > left + 1);
	}

	[Fact]
	public void TouchButtonsSteerTheShipOnAPhone()
	{
		Launch(mobile: true);
		StartRun();
		// On a phone the keyboard is ignored; only the on-screen turn buttons steer.
		Do("key left down");
		Wait(0.3f);
		Do("key left up");
		Assert.Equal(0, Ship.x);

		Do("press UI/InGame/TurnLeft");
		Wait(0.3f);
		Do("release UI/InGame/TurnLeft");
		float left = Ship.x;
		Assert.True(left < -0.3f);
		Do("press UI/InGame/TurnRight");
		Wait(1);
		Do("release UI/InGame/TurnRight");
		Assert.True(Ship.x > left + 1);
	}

	[Fact]
	public void HoldingDashFreezesTimeAndAimsReleasingDashesThreeUnitsThatWay()
	{
		Launch();
		StartRun();
		Do("press " + DashButton);
		Wait(0.5f);
		// Holding the dash button stops time, so the ship's position stays put while the slider
		// aims.
		Assert.Equal(0, Time.timeScale);
		Vector3 from = Ship;
		Do("slide UI/InGame/DashSlider 45");
		Wait(0.2f);
		Assert.Equal(from, Ship);
		Assert.True(Get<SpriteRenderer>("Player/DashArrow").enabled);
		Vector3 arrow = Find("Player/DashArrow").transform.position - from;
		// The arrow's offset from the ship, turned into degrees by Atan2, must match the slider's
		// 45 within 1.
		Assert.Equal(45, Mathf.Atan2(arrow.y, arrow.x) * Mathf.Rad2Deg, 1);

		Do("release " + DashButton);
		Wait(0.15f);
		Assert.Equal(1, Time.timeScale);
		Assert.False(Get<SpriteRenderer>("Player/DashArrow").enabled);
		Vector3 dash = Ship - from;
		// Three units at 45° gives 3 × cos 45° ≈ 2.12 on each axis, the floor of both ranges; y
		// allows more because the ship keeps climbing.
		Assert.InRange(dash.x, 2.1f, 2.7f);
		Assert.InRange(dash.y, 2.1f, 2.9f);
		Assert.Equal(0.25f, Get<CanvasGroup>("UI/InGame/DashSlider/DashAlpha").alpha);
	}

	[Fact]
	public void FlyingThroughAStarFliesItToTheCounterAndAddsOne()
	{
		Launch();
		// Set before StartRun so it applies when the first scenario spawns, whose Star the test
		// expects enabled.
		ScenarioSpawner.sharedInstance.starSpawnRate = 100;
		StartRun();
		SpriteRenderer star = Scenarios().Single().transform.Find("Star").GetComponent<SpriteRenderer>();
		Assert.True(star.enabled);
		// The ship flies straight into the star; while the collected star flies to the counter the
		// total is still 0.
		WaitUntil(() => !star.enabled);
		Assert.True(Get<AudioSource>("SoundManager/StarCollected").isPlaying);
		Assert.True(Get<Image>("StarCollect/MenuStar").enabled);
		Assert.Equal(0, Game.collectedCoins);

		Fly(1.5f);
		Assert.True(Game.gameRunning);
		Assert.Equal(1, Game.collectedCoins);
		Assert.Equal("1", Get<Text>("UI/InGame/Star/Coins").text);
		Assert.False(Get<Image>("StarCollect/MenuStar").enabled);
	}

	[Fact]
	public void TheStartTriggerSetsHazardsMovingAndTheyActOnEachOther()
	{
		Launch();
		StartRun();
		SpawnedScenario chain = null;
		// The lambda assigns chain as a side effect, so after Fly returns true it holds the kind-3
		// scenario the ship has come within 3 units of the trigger of.
		Assert.True(Fly(12, () => (chain = Scenarios().FirstOrDefault(s => s.scenarioNum % 4 == 3)) != null
			&& Ship.y > chain.transform.Find("Start Movement Trigger").position.y - 3));
		Transform a = chain.transform.Find("Particle A"), b = chain.transform.Find("Particle B");
		Vector3 aStart = a.position, bStart = b.position;
		Fly(0.4f);
		// 0.4 s past that point A has not moved yet; by 1 s A has moved right and D is hidden,
		// while B is unmoved until about 2.2 s.
		Assert.Equal(aStart, a.position);

		Fly(0.6f);
		Assert.True(a.position.x > aStart.x + 0.5f);
		Assert.False(chain.transform.Find("Particle D").GetComponent<SpriteRenderer>().enabled);
		Assert.Equal(bStart, b.position);
		Fly(1.2f);
		Assert.True(b.position.y > bStart.y + 0.5f);
		Assert.Equal(0, b.localScale.x);
		Assert.Equal(1, chain.transform.Find("Asteroid C").localScale.x);
		Assert.True(Game.gameRunning);
	}

	[Fact]
	public void AHazardEndsTheRunWithSlowMotionThenTheGameOverMenu()
	{
		Launch();
		StartRun();
		WaitUntil(() => !Game.gameRunning);
		Wait(0.1f);
		// 0.1 s after the crash the game runs at quarter speed with the explosion sound playing.
		Assert.Equal(0.25f, Time.timeScale);
		Assert.True(Get<AudioSource>("SoundManager/ExplodeDeath").isPlaying);
		float time = Timer;
		Assert.InRange(time, 2, 4);
		Wait(2);
		Assert.Equal(1, Time.timeScale);
		Assert.True(Get<Canvas>("UI/GameOverUI").enabled);
		Assert.True(Get<CanvasGroup>("UI/GameOverUI").alpha < 1);
		Assert.False(Get<Canvas>("UI/InGame").enabled);

		Wait(1.3f);
		Assert.True(Get<CanvasGroup>("UI/GameOverUI").alpha >= 1);
		Assert.Equal(time.ToString("00.0"), Get<Text>(ThisRun).text);
		Assert.Equal(time.ToString("00.0"), Get<Text>(BestRun).text);
		Assert.Equal("0", Get<Text>("UI/GameOverUI/Star/Coins").text);
		Assert.Equal(time, Game.GetHighScore());
		// The submitted score is the time in milliseconds, truncated by the long cast: 3.27 s
		// gives 3270.
		Assert.Contains("Score submitted, new player high score: " + (long)(time * 1000), Output);
		Assert.True(Get<Button>("UI/GameOverUI/Restart").enabled);
	}

	[Fact]
	public void ABlackHolePullsTheShipTowardItsCentre()
	{
		Launch();
		StartRun();
		SpawnedScenario hole = null;
		// Flies up to 15 s until the next scenario ahead is kind 2, leaving hole assigned to it.
		Assert.True(Fly(15, () => (hole = Ahead()) != null && hole.scenarioNum % 4 == 2));
		float centre = hole.transform.Find("Blackhole").position.y;
		// Held against the right edge of the view, the ship comes up to the field with no sideways speed.
		Do("key right down");
		// Holding right until the ship stops at x above 2.5 pins it to the edge with no sideways
		// speed.
		WaitUntil(() => Ship.x > 2.5f && Player.rigidBody.velocity.x == 0);
		Do("key right up");
		// One frame after the release, the velocity is read with no key held.
		Wait(1 / 60f);
		float edge = Ship.x;
		Assert.Equal(0, Player.rigidBody.velocity.x);
		Assert.True(Ship.y < centre - 1.5f);

		WaitUntil(() => Ship.y > centre + 3.5f);
		// With no key held, any leftward drift of 0.3 or more comes from the pull.
		Assert.True(Ship.x < edge - 0.3f);
		Assert.True(Game.gameRunning);
	}

	[Fact]
	public void ContinueSpendsTwentyFiveStarsAndTheRunGoesOnThroughTheWormhole()
	{
		Launch();
		// After the 25-star continue the test expects 975 stars, so this call leaves 1000.
		Do("call UI/Settings Screen SettingsManager.DEBUG");
		StartRun();
		SpawnedScenario crashed = Scenarios().Single();
		// Read before the crash, to compare with where the continue puts the ship.
		Vector3 respawn = crashed.respawnObject.transform.position;
		CrashAndWaitForMenu();
		float time = Timer;

		Do("tap UI/GameOverUI/Continue Button");
		Assert.Equal(975, Game.collectedCoins);
		Assert.False(Get<Canvas>("UI/GameOverUI").enabled);
		Assert.True(Get<Canvas>("UI/CountDownScreen").enabled);
		Assert.Equal(respawn.y, Ship.y, 2);
		Assert.True(Get<SpriteRenderer>("Wormhole/Sprite").enabled);
		Wait(0.5f);
		// Half a second in, the wormhole is expected part-way through its scale-up.
		Assert.InRange(Find("Wormhole").transform.localScale.x, 0.3f, 0.7f);
		Assert.False(Game.gameRunning);

		Wait(1.5f);
		Assert.True(Game.gameRunning);
		Assert.True(Ship.y > respawn.y + 5);
		Assert.True(Scenarios().Single().transform.position.y > respawn.y);
		Fly(1);
		// The timer carries on from the crash time instead of starting over.
		Assert.True(Timer > time + 0.8f);
		Assert.True(Player.GetComponentInChildren<SpriteRenderer>().enabled);
	}

	[Fact]
	public void RestartStartsANewRunFromTheBottom()
	{
		Launch();
		StartRun();
		CrashAndWaitForMenu();
		Assert.True(Timer > 1);

		Do("tap UI/GameOverUI/Restart");
		// The reset happens at once on the tap, before any wait.
		Assert.Equal(new Vector3(0, -5, 0), Ship);
		Assert.Equal(0, Camera.main.transform.position.y);
		Assert.Equal(0, Timer);
		Wait(0.3f);
		Assert.False(Get<Canvas>("UI/GameOverUI").enabled);
		Assert.True(Ship.y > -5);

		Wait(3);
		Assert.True(Game.gameRunning);
		Assert.Equal(ScenarioTier.Tier_1, Scenarios().Single().scenarioTier);
		Wait(0.5f);
		// Half a second after the run starts the label reads 0:00.4 to 0:00.6.
		Assert.Matches(@"^0:00\.[4-6]$", Get<Text>("UI/InGame/Score").text);
	}

	[Fact]
	public void PauseAndBackgroundStopTheRunAndSaveResumeCountsDownAtTheSameSpeed()
	{
		// The save is deleted before each pause, so File.Exists then shows that pausing wrote it.
		string save = Path.Combine(DataPath, "gameData_0.dat");
		Launch();
		Do("tap UI/StartButton/Start");
		Wait(2);
		// Tapping Pause during the countdown brings up no pause screen.
		Do("tap UI/InGame/Pause");
		Assert.False(Get<Canvas>("UI/PausedScreen").enabled);

		Wait(1.3f);
		Do("key left down");
		Wait(0.1f);
		Do("key left up");
		Wait(0.05f);
		// A short left press gives the ship sideways speed, which must be the same after resuming.
		Vector3 velocity = Player.rigidBody.velocity;
		File.Delete(save);
		Do("tap UI/InGame/Pause");
		Assert.True(Get<Canvas>("UI/PausedScreen").enabled);
		Assert.True(File.Exists(save));
		Vector3 at = Ship;
		float time = Timer;
		Wait(1);
		Assert.Equal(at, Ship);
		Assert.Equal(time, Timer);

		Do("tap UI/PausedScreen/Resume");
		Assert.False(Get<Canvas>("UI/PausedScreen").enabled);
		Assert.True(Get<Canvas>("UI/CountDownScreen").enabled);
		Wait(1.5f);
		// At 1.5 s into the resume countdown the ship still waits; by 2 s the run is on again.
		Assert.Equal(at, Ship);
		Wait(0.5f);
		Assert.True(Game.gameRunning);
		Assert.False(Game.gamePaused);
		Assert.Equal(velocity, Player.rigidBody.velocity);
		Assert.True(Ship.y > at.y);
		Assert.True(Timer > time);

		File.Delete(save);
		// Sending the app to the background pauses and saves the same way as the Pause button.
		Do("background");
		Assert.True(Get<Canvas>("UI/PausedScreen").enabled);
		Assert.True(Game.gamePaused);
		Assert.True(File.Exists(save));
		at = Ship;
		Do("foreground");
		Wait(0.5f);
		// Coming back does not resume on its own: the ship stays where it was.
		Assert.Equal(at, Ship);
	}

	// Buys the shield in the store for 500 of the settings' debug stars, then goes back to the menu.
	protected void BuyShield()
	{
		// The upgrades test shows the shield costs 500 of these stars.
		Do("call UI/Settings Screen SettingsManager.DEBUG");
		Do("tap UI/MainMenu/Store");
		Wait(1.5f);
		Do("tap UI/Store Screen/UpgradesSelector");
		Do("tap UI/Store Screen/UnlockHolder/UnlockForStars");
		Assert.True(Game.CheckShieldUnlocked());
		// The first Back returns from the upgrades carousel to the store's first screen and the
		// second leaves the store.
		Do("tap UI/Store Screen/Back");
		Do("tap UI/Store Screen/Back");
		Wait(1.5f);
	}

	// Keeps flying until the shield, charged over 20 s of play, is up.
	protected void ChargeShield()
	{
		// By 10 s of flying the slider must be near half; the rest of the 20 s is flown until the
		// shield sprite shows.
		SpriteRenderer shield = Get<SpriteRenderer>("Player/Shield");
		Assert.True(Find("UI/InGame/ShieldSlider").activeInHierarchy);
		Fly(10);
		Assert.InRange(Get<Slider>("UI/InGame/ShieldSlider").value, 0.45f, 0.55f);
		Assert.False(shield.enabled);
		Assert.True(Fly(10.5f, () => shield.enabled));
		Assert.True(Timer > 19.9f);
		Assert.True(Player.shieldInvulnerable);
	}

	[Fact]
	public void TheShieldChargesOverTwentySecondsThenTakesOneAsteroidHit()
	{
		Launch();
		BuyShield();
		StartRun();
		ChargeShield();

		// Lane 0 for kind-0 scenarios steers the ship into the asteroid; the flight stops once the
		// asteroid's sprite is hidden by the hit.
		lanes[0] = 0;
		Renderer asteroid = null;
		Assert.True(Fly(15, () => Ahead() != null && Ahead().scenarioNum % 4 == 0 && (asteroid = Ahead().transform.Find("Asteroid").GetComponent<SpriteRenderer>()) != null
			&& !asteroid.enabled));
		Assert.True(Game.gameRunning);
		Assert.False(Get<SpriteRenderer>("Player/Shield").enabled);
		Assert.False(Player.shieldInvulnerable);
		// Set back to its starting 2 so the rest of the flight avoids kind-0 hazards.
		lanes[0] = 2;
		Fly(1);
		Assert.True(Game.gameRunning);
		// The charge restarts from zero after the hit: 1 s of 20 is about 0.05.
		Assert.InRange(Get<Slider>("UI/InGame/ShieldSlider").value, 0.03f, 0.07f);
	}

	[Fact]
	public void TheTutorialWaitsForATurnAndADashShowsStarsThenCountsDownIntoARun()
	{
		Launch(tutorialDone: false);
		Do("tap UI/StartButton/Start");
		// After the rise the turning lesson shows with time stopped, and the ship does not move
		// until a turn.
		Wait(3.5f);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Get<Canvas>("Tutorial/TeachTurning/Canvas").enabled);
		Vector3 at = Ship;
		Wait(1);
		Assert.Equal(at, Ship);
		Do("key left down");
		Wait(0.3f);
		Do("key left up");
		Assert.Equal(1, Time.timeScale);
		Assert.False(Get<Canvas>("Tutorial/TeachTurning/Canvas").enabled);

		// Three seconds of play later the dash lesson stops time again; a dash resumes it.
		Wait(3);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Get<Canvas>("Tutorial/TeachDash/Canvas").enabled);
		at = Ship;
		Do("press " + DashButton);
		Wait(0.5f);
		Do("release " + DashButton);
		Wait(0.2f);
		Assert.Equal(1, Time.timeScale);
		Assert.False(Get<Canvas>("Tutorial/TeachDash/Canvas").enabled);
		Assert.True(Ship.y > at.y + 3);

		Wait(2.5f);
		Assert.True(Get<Canvas>("Tutorial/TeachCoins/Canvas").enabled);
		Assert.All(Find("Tutorial/TeachCoins").GetComponentsInChildren<Coin>(), c => Assert.True(c.GetComponent<SpriteRenderer>().enabled));
		// While the star lesson shows, the run timer has not started.
		Assert.Equal(0, Timer);

		// The tutorial object is destroyed when it ends, then the normal countdown leads into a
		// run.
		WaitUntil(() => Find("Tutorial") == null);
		Assert.True(Game.tutorialCompleted);
		Assert.True(Get<Canvas>("UI/CountDownScreen").enabled);
		Wait(2);
		Assert.True(Timer > 0);
		Assert.Equal(ScenarioTier.Tier_1, Scenarios().Single().scenarioTier);
	}
}
