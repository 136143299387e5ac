/*
 * Checks the store, ads, settings, rate prompt, purchases and game-service buttons by tapping UI
 * paths and reading both scene state and the Output text the Play base collects. Count counts
 * literal occurrences in Output so a test can compare before and after; Tap pairs a tap with a
 * wait. PlayToGameOver starts a run from a given button and polls until the game-over menu is
 * fully shown. Some tests restart the scenes with Scenes.Start on the same DataPath to check what
 * was saved. Tests under Rules set game fields directly and call the deciding methods to pin their
 * thresholds.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoreAndServicesTests : Play
{
	const string Store = "UI/Store Screen/";

	GameManager Game { get { return GameManager.sharedInstance; } }

	/// <summary>
	/// Regex.Escape makes brackets and parentheses such as "[Ad] Banner ad (BANNER)" match
	/// literally.
	/// </summary>
	int Count(string text) { return Regex.Matches(Output, Regex.Escape(text)).Count; }

	/// <summary>
	/// In the carousels 0 is the centred item and 1000 one slot to the right.
	/// </summary>
	float X(string path) { return Find(path).transform.localPosition.x; }

	bool Playing(string sound) { return Get<AudioSource>("SoundManager/" + sound).isPlaying; }

	void Tap(string path, float wait)
	{
		Do("tap " + path);
		Wait(wait);
	}

	void OpenStore() { Tap("UI/MainMenu/Store", 1.5f); }

	void OpenSettings() { Tap("UI/MainMenu/Settings", 1.5f); }

	// Flies straight from the menu or the game-over menu into a hazard and waits until the game-over
	// menu has faded in.
	void PlayToGameOver(string button)
	{
		Do("tap " + button);
		// Polls up to 80 × 0.25 = 20 s after the first 3 s, stopping once the menu is enabled and
		// fully opaque.
		Wait(3);
		for (int i = 0; i < 80 && !(Get<Canvas>("UI/GameOverUI").enabled && Get<CanvasGroup>("UI/GameOverUI").alpha >= 1); i++)
		{
			Wait(0.25f);
		}
		Assert.True(Get<CanvasGroup>("UI/GameOverUI").alpha >= 1);
	}

	/// <summary>
	/// The store counts as shown only when its object is active and its canvas enabled.
	/// </summary>
	bool StoreShows() { return Find("UI/Store Screen").activeSelf && Get<Canvas>("UI/Store Screen").enabled; }

	#region Jobs

	[Fact]
	public void AVideoAfterTheSecondCrashFliesTwentyStarsIn()
	{
		Launch();
		PlayToGameOver("UI/StartButton/Start");
		// No offer after the first death; the second death brings it up.
		Assert.False(Find("UI/CoinsForAdScreen").activeSelf);
		PlayToGameOver("UI/GameOverUI/Restart");
		Assert.True(Get<Canvas>("UI/CoinsForAdScreen").enabled);

		Tap("UI/CoinsForAdScreen/Button", 0.3f);
		Assert.Contains("[Rewarded video] A video ad plays to the end", Output);
		// Right after the video the reward stars are flying while the total is still 0; 2 s later
		// it is 20.
		Assert.Contains(Find("UI/CoinsForAdScreen").GetComponentsInChildren<UiStar>(), s => s.gameObject.activeSelf);
		Assert.Equal(0, Game.collectedCoins);
		Wait(2);
		Assert.Equal(20, Game.collectedCoins);
		Assert.Equal("20", Get<Text>("UI/GameOverUI/Star/Coins").text);
		Assert.False(Find("UI/CoinsForAdScreen").activeSelf);
		// No tap in the test logged "Can't tap".
		Assert.DoesNotContain("Can't tap", Output);
	}

	[Fact]
	public void AVideoGoneWhenTheOfferIsTappedShowsANoticeThatFadesInAndOut()
	{
		Launch();
		PlayToGameOver("UI/StartButton/Start");
		PlayToGameOver("UI/GameOverUI/Restart");
		// The offer is already up, so the video goes missing only between offer and tap.
		Supersonic.VideosAvailable = false;

		// At 0.75 s the notice is half faded in, full at 1.95 s, half faded out at 2.75 s and gone
		// by 3.75 s.
		Tap("UI/CoinsForAdScreen/Button", 0.75f);
		Assert.Contains("No rewarded video available", Output);
		// Compared verbatim with the label's text.
		Assert.Equal("Sorry. \nAn ad could not be show", Get<Text>("UI/ErrorScreen/Panel/Text").text);
		Assert.True(Get<Canvas>("UI/ErrorScreen").enabled);
		Assert.InRange(Get<CanvasGroup>("UI/ErrorScreen").alpha, 0.3f, 0.7f);
		Wait(1.2f);
		Assert.Equal(1f, Get<CanvasGroup>("UI/ErrorScreen").alpha);
		Wait(0.8f);
		Assert.InRange(Get<CanvasGroup>("UI/ErrorScreen").alpha, 0.3f, 0.7f);
		Wait(1);
		Assert.False(Find("UI/ErrorScreen").activeSelf);
		Assert.Equal(0, Game.collectedCoins);
	}

	[Fact]
	public void StoreShipsSlideWrapUnlockAndSwapThePlayersShip()
	{
		Launch();
		// 100 stars is exactly Ship_2's price, since unlocking it leaves 0.
		Game.AddCoins(100);
		OpenStore();
		Tap(Store + "ShipsSelector", 0.1f);
		Assert.Equal(0, X(Store + "Ship_1"));

		// Left of the first ship is the last one, which slides in from the left.
		Tap(Store + "LeftButton", 0.2f);
		Assert.InRange(X(Store + "Ship_6"), -900f, -100f);
		// The right button is blocked while a slide is under way.
		Assert.False(Get<Button>(Store + "RightButton").interactable);
		Wait(0.6f);
		Assert.Equal(0, X(Store + "Ship_6"));
		Assert.Equal(1000, X(Store + "Ship_1"));
		// Each 0.8 s wait lets a slide finish: the first press returns to Ship_1, the second
		// reaches Ship_2.
		Tap(Store + "RightButton", 0.8f);
		Tap(Store + "RightButton", 0.8f);
		Assert.Equal(0, X(Store + "Ship_2"));
		Assert.True(Find(Store + "Unlock Skin Button").activeSelf);
		Assert.False(Find(Store + "Select Skin Button").activeSelf);

		Tap(Store + "Unlock Skin Button", 0.1f);
		Assert.Equal(0, Game.collectedCoins);
		Assert.True(Playing("UnlockShip"));
		Wait(1);
		Assert.Null(Find(Store + "Ship_2/Lock"));
		Tap(Store + "Select Skin Button", 1.5f);
		// The selected ship becomes the player's first child, replacing Ship_1.
		Assert.Equal("Ship_2", Game.player.transform.GetChild(0).name);
		Assert.Null(Find("Player/Ship_1"));
		Assert.False(StoreShows());
		Assert.True(Get<Button>("UI/MainMenu/Store").interactable);

		// The phone's back key leaves the store too.
		OpenStore();
		// The back key is held through the store's 1.5 s exit.
		Do("key back down");
		Wait(1.5f);
		Do("key back up");
		Assert.False(StoreShows());
		Assert.True(Get<Canvas>("UI/MainMenu").enabled);
		Assert.DoesNotContain("Can't tap", Output);
	}

	[Fact]
	public void UpgradesUnlockForStarsAndShowOnTheHudButNotForUnpaidCash()
	{
		Launch();
		Game.AddCoins(1000);
		OpenStore();
		Tap(Store + "UpgradesSelector", 0.1f);
		// The cash purchase is not paid for here, so it fails and the star button stays.
		Tap(Store + "UnlockHolder/UnlockForCash", 0.1f);
		Assert.Contains("Product Shield purchase Failed", Output);
		Assert.False(Game.CheckShieldUnlocked());
		Assert.True(Find(Store + "UnlockHolder/UnlockForStars").activeSelf);

		// 1000 stars less 500 for the shield; the HUD's shield slider then shows.
		Tap(Store + "UnlockHolder/UnlockForStars", 1);
		Assert.Equal(500, Game.collectedCoins);
		Assert.True(Find("UI/InGame/ShieldSlider").activeSelf);
		Assert.True(Find(Store + "BlankButton/AlreadyUnlocked").activeInHierarchy);
		Assert.False(Find(Store + "UnlockHolder/UnlockForStars").activeSelf);

		Tap(Store + "RightButton", 0.8f);
		Assert.Equal(0, X(Store + "Blink"));
		// Blink takes the last 500 and renames the dash button's label.
		Tap(Store + "UnlockHolder/UnlockForStars", 1);
		Assert.Equal(0, Game.collectedCoins);
		Assert.Equal("Teleport", Get<Text>("UI/InGame/DashSlider/DashAlpha/Button/Label").text);
		Assert.DoesNotContain("Can't tap", Output);
	}

	[Fact]
	public void RemoveAdsFailsUnpaidAndAnOwnedPurchaseRemovesTheBannerAtLaunch()
	{
		Launch();
		OpenStore();
		Tap(Store + "NoAdsButton", 0.5f);
		Assert.Contains("Product NoAds purchase Failed", Output);
		Assert.False(Game.CheckAdsRemoved());
		Assert.True(Find(Store + "NoAdsButton").activeSelf);

		Scenes.Start(DataPath, false);
		// Marked owned while the relaunched scenes start; the banner count is taken now so the 5.5
		// s launch can be checked for new banners.
		UM_InAppPurchaseManager.MarkOwnedForTest("NoAds");
		int banners = Count("[Ad] Banner ad (BANNER) shows");
		Wait(5.5f);
		Assert.True(Game.CheckAdsRemoved());
		OpenStore();
		Tap(Store + "Back", 1.5f);
		Assert.True(Get<Button>("UI/StartButton/Start").interactable);
		// An unchanged count means this launch showed no banner.
		Assert.Equal(banners, Count("[Ad] Banner ad (BANNER) shows"));
	}

	[Fact]
	public void SettingsMuteIsSavedAndRateAndBackWork()
	{
		Launch();
		OpenSettings();
		Tap("UI/Settings Screen/Sound OnOff Holder", 0.6f);
		Assert.False(Find("UI/Settings Screen/Sound OnOff Holder/Mute Icon/SoundOn").activeSelf);
		Assert.True(Find("UI/Settings Screen/Sound OnOff Holder/Mute Icon/SoundOff").activeSelf);
		Assert.All(Find("SoundManager").GetComponentsInChildren<AudioSource>(), a => Assert.True(a.mute));
		Tap("UI/Settings Screen/Rate", 0.1f);
		Assert.Contains("[Rate dialog] Like this game?", Output);
		Tap("UI/Settings Screen/Back", 1.5f);
		Assert.False(Get<Canvas>("UI/Settings Screen").enabled);
		Assert.True(Get<Button>("UI/StartButton/Start").interactable);

		Do("quit");
		// The mute setting must survive a quit and a fresh start on the same data path.
		Scenes.Start(DataPath, false);
		Wait(5.5f);
		Assert.True(Get<AudioSource>("SoundManager/MenuMusic").mute);
		OpenSettings();
		Assert.True(Find("UI/Settings Screen/Sound OnOff Holder/Mute Icon/SoundOff").activeSelf);
		Tap("UI/Settings Screen/Sound OnOff Holder", 0.6f);
		Assert.True(Find("UI/Settings Screen/Sound OnOff Holder/Mute Icon/SoundOn").activeSelf);
		Assert.All(Find("SoundManager").GetComponentsInChildren<AudioSource>(), a => Assert.False(a.mute));
		Assert.DoesNotContain("Can't tap", Output);
	}

	[Fact]
	public void ReplayTutorialBuildsTheTutorialAgainAndStartsTheRunInIt()
	{
		Launch();
		Assert.Null(Find("Tutorial"));
		OpenSettings();
		// Three seconds lets the tutorial build and the ship rise to the turning lesson.
		Tap("UI/Settings Screen/Replay Tutorial", 3);
		Assert.NotNull(Find("Tutorial").GetComponent<TutorialManager>());
		Assert.False(Game.tutorialCompleted);
		Assert.True(Game.replayingTutorial);
		Assert.True(Get<Canvas>("Tutorial/TeachTurning/Canvas").enabled);
		Assert.True(Game.player.transform.position.y > 5);
		Assert.DoesNotContain("Can't tap", Output);
	}

	[Fact]
	public void LeaderboardsButtonConnectsThenShowsTheBoard()
	{
		Launch();
		// A fresh game-services plug-in: the player is not signed in.
		Object.Destroy(Find("UM_GameServiceManager"));
		Wait(0.1f);
		int signIns = Count("[Game services] Signed in");
		Tap("UI/MainMenu/Leaderboard", 0.1f);
		Assert.Equal(signIns + 1, Count("[Game services] Signed in"));
		Assert.DoesNotContain("[Leaderboard", Output);
		Tap("UI/MainMenu/Leaderboard", 0.1f);
		Assert.Contains("[Leaderboard High_Score] Your best score:", Output);
		Assert.Equal(signIns + 1, Count("[Game services] Signed in"));
	}

	[Fact]
	public void ShareButtonOpensTheShareSheetWithTheStoreLink()
	{
		Launch();
		Tap("UI/MainMenu/Share", 0.1f);
		Assert.Contains("[Share sheet] Share Game: https://play.google.com/store/apps/details?id=com.SoldaLio.StarCharge", Output);
	}

	[Fact]
	public void RatePromptAnswerIsKeptAndSavedAndDecidesLaterPrompts()
	{
		Launch();
		// Seeds a best run of 60 and one bought ship so the first game-over qualifies for the
		// prompt.
		Game.UpdateHighScore(60, 6000);
		GameOverMenu.sharedInstance.SetHighScore(60);
		StoreController.sharedInstance.shipsPurchased = 1;
		PlayToGameOver("UI/StartButton/Start");
		Assert.Equal(1, Count("[Rate dialog] Like this game?"));
		Do("answer later");
		// After "later" the next game-over does not prompt again.
		PlayToGameOver("UI/GameOverUI/Restart");
		Assert.Equal(1, Count("[Rate dialog] Like this game?"));

		Do("quit");
		Scenes.Start(DataPath, false);
		Wait(5.5f);
		StoreController.sharedInstance.shipsPurchased = 1;
		// After relaunch the best run is still 60 and the saved answer keeps the prompt off.
		Assert.Equal(60, GameOverMenu.sharedInstance.GetHighScore());
		Assert.False(NativeMobileManager.sharedInstance.ShowRateGameOnDeath());
	}

	[Fact]
	public void RestorePurchasesShowsTheSpinnerThenUnlocksTheRestoredUpgradeInTheStore()
	{
		Launch();
		OpenSettings();
		// No restore button exists in the settings screen here, so its handler is called directly.
		Assert.Null(Find("UI/Settings Screen/Restore Purchases"));
		Do("call UI/Settings Screen SettingsManager.RestorePurchasesButtonTapped");
		Assert.Contains("[App Store] Restoring purchases: 0 found", Output);
		// With nothing found the spinner stays up; with the shield owned it hides and the shield
		// unlocks.
		Assert.True(Find("UI/LoadingSpinner").activeSelf);

		UM_InAppPurchaseManager.MarkOwnedForTest("Shield");
		Do("call UI/Settings Screen SettingsManager.RestorePurchasesButtonTapped");
		Assert.False(Find("UI/LoadingSpinner").activeSelf);
		Assert.True(Game.CheckShieldUnlocked());
		Tap("UI/Settings Screen/Back", 1.5f);
		OpenStore();
		Tap(Store + "UpgradesSelector", 0.1f);
		Assert.Null(Find(Store + "Shield/Lock"));
		Assert.True(Find(Store + "BlankButton/AlreadyUnlocked").activeInHierarchy);
		Assert.DoesNotContain("Can't tap", Output);
	}

	#endregion

	#region Rules

	[Fact]
	public void TooFewStarsUnlockNothingAndPlayTheErrorSound()
	{
		Launch();
		// 99 is one short of Ship_2's 100; after adding 400 the 499 total is one short of the
		// shield's 500.
		Game.AddCoins(99);
		OpenStore();
		Tap(Store + "ShipsSelector", 0.1f);
		Tap(Store + "RightButton", 0.8f);
		Tap(Store + "Unlock Skin Button", 0.1f);
		Assert.True(Playing("StoreError"));
		Assert.False(Playing("UnlockShip"));
		Assert.Equal(99, Game.collectedCoins);
		Assert.NotNull(Find(Store + "Ship_2/Lock"));
		Assert.False(Game.GetSavedUnlocks()[1]);
		Assert.False(Find(Store + "Select Skin Button").activeSelf);

		Game.AddCoins(400);
		Wait(1);
		Tap(Store + "Back", 0.1f);
		Tap(Store + "UpgradesSelector", 0.1f);
		Tap(Store + "UnlockHolder/UnlockForStars", 0.1f);
		Assert.True(Playing("StoreError"));
		Assert.Equal(499, Game.collectedCoins);
		Assert.False(Game.CheckShieldUnlocked());
		Assert.NotNull(Find(Store + "Shield/Lock"));
		Assert.False(Find("UI/InGame/ShieldSlider").activeSelf);
		Assert.DoesNotContain("Can't tap", Output);
	}

	[Fact]
	public void TheVideoOfferComesOnEvenDeathsWithFewStarsOnEveryThirdDeathAndOnlyWithAVideo()
	{
		Launch();
		// Sets the count of earlier deaths and the stars, then ends a game: deathsBefore 1 is the
		// second death, 2 the third, 4 the fifth.
		bool OfferAfterDeath(int deathsBefore, long stars)
		{
			Game.deathsSinceStart = deathsBefore;
			Game.collectedCoins = stars;
			Game.GameOver();
			return CoinsForAd.sharedInstance.showCoinOffer && Find("UI/CoinsForAdScreen").activeSelf;
		}
		// On the second death 20 stars still gets the offer and 21 does not; the third death
		// offers at 21; the fifth offers nothing even at 0 stars.
		Assert.True(OfferAfterDeath(1, 20));
		Assert.False(OfferAfterDeath(1, 21));
		Assert.True(OfferAfterDeath(2, 21));
		Assert.False(OfferAfterDeath(4, 0));
		// Without a video neither the second nor the sixth death offers.
		Supersonic.VideosAvailable = false;
		Assert.False(OfferAfterDeath(1, 0));
		Assert.False(OfferAfterDeath(5, 0));
	}

	[Fact]
	public void AnInterstitialShowsAfterEveryFourthGameUntilAdsAreRemoved()
	{
		const string Interstitial = "[Ad] Full-screen interstitial ad shows";
		Launch();
		// Two started games beforehand make the first PlayToGameOver the third game, with no
		// interstitial, and the next the fourth, with one.
		Game.GameWasStarted();
		Game.GameWasStarted();
		Assert.False(Game.ShowAdOnDeath());
		PlayToGameOver("UI/StartButton/Start");
		Assert.Equal(0, Count(Interstitial));
		PlayToGameOver("UI/GameOverUI/Restart");
		Assert.Equal(1, Count(Interstitial));

		// Games five to seven bring the count to seven, so the next game is the eighth; with ads
		// removed, no interstitial or banner appears although ShowAdOnDeath is true.
		Game.GameWasStarted();
		Game.GameWasStarted();
		Game.GameWasStarted();
		Assert.False(Game.ShowAdOnDeath());
		Game.RemoveAds();
		int banners = Count("[Ad] Banner ad (BANNER) shows");
		PlayToGameOver("UI/GameOverUI/Restart");
		Assert.True(Game.ShowAdOnDeath());
		Assert.Equal(1, Count(Interstitial));
		Assert.Equal(banners, Count("[Ad] Banner ad (BANNER) shows"));
	}

	[Fact]
	public void TheRatePromptNeedsABestRunAndAShipAtFirstAndLongerRunsAfterLater()
	{
		Launch();
		NativeMobileManager native = NativeMobileManager.sharedInstance;
		// Sets best and current run, ships bought and deaths, then asks whether a game-over would
		// prompt.
		bool Prompt(float best, float run, int ships, int deaths)
		{
			GameOverMenu.sharedInstance.SetHighScore(best);
			GameOverMenu.sharedInstance.SetScore(run);
			StoreController.sharedInstance.shipsPurchased = ships;
			Game.deathsSinceStart = deaths;
			return native.ShowRateGameOnDeath();
		}
		// Before any answer a best run of 48.5 passes and 47.5 fails, and no bought ship also
		// fails.
		Assert.True(Prompt(48.5f, 1, 1, 1));
		Assert.False(Prompt(47.5f, 1, 1, 1));
		Assert.False(Prompt(48.5f, 1, 0, 1));

		native.ShowRateGame();
		Do("answer later");
		// After "later" those values fail; best 91, run 76 and 5 deaths pass with no ship, while
		// lowering best to 89, run to 74 or raising deaths to 6 fails.
		Assert.False(Prompt(48.5f, 1, 1, 1));
		Assert.True(Prompt(91, 76, 0, 5));
		Assert.False(Prompt(89, 76, 0, 5));
		Assert.False(Prompt(91, 74, 0, 5));
		Assert.False(Prompt(91, 76, 0, 6));

		native.ShowRateGame();
		Do("answer no");
		// After "no" even qualifying values fail.
		Assert.False(Prompt(91, 76, 1, 5));
	}

	// The store's first screen is the main view.
	[Fact]
	public void BackOnTheStoresFirstScreenLeavesAndTheRemoveAdsButtonComesBackAfterACarousel()
	{
		Launch();
		OpenStore();
		Assert.True(Find(Store + "NoAdsButton").activeSelf);
		Tap(Store + "ShipsSelector", 0.1f);
		Assert.False(Find(Store + "NoAdsButton").activeSelf);
		// Back from a carousel returns to the first screen and brings the remove-ads button back;
		// a second Back leaves the store.
		Tap(Store + "Back", 0.1f);
		Assert.True(Find(Store + "ShipsSelector").activeSelf);
		Assert.True(Find(Store + "NoAdsButton").activeSelf);
		Tap(Store + "Back", 1.5f);
		Assert.False(StoreShows());
		Assert.True(Get<Button>("UI/StartButton/Start").interactable);
	}

	#endregion
}
