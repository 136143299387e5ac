/*
 * Plays runs through typed commands and time steps, and checks the rules runs depend on. These
 * cover when the dash can be used, what a game over offers and shows, how spawned scenarios climb
 * through tiers and star rates, and how crashes and tutorial respawns end. Each test launches its
 * own game with a saved, finished tutorial, except the tutorial test, which launches a first play
 * twice.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules the run's jobs rest on.
public partial class RunTests
{
	[Fact]
	public void DashOnlyStartsWhenReadyAndCoolsDownForTwoSeconds()
	{
		Launch();
		CanvasGroup button = Get<CanvasGroup>("UI/InGame/DashSlider/DashAlpha");
		Do("tap UI/StartButton/Start");
		Wait(2);
		Do("press " + DashButton);
		Wait(0.1f);
		// Two seconds into the run the dash is not ready yet, so pressing it does not freeze time.
		Assert.Equal(1, Time.timeScale);
		Do("release " + DashButton);

		Wait(1.2f);
		Fly(0.5f);
		Do("press " + DashButton);
		Wait(0.1f);
		// Time frozen at 0 shows the aiming pause of a ready dash.
		Assert.Equal(0, Time.timeScale);
		float y = Ship.y;
		Do("release " + DashButton);
		Fly(0.2f);
		Assert.True(Ship.y > y + 3.5f);
		// A dash carries the ship more than 3.5 units up within 0.2 s, and the button dims to 0.25
		// while it cools down.
		Assert.Equal(0.25f, button.alpha);

		Do("press " + DashButton);
		Fly(0.1f);
		// A press during the cooldown neither freezes time nor shows the arrow.
		Assert.Equal(1, Time.timeScale);
		Assert.False(Get<SpriteRenderer>("Player/DashArrow").enabled);
		y = Ship.y;
		Do("release " + DashButton);
		Fly(0.2f);
		// The ship then rises only about 1 unit in 0.2 s, compared at one decimal place.
		Assert.Equal(y + 1, Ship.y, 1);

		Fly(1.3f);
		// The dash was 1.8 s ago (0.2 + 0.1 + 0.2 + 1.3 s of flying), so the button is still dim.
		Assert.Equal(0.25f, button.alpha);
		Fly(0.4f);
		// At 2.2 s after the dash, past the two-second cooldown, the button is full again.
		Assert.Equal(1, button.alpha);
		Do("press " + DashButton);
		Wait(0.1f);
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void ContinueIsOnlyOfferedFromTwentyFiveStars()
	{
		Launch();
		Game.collectedCoins = 24;
		// A star rate of 0 keeps the total at exactly 24 through the run.
		ScenarioSpawner.sharedInstance.starSpawnRate = 0;
		StartRun();
		CrashAndWaitForMenu();
		Assert.Equal("24", Get<Text>("UI/GameOverUI/Star/Coins").text);
		Do("tap UI/GameOverUI/Continue Button");
		// The host logs a tap on a disabled button instead of pressing it, and no stars are taken.
		Assert.Contains("Can't tap UI/GameOverUI/Continue Button: it is not interactable", Output);
		Assert.Equal(24, Game.collectedCoins);

		Do("tap UI/GameOverUI/Restart");
		ScenarioSpawner.sharedInstance.starSpawnRate = 100;
		Wait(3.2f);
		CrashAndWaitForMenu();
		Assert.Equal("25", Get<Text>("UI/GameOverUI/Star/Coins").text);
		Do("tap UI/GameOverUI/Continue Button");
		// A continue spends 25 stars, so 25 drops to 0.
		Assert.Equal(0, Game.collectedCoins);
		Assert.True(Get<Canvas>("UI/CountDownScreen").enabled);

		// Two continues a run: after the second, stars enough no longer offer one.
		Game.collectedCoins = 100;
		Wait(2.2f);
		CrashAndWaitForMenu();
		Do("tap UI/GameOverUI/Continue Button");
		Assert.True(Get<Canvas>("UI/CountDownScreen").enabled);
		Wait(2.2f);
		CrashAndWaitForMenu();
		// The third crash of the run with 100 stars still gets no continue.
		Assert.False(Get<Button>("UI/GameOverUI/Continue Button").interactable);
	}

	[Fact]
	public void GameOverShowsSecondsOrMinutesAndKeepsTheBestTimeOnlyWhenBeaten()
	{
		Launch();
		StartRun();
		InGameUI.sharedInstance.gameTimer = 75;
		Wait(0.1f);
		// A 75 s timer shows as minutes and seconds, "1:15" followed by one decimal.
		Assert.Matches(@"^1:15\.\d$", Get<Text>("UI/InGame/Score").text);
		CrashAndWaitForMenu();
		float best = Timer;
		// For a best time of 75.3 this builds "1:15.3".
		string shown = "1:" + (best - 60).ToString("00.0");
		Assert.Equal(shown, Get<Text>(ThisRun).text);
		Assert.Equal(shown, Get<Text>(BestRun).text);
		Assert.Equal(best, Game.GetHighScore());
		// The score is submitted in milliseconds, for example 75.3 s as 75300.
		Assert.Contains("Score submitted, new player high score: " + (long)(best * 1000), Output);

		Do("tap UI/GameOverUI/Restart");
		Wait(3.2f);
		Assert.Matches(@"^0:00\.\d$", Get<Text>("UI/InGame/Score").text);
		// The number of "Score submitted" lines is counted now, so a second submission would
		// change it by the end of the test.
		int submitted = Output.Split("Score submitted").Length;
		CrashAndWaitForMenu();
		float time = Timer;
		Assert.InRange(time, 1, 10);
		// Under a minute, only the seconds are shown, as in "05.2".
		Assert.Equal(time.ToString("00.0"), Get<Text>(ThisRun).text);
		Assert.Equal(shown, Get<Text>(BestRun).text);
		Assert.Equal(best, Game.GetHighScore());
		Assert.Equal(submitted, Output.Split("Score submitted").Length);
	}

	[Fact]
	public void ScenarioTiersRiseAtSixSixteenAndTwentySixSpawnsWithoutARepeatBeforeAReset()
	{
		Launch();
		StartRun();
		List<SpawnedScenario> spawned = new List<SpawnedScenario> { Scenarios().Single() };
		List<int> starRates = new List<int> { ScenarioSpawner.sharedInstance.starSpawnRate };
		// Spawned far below the view (an end trigger spawns above it), each scenario leaves the
		// screen at the next frame as a passed one does.
		while (spawned.Count < 27)
		{
			// Each call adds one scenario, so with the first one from the run there are 27.
			ScenarioSpawner.sharedInstance.SpawnScenario(-100);
			spawned.Add(Scenarios().Single(s => s.transform.position.y < -90));
			starRates.Add(ScenarioSpawner.sharedInstance.starSpawnRate);
			Wait(1 / 60f);
		}
		Assert.All(spawned.Take(6), s => Assert.Equal(ScenarioTier.Tier_1, s.scenarioTier));
		Assert.All(spawned.Skip(6).Take(10), s => Assert.Equal(ScenarioTier.Tier_2, s.scenarioTier));
		Assert.All(spawned.Skip(16).Take(10), s => Assert.Equal(ScenarioTier.Tier_3, s.scenarioTier));
		Assert.NotEqual(ScenarioTier.Tier_1, spawned[26].scenarioTier);
		// The first 26 spawns name 26 different scenarios, so none repeats before the reset.
		Assert.Equal(26, spawned.Take(26).Select(s => s.scenarioTier + "/" + s.scenarioNum).Distinct().Count());
		// The star rate read after each spawn is 25 after the fifth and 50 after the sixth, then
		// 50 after the fifteenth and 100 after the sixteenth.
		Assert.Equal(new[] { 25, 50, 50, 100 }, new[] { starRates[4], starRates[5], starRates[14], starRates[15] });

		SideWallObstacle[] walls = Find("Backgrounds").GetComponentsInChildren<SideWallObstacle>();
		Assert.DoesNotContain(walls, w => w.wallsEnabled);
		Wait(0.5f);
		// Side walls start off and switch on, visible, within half a second of these spawns.
		Assert.Contains(walls, w => w.wallsEnabled && w.GetComponent<SpriteRenderer>().enabled);

		CrashAndWaitForMenu();
		Do("tap UI/GameOverUI/Restart");
		Wait(3.2f);
		// A restart drops back to tier 1, a star rate of 25 and no walls.
		Assert.Equal(ScenarioTier.Tier_1, Scenarios().Single().scenarioTier);
		Assert.Equal(25, ScenarioSpawner.sharedInstance.starSpawnRate);
		Assert.DoesNotContain(walls, w => w.wallsEnabled);
	}

	[Fact]
	public void TheShieldDoesNotSaveTheShipFromAPlanet()
	{
		Launch();
		BuyShield();
		StartRun();
		ChargeShield();

		lanes[2] = 0;
		// With the shield charged, the crash still has to end the run within 15 s.
		Assert.True(Fly(15, () => !Game.gameRunning));
		Assert.Equal(2, Scenarios().OrderBy(s => Mathf.Abs(s.transform.position.y + 6 - Ship.y)).First().scenarioNum % 4);
		Assert.False(Player.shieldInvulnerable);
		Assert.False(Get<SpriteRenderer>("Player/Shield").enabled);
		Assert.True(Get<AudioSource>("SoundManager/BlackholeDeath").isPlaying);
	}

	// A crash in either tutorial lesson goes through PlayerManager.PlayExplosionInTutorial.
	[Fact]
	public void ACrashInTheTutorialHidesTheShipAndPlaysTheExplosionBeforeTheRespawn()
	{
		// A turn of one frame ends the turning lesson's pause without missing its asteroid.
		Launch(tutorialDone: false);
		Do("tap UI/StartButton/Start");
		Wait(4.5f);
		Do("key right down");
		Wait(1 / 60f);
		Do("key right up");
		Wait(1);
		SpriteRenderer ship = Player.GetComponentInChildren<SpriteRenderer>();
		Assert.False(ship.enabled);
		Assert.True(Get<Animator>("Player/ExplosionAnimation").GetCurrentAnimatorStateInfo(0).IsName("Explosion"));
		// The ship is hidden and the explosion plays while it is still up at the crash point.
		Assert.True(Ship.y > 13);
		Wait(1.5f);
		Assert.True(ship.enabled);
		Assert.True(Ship.y < 5);
		// After the 1.5 s, the camera sits 2.75 above 9.5.
		Assert.Equal(9.5f + 2.75f, Camera.main.transform.position.y, 2);
		Assert.True(Get<SpriteRenderer>("Wormhole/Sprite").enabled);
		// The wormhole's trigger reaches the respawned ship, so the camera follows it again.
		Do("key left down");
		Wait(0.3f);
		Do("key left up");
		WaitUntil(() => Ship.y > 14);
		Assert.InRange(Camera.main.transform.position.y - Ship.y, 2, 3.5f);

		// Tutorial hazards keep moving in a pause: the dash lesson's particle reaches a ship paused in its path.
		Launch(tutorialDone: false);
		Do("tap UI/StartButton/Start");
		Wait(4.5f);
		Do("key left down");
		Wait(0.3f);
		Do("key left up");
		Wait(3);
		Do("press " + DashButton);
		Do("release " + DashButton);
		WaitUntil(() => Ship.y > 30.3f);
		Do("tap UI/InGame/Pause");
		ship = Player.GetComponentInChildren<SpriteRenderer>();
		WaitUntil(() => !ship.enabled);
		Assert.True(Get<Animator>("Player/ExplosionAnimation").GetCurrentAnimatorStateInfo(0).IsName("Explosion"));
		Assert.True(Ship.y > 30);
		Wait(1.5f);
		Assert.True(ship.enabled);
		// This respawn is 10 units below 27.5.
		Assert.Equal(27.5f - 10, Ship.y, 2);
		// The backgrounds move to the respawn: the lowest starts at the height
		// of a whole background below the ship.
		Assert.Equal(13.6f, Find("Backgrounds/BG_1").transform.position.y, 2);
	}

	// PlayerManager.Awake starts WaitForGameManager.
	[Fact]
	public void WithoutTheShieldBoughtTheShieldObjectIsSwitchedOffAfterLoad()
	{
		Launch();
		Assert.False(Game.CheckShieldUnlocked());
		Assert.False(Find("Player/Shield").activeSelf);
		StartRun();
		// The shield stays off after the run starts too, and so does its slider.
		Assert.False(Find("Player/Shield").activeSelf);
		Assert.False(Find("UI/InGame/ShieldSlider").activeSelf);
	}
}
