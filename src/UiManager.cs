/*
 * Drives the game's UI canvases from one scene object. Awake looks up the child canvases by name
 * and shows the start menu. Button handlers and calls from game systems then move between the
 * start menu, store, settings, in-game, pause, countdown and game-over screens. Most screen
 * changes run as coroutines that ramp CanvasGroup alpha and then invoke a FadeCallback, so one
 * transition can chain into the next: the store fade-out calls
 * FadeEnableStartMenuWithoutBackground, whose fade-in ends in OnStartMenuFadeIn. Buttons are
 * locked before a fade-in and unlocked by its callback. Several steps briefly activate an inactive
 * canvas object just to call into its script, then deactivate it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UiManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it holds the instance whose Awake ran last and stays null before that.
    /// </summary>
    public static UiManager sharedInstance = null;

    /// <summary>
    /// Signature for the follow-up actions a fade coroutine runs once it has finished.
    /// </summary>
    delegate void FadeCallback();
    /// <summary>
    /// These delegates are built once in Awake and handed to FadeInUI or FadeOutUI. A null argument
    /// means the fade has no follow-up step.
    /// </summary>
    FadeCallback startMenuFadeInCallback;
    FadeCallback gameOverFadeInCallback;
    FadeCallback startMenuFadeOutCallback;
    /// <summary>
    /// Runs after the menus have faded out and starts the store fade-in.
    /// </summary>
    FadeCallback startMenuFadeOutStoreFadeInCallback;
    /// <summary>
    /// Runs after the store and settings have faded out and brings the start menu back without
    /// fading the menu background.
    /// </summary>
    FadeCallback storeFadeOutCallback;
    /// <summary>
    /// fadeIntoSettingsCallback starts the settings fade-in once the menus are gone.
    /// onFadeIntoSettings runs after that fade-in and unlocks the settings buttons.
    /// </summary>
    FadeCallback fadeIntoSettingsCallback;
    FadeCallback onFadeIntoSettings;

    /// <summary>
    /// Filled by GetUICanvases during Awake; nothing below can use these before Awake has run.
    /// </summary>
    private Canvas mainMenu;
    private Canvas startButton;
    private Canvas continueButton;
    private Canvas gameOver;
    private Canvas inGame;
    private Canvas pausedScreen;
    private Canvas storeController;
    private Canvas countDownScreen;
    private Canvas errorScreen;
    private Canvas coinsForAd;
    private Canvas settingsScreen;
    private Canvas starParticleSystemScreen;
    private Canvas loadingSpinnerCanvas;

    /// <summary>
    /// The fade coroutines animate only these CanvasGroup alphas. The Canvas components themselves
    /// are just switched on or off.
    /// </summary>
    private CanvasGroup coinsForAdCanvasGroup;
    private CanvasGroup mainMenuCanvasGroup;
    private CanvasGroup startButtonCanvasGroup;
    private CanvasGroup gameOverCanvasGroup;
    private CanvasGroup storeControllerCanvasGroup;
    private CanvasGroup settingScreenCanvasGroup;

    /// <summary>
    /// The CountDownScreen script on the countDownScreen object; every countdown in this class is
    /// started through it.
    /// </summary>
    private CountDownScreen countDown;

    /// <summary>
    /// Found by the object name MenuBG in Awake rather than as a child. The WithoutBackground fade
    /// variants leave it untouched.
    /// </summary>
    private MenuBackground menuBackground;

    /// <summary>
    /// Set by ResumeGameFromPauseTapped and cleared in CountDownEnded, where it chooses between
    /// resuming with velocity and starting a new game.
    /// </summary>
    private bool resumeFromPause;

    /// <summary>
    /// Used as the length of every fade-in in this class, menu background included.
    /// </summary>
    private float fadeInTimerLength = 1.25f;
    /// <summary>
    /// Each FadeDisable method overwrites this (0.15 or 1.25) before using it. Button handlers read
    /// it afterwards for menuBackground.FadeOut, so its value is whatever the last FadeDisable call
    /// left; 0.2 applies only until the first such call.
    /// </summary>
    private float fadeOutTimerLength = 0.2f;
    #region PublicFunctions

    /// <summary>
    /// Switches the in-game Canvas off and straight back on, but only when it is already enabled; a
    /// disabled in-game canvas stays disabled.
    /// </summary>
    public void SetInGameCanvasOnTop()
    {
        if (inGame.enabled)
        {
            inGame.enabled = false;
            inGame.enabled = true;
        }
    }

    /// <summary>
    /// Activates the game-over object only; its Canvas component and CanvasGroup alpha are left as
    /// they are.
    /// </summary>
    public void SetGameOverUIEnabled()
    {
        gameOver.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the coins-for-ad offer at both the Canvas and the GameObject level.
    /// </summary>
    public void DisableAdForCoinButton()
    {
        coinsForAd.enabled = false;
        coinsForAd.gameObject.SetActive(false);
    }

    /// <summary>
    /// True only while the main-menu Canvas component is enabled; IsMenuEnabled reports the same
    /// value.
    /// </summary>
    public bool BannerShouldBeShown()
    {
        return mainMenu.enabled;
    }

    #endregion

    #region FadingFunctions

    /// <summary>
    /// Hides every canvas and locks the game-over and main-menu buttons. It then refreshes the
    /// continue button and fades in the game-over screen, the main menu and, when a coin offer is
    /// pending, the coins-for-ad screen, together with the menu background. OnGameOverFadeIn
    /// unlocks the buttons when the fade ends.
    /// </summary>
    public void FadeEnableGameOverMenu()
    {
        GameManager.sharedInstance.player.DisableDash();

        DisableAllCanvases(true);

        // Disable Buttons while transitioning
        Button[] buttons = gameOver.GetComponentsInChildren<Button>();
        // Game-over buttons are switched off through Button.enabled, while main-menu buttons use
        // interactable. OnGameOverFadeIn undoes each the same way, so the two places must stay
        // matched.
        foreach (Button thisButton in buttons)
        {
            thisButton.enabled = false;
        }

        buttons = mainMenu.GetComponentsInChildren<Button>();
        foreach (Button thisButton in buttons)
        {
            thisButton.interactable = false;
        }

        // Active game over ui so all components are set
        gameOver.gameObject.SetActive(true);
        // UpdateContinueButton runs while the object is active. The object is deactivated straight
        // after, so FadeInUI can set alpha to zero before showing it.
        GameOverMenu.sharedInstance.UpdateContinueButton(false);
        gameOver.gameObject.SetActive(false);

        // Canvases and groups go in separate lists. FadeInUI does not pair them by index: it
        // enables every canvas in one list and fades every group in the other.
        ArrayList activeCanvas = new ArrayList();
        ArrayList activeCanvasGroup = new ArrayList();

        activeCanvas.Add(gameOver);
        activeCanvas.Add(mainMenu);
        activeCanvasGroup.Add(gameOverCanvasGroup);
        activeCanvasGroup.Add(mainMenuCanvasGroup);

        // The coin offer screen joins the fade only when CoinsForAd reports an offer to show.
        if (CoinsForAd.sharedInstance.showCoinOffer)
        {
            activeCanvas.Add(coinsForAd);
            activeCanvasGroup.Add(coinsForAdCanvasGroup);
        }
                
        menuBackground.FadeIn(fadeInTimerLength);
        StartCoroutine(FadeInUI(activeCanvas, activeCanvasGroup, fadeInTimerLength, gameOverFadeInCallback));
    }

    /// <summary>
    /// Locks the start and main-menu buttons, then fades both canvases in with the menu background.
    /// OnStartMenuFadeIn unlocks the buttons at the end.
    /// </summary>
    public void FadeEnableStartMenu()
    {
        Button[] buttons = startButton.GetComponentsInChildren<Button>();
        foreach (Button thisButton in buttons)
        {
            thisButton.interactable = false;
        }

        buttons = mainMenu.GetComponentsInChildren<Button>();
        foreach (Button thisButton in buttons)
        {
            thisButton.interactable = false;
        }

        ArrayList activeCanvas = new ArrayList();
        ArrayList activeCanvasGroup = new ArrayList();

        activeCanvas.Add(startButton);
        activeCanvas.Add(mainMenu);
        activeCanvasGroup.Add(startButtonCanvasGroup);
        activeCanvasGroup.Add(mainMenuCanvasGroup);

        menuBackground.FadeIn(fadeInTimerLength);
        StartCoroutine(FadeInUI(activeCanvas, activeCanvasGroup, fadeInTimerLength, startMenuFadeInCallback));
    }

    /// <summary>
    /// Fades in the settings screen on its own, with its buttons locked. This is the second step
    /// after FadeDisableMenuIntoSettings, and OnSettingsFadeIn unlocks the buttons.
    /// </summary>
    public void FadeEnableSettingsWithoutBackground()
    {
        Button[] buttons = settingsScreen.GetComponentsInChildren<Button>();
        foreach (Button thisButton in buttons)
        {
            thisButton.interactable = false;
        }

        ArrayList activeCanvas = new ArrayList();
        ArrayList activeCanvasGroup = new ArrayList();

        activeCanvas.Add(settingsScreen);
        activeCanvasGroup.Add(settingScreenCanvasGroup);

        StartCoroutine(FadeInUI(activeCanvas, activeCanvasGroup, fadeInTimerLength, onFadeIntoSettings));
    }

    /// <summary>
    /// Same fade as FadeEnableStartMenu, but without the background fade and with only the
    /// start-button buttons locked here. It runs as the callback after the store fades out. The
    /// banner is requested here and again in OnStartMenuFadeIn.
    /// </summary>
    public void FadeEnableStartMenuWithoutBackground()
    {
        NativeMobileManager.sharedInstance.ShowBanner();

        Button[] buttons = startButton.GetComponentsInChildren<Button>();
        foreach (Button thisButton in buttons)
        {
            thisButton.interactable = false;
        }

        ArrayList activeCanvas = new ArrayList();
        ArrayList activeCanvasGroup = new ArrayList();

        activeCanvas.Add(startButton);
        activeCanvas.Add(mainMenu);
        activeCanvasGroup.Add(startButtonCanvasGroup);
        activeCanvasGroup.Add(mainMenuCanvasGroup);

        StartCoroutine(FadeInUI(activeCanvas, activeCanvasGroup, fadeInTimerLength, startMenuFadeInCallback));
    }

    /// <summary>
    /// Fades out the game-over screen over 1.25 s, plus the coins-for-ad screen when it is shown
    /// and idle, with no follow-up. The field keeps 1.25 for any later reader.
    /// </summary>
    public void FadeDisableGameOverMenu()
    {
        fadeOutTimerLength = 1.25f;
        
        ArrayList activeCanvas = new ArrayList();
        ArrayList activeCanvasGroup = new ArrayList();

        activeCanvas.Add(gameOver);
        activeCanvasGroup.Add(gameOverCanvasGroup);

        // While coins are in flight, the coins-for-ad screen is left out of the fade and stays
        // visible.
        if (coinsForAd.isActiveAndEnabled && !CoinsForAd.sharedInstance.coinsInFlight)
        {
            activeCanvas.Add(coinsForAd);
            activeCanvasGroup.Add(coinsForAdCanvasGroup);
        }
        
        StartCoroutine(FadeOutUI(activeCanvas, activeCanvasGroup, fadeOutTimerLength, null));
    }

    /// <summary>
    /// Fades the menus out before play. With FadeStartButton true, as StartButtonTapped passes, the
    /// start button fades. With false, as RestartButtonTapped passes, the game-over screen fades
    /// instead, plus coins-for-ad when shown and idle. Settings and the main menu fade in both
    /// cases, and OnStartMenuFadeOut then switches to the in-game canvas.
    /// </summary>
    public void FadeDisableStartMenu(bool FadeStartButton)
    {
        fadeOutTimerLength = 0.15f;

        ArrayList activeCanvas = new ArrayList();
        ArrayList activeCanvasGroup = new ArrayList();

        if (FadeStartButton)
        {
            activeCanvas.Add(startButton);
            activeCanvasGroup.Add(startButtonCanvasGroup);
        }
        else
        {
            activeCanvas.Add(gameOver);
            activeCanvasGroup.Add(gameOverCanvasGroup);

            if (coinsForAd.isActiveAndEnabled && !CoinsForAd.sharedInstance.coinsInFlight)
            {
                activeCanvas.Add(coinsForAd);
                activeCanvasGroup.Add(coinsForAdCanvasGroup);
            }
        }

        activeCanvas.Add(settingsScreen);
        activeCanvasGroup.Add(settingScreenCanvasGroup);

        activeCanvas.Add(mainMenu);
        activeCanvasGroup.Add(mainMenuCanvasGroup);

        StartCoroutine(FadeOutUI(activeCanvas, activeCanvasGroup, fadeOutTimerLength, startMenuFadeOutCallback));
    }

    /// <summary>
    /// Fades every menu canvas out in 0.15 s, then OnStartMenuFadeOutStartStoreFadeIn fades the
    /// store in.
    /// </summary>
    public void FadeDisableStartMenuIntoStore()
    {
        fadeOutTimerLength = 0.15f;

        ArrayList activeCanvas = new ArrayList();
        ArrayList activeCanvasGroup = new ArrayList();

        activeCanvas.Add(startButton);
        activeCanvas.Add(gameOver);
        activeCanvas.Add(mainMenu);
        activeCanvasGroup.Add(startButtonCanvasGroup);
        activeCanvasGroup.Add(gameOverCanvasGroup);
        activeCanvasGroup.Add(mainMenuCanvasGroup);

        if (coinsForAd.isActiveAndEnabled && !CoinsForAd.sharedInstance.coinsInFlight)
        {
            activeCanvas.Add(coinsForAd);
            activeCanvasGroup.Add(coinsForAdCanvasGroup);
        }

        StartCoroutine(FadeOutUI(activeCanvas, activeCanvasGroup, fadeOutTimerLength, startMenuFadeOutStoreFadeInCallback));
    }

    /// <summary>
    /// Fades the store and settings out; the callback then runs
    /// FadeEnableStartMenuWithoutBackground to bring the start menu back.
    /// </summary>
    public void FadeDisableStoreIntoStartMenu()
    {
        fadeOutTimerLength = 0.15f;

        ArrayList activeCanvas = new ArrayList();
        ArrayList activeCanvasGroup = new ArrayList();

        activeCanvas.Add(storeController);
        activeCanvas.Add(settingsScreen);
        activeCanvasGroup.Add(storeControllerCanvasGroup);
        activeCanvasGroup.Add(settingScreenCanvasGroup);

        StartCoroutine(FadeOutUI(activeCanvas, activeCanvasGroup, fadeOutTimerLength, storeFadeOutCallback));
    }

    /// <summary>
    /// Fades out the same canvases as FadeDisableStartMenuIntoStore, but the chain ends in
    /// settings: FadeEnableSettingsWithoutBackground, then OnSettingsFadeIn.
    /// </summary>
    public void FadeDisableMenuIntoSettings()
    {
        fadeOutTimerLength = 0.15f;

        ArrayList activeCanvas = new ArrayList();
        ArrayList activeCanvasGroup = new ArrayList();

        activeCanvas.Add(startButton);
        activeCanvas.Add(gameOver);
        activeCanvas.Add(mainMenu);
        activeCanvasGroup.Add(startButtonCanvasGroup);
        activeCanvasGroup.Add(gameOverCanvasGroup);
        activeCanvasGroup.Add(mainMenuCanvasGroup);

        if (coinsForAd.isActiveAndEnabled && !CoinsForAd.sharedInstance.coinsInFlight)
        {
            activeCanvas.Add(coinsForAd);
            activeCanvasGroup.Add(coinsForAdCanvasGroup);
        }
        
        StartCoroutine(FadeOutUI(activeCanvas, activeCanvasGroup, fadeOutTimerLength, fadeIntoSettingsCallback));
    }

    #endregion

    #region ButtonCallbacks

    /// <summary>
    /// Starts a run from the start menu. It resets continues and the in-game UI, timer included,
    /// tells GameManager the game started and fades the menus out.
    /// </summary>
    public void StartButtonTapped()
    {
        SoundManager.sharedInstance.PlayButtonTapped();
        GameManager.sharedInstance.player.DisableDash();
        ResetGameOverUI();
        ResetInGameUI(true);

        GameManager.sharedInstance.GameWasStarted();
        FadeDisableStartMenu(true);
        // This reads fadeOutTimerLength after FadeDisableStartMenu has set it to 0.15, so the
        // background fades in step with the menus. Swapping the two calls would use whatever
        // length was left before.
        menuBackground.FadeOut(fadeOutTimerLength);
        GameManager.sharedInstance.StartMenuMusic(false);
    }

    /// <summary>
    /// Same as StartButtonTapped, but it also calls HelperMethods.ResetGame and fades out the
    /// game-over screen instead of the start button.
    /// </summary>
    public void RestartButtonTapped()
    {
		SoundManager.sharedInstance.PlayButtonTapped ();
        GameManager.sharedInstance.player.DisableDash();
        ResetGameOverUI();
		HelperMethods.ResetGame ();
        ResetInGameUI(true);

        GameManager.sharedInstance.GameWasStarted();
        FadeDisableStartMenu(false);
        menuBackground.FadeOut(fadeOutTimerLength);
        GameManager.sharedInstance.StartMenuMusic(false);
    }

	/// <summary>
	/// Resumes from pause through a countdown. The in-game canvas state is captured before
	/// DisableAllCanvases and restored after it, so a visible HUD stays visible while everything
	/// else is hidden.
	/// </summary>
	public void ResumeGameFromPauseTapped()
	{
	    SoundManager.sharedInstance.PlayButtonTapped();
		GameManager.sharedInstance.player.DisableHeldButtons ();

        bool inGameIsEnabled = false;
        if (inGame.enabled)
        {
            inGameIsEnabled = true;
        }

        DisableAllCanvases(true);

        if(inGameIsEnabled)
        {
            inGame.gameObject.SetActive(true);
            inGame.enabled = true;
        }

        // Tells CountDownEnded to resume with velocity rather than start the game.
        resumeFromPause = true;
        countDownScreen.gameObject.SetActive(true);
        countDownScreen.enabled = true;
        countDown.StartCountDown(true, false, false);
	}

    /// <summary>
    /// Continues straight into a countdown, keeping the in-game canvas if it was on, and starts the
    /// wormhole animation, player movement and music. Unlike ContinueButtonTapped, it takes no
    /// coins and does not reset or reposition anything.
    /// </summary>
    public void StartContinueGameTapped()
    {
        SoundManager.sharedInstance.PlayButtonTapped();
        bool inGameIsEnabled = false;
        if (inGame.enabled)
        {
            inGameIsEnabled = true;
        }

        DisableAllCanvases(true);

        if (inGameIsEnabled)
        {
            inGame.gameObject.SetActive(true);
            inGame.enabled = true;
        }

        countDownScreen.gameObject.SetActive(true);
        countDownScreen.enabled = true;
        GameManager.sharedInstance.player.DisableHeldButtons();
        WormHoleAnimation.sharedInstance.StartWormhole();
        countDown.StartCountDown(true, true, false);

        GameManager.sharedInstance.player.StartPlayerMovement();
        GameManager.sharedInstance.StartMenuMusic(false);
    }


    /// <summary>
    /// Paid continue: subtracts continuePrice coins, then sets up the continued run in
    /// SetContinueGameValues.
    /// </summary>
    public void ContinueButtonTapped()
    {
        SoundManager.sharedInstance.PlayButtonTapped();
        PurchaseContinue();
        SetContinueGameValues();
    }

    /// <summary>
    /// Resets the game before the menus fade into the store.
    /// </summary>
    public void OpenStoreButtonTapped()
    {
        SoundManager.sharedInstance.PlayButtonTapped();
        GameManager.sharedInstance.player.DisableDash();
        HelperMethods.ResetGame();
        FadeDisableStartMenuIntoStore();
    }

    /// <summary>
    /// Taps are ignored while a countdown is running; otherwise GameManager handles the pause.
    /// </summary>
    public void PauseButtonTapped()
    {
        if (!CountDownScreen.sharedInstance.IsCountDownRunning())
        {
            SoundManager.sharedInstance.PlayButtonTapped();
            GameManager.sharedInstance.PauseButtonTapped();
        }
	}

    public void ShareButtonTapped()
    {
        SoundManager.sharedInstance.PlayButtonTapped();
        NativeMobileManager.sharedInstance.ShareGameTapped(null);
    }

    public void OpenLeaderboardTapped()
    {
        SoundManager.sharedInstance.PlayButtonTapped();

        NativeMobileManager.sharedInstance.ShowLeaderboards();
    }

    public void SettingsButtonTapped()
    {
        SoundManager.sharedInstance.PlayButtonTapped();

        FadeDisableMenuIntoSettings();
    }

    /// <summary>
    /// Pauses only while a run is active. This method does not show any feedback screen itself.
    /// </summary>
    public void OpenFeedbackScreenTapped()
    {
        SoundManager.sharedInstance.PlayButtonTapped();

        if(GameManager.sharedInstance.gameRunning)
        {
            HelperMethods.PauseGame();
        }
    }

    /// <summary>
    /// Only plays the tap sound; nothing is resumed here.
    /// </summary>
    public void CloseFeedbackScreenTapped()
    {
        SoundManager.sharedInstance.PlayButtonTapped();
    }

    #endregion

    #region SetCanvasStates

    /// <summary>
    /// Finishes a countdown. It enables dash only once the tutorial is completed, shows the in-game
    /// canvas and starts camera follow, then either resumes after a pause or starts the game.
    /// </summary>
    public void CountDownEnded()
    {
        if (GameManager.sharedInstance.tutorialCompleted)
        {
            GameManager.sharedInstance.player.EnableDash();
        }
        
        inGame.gameObject.SetActive(true);
        inGame.enabled = true;
        CameraController.sharedInstance.StartFollowingPlayer();

        if (resumeFromPause)
        {
            // Cleared before resuming, so the next countdown starts a game unless another pause
            // sets the flag again.
            resumeFromPause = false;
            HelperMethods.ResumeWithVelocity();
        }
        else
        {
            HelperMethods.StartGame();
        }
    }

    /// <summary>
    /// Subtracts the continue price; the coin balance is not checked here.
    /// </summary>
    public void PurchaseContinue()
    {
        GameManager.sharedInstance.SubtractCoins(GameManager.sharedInstance.continuePrice);
    }

    /// <summary>
    /// Countdown for the first start. It is the only call in this class that passes true as the
    /// third StartCountDown argument.
    /// </summary>
    public void FirstCountDown()
    {
        countDownScreen.gameObject.SetActive(true);
        countDownScreen.enabled = true;
        countDown.StartCountDown(true, true, true);
    }

    /// <summary>
    /// Sets up a continued run. It resets the in-game UI but keeps its timer, hides the menus and
    /// places the player. It then hides the coin offer, marks the continue as used and runs the
    /// same countdown sequence as StartContinueGameTapped.
    /// </summary>
    public void SetContinueGameValues()
    {
        ResetInGameUI(false);

        // Set values for new game state
        gameOver.enabled = false;
        mainMenu.enabled = false;
        gameOver.gameObject.SetActive(false);
        mainMenu.gameObject.SetActive(false);
        HelperMethods.ContinueButtonPressed();

        // Sort out player position
        GameManager.sharedInstance.player.transform.position = new Vector3(0, Camera.main.transform.position.y - 10 - 2.75f, 0);
        // The position set above puts the player 12.75 units below the camera at x = 0, z = 0; a
        // camera at y 40 gives y 27.25. Rotation is reset to identity.
        GameManager.sharedInstance.player.transform.rotation = Quaternion.identity;

        // The coin UI is disabled only when no coins are flying, so a running coin animation is
        // left alone.
        if (!CoinsForAd.sharedInstance.coinsInFlight)
        {
            CoinsForAd.sharedInstance.DisableUI();
        }
        // A near-instant 0.01 s fade of the menu background.
        menuBackground.FadeOut(0.01F);

        // Active ui, so positions are set correctly
        gameOver.gameObject.SetActive(true);
        // ContinueUsed runs while the game-over object is active; the object is hidden again
        // straight after.
        GameOverMenu.sharedInstance.ContinueUsed();
        gameOver.gameObject.SetActive(false);

        bool inGameIsEnabled = false;
        if (inGame.enabled)
        {
            inGameIsEnabled = true;
        }

        // The in-game state captured just above survives DisableAllCanvases the same way as in
        // ResumeGameFromPauseTapped.
        DisableAllCanvases(true);
        if (inGameIsEnabled)
        {
            inGame.gameObject.SetActive(true);
            inGame.enabled = true;
        }

        countDownScreen.gameObject.SetActive(true);
        countDownScreen.enabled = true;
        
        GameManager.sharedInstance.player.DisableHeldButtons();
        WormHoleAnimation.sharedInstance.StartWormhole();
        countDown.StartCountDown(true, true, false);
        GameManager.sharedInstance.player.StartPlayerMovement();
        GameManager.sharedInstance.StartMenuMusic(false);
    }

    /// <summary>
    /// When a continue ad starts, this does the first half of SetContinueGameValues: the UI reset,
    /// hiding the menus and placing the player. Other ad types do nothing here.
    /// </summary>
    public void AdStarted(AdPlayed adPlaying)
    {
        if (adPlaying == AdPlayed.Continue)
        {
            ResetInGameUI(false);

            // Set values for new game state
            gameOver.enabled = false;
            mainMenu.enabled = false;
            gameOver.gameObject.SetActive(false);
            mainMenu.gameObject.SetActive(false);
            HelperMethods.ContinueButtonPressed();

            // Sort out player position
            GameManager.sharedInstance.player.transform.position = new Vector3(0, Camera.main.transform.position.y - 10 - 2.75f, 0);
            GameManager.sharedInstance.player.transform.rotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Handles the end of an ad; no countdown is started here. A shown continue ad finishes the
    /// continue and unpauses the music. A shown rewarded ad unpauses the music and calls
    /// CoinsForAd.OnAdEnd. An ad that was not shown activates the error manager and shows its ad
    /// error.
    /// </summary>
    public void ReturnFromAd(bool adWasShown, AdPlayed typeFinished)
    {
        if (adWasShown)
        {
            if (typeFinished == AdPlayed.Continue)
            {
                CoinsForAd.sharedInstance.DisableUI();
                menuBackground.FadeOut(0.5F);

                // Active ui, so positions are set correctly
                gameOver.gameObject.SetActive(true);
                GameOverMenu.sharedInstance.ContinueUsed();
                gameOver.gameObject.SetActive(false);

                SoundManager.sharedInstance.UnPauseMusic();
            }
            else if (typeFinished == AdPlayed.Rewarded)
            {
                SoundManager.sharedInstance.UnPauseMusic();

                CoinsForAd.sharedInstance.OnAdEnd();
            }
        }
        else
        {
            ErrorMessageManager.sharedInstance.gameObject.SetActive(true);
            ErrorMessageManager.sharedInstance.AdNotPlayedError();
        }
    }

    public bool IsMenuEnabled()
    {
        return mainMenu.enabled;
    }

    /// <summary>
    /// Looks up DashSlider under the in-game canvas. It returns null when the child is missing or
    /// has no Slider.
    /// </summary>
    public Slider GetInGameSlider()
    {
        Slider thisSlider = null;
        GameObject go = HelperMethods.FindChildObjectWithName(inGame.gameObject, "DashSlider");
        if(go != null)
        {
            thisSlider = go.GetComponent<Slider>();
        }
        return thisSlider;
    }

    /// <summary>
    /// Unlocks the start and main-menu buttons that StartUpUI left locked.
    /// </summary>
    public void EnableStartMenuButtonsAfterSplashScreen()
    {
        Button[] buttons = startButton.GetComponentsInChildren<Button>();
        foreach (Button thisButton in buttons)
        {
            thisButton.interactable = true;
        }

        buttons = mainMenu.GetComponentsInChildren<Button>();
        foreach (Button thisButton in buttons)
        {
            thisButton.interactable = true;
        }
    }

    /// <summary>
    /// Activates the spinner and switches its Canvas off and on even when it was already enabled.
    /// </summary>
    public void EnableLoadingSpinner()
    {
        loadingSpinnerCanvas.gameObject.SetActive(true);
        loadingSpinnerCanvas.enabled = false;
        loadingSpinnerCanvas.enabled = true;
    }

    public void DisableLoadingSpinner()
    {
        loadingSpinnerCanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// The store object is active only for the RestoreStore call and is left inactive afterwards,
    /// whatever its state was before.
    /// </summary>
    public void RestoreStorePurchases()
    {
        storeController.gameObject.SetActive(true);
        StoreController.sharedInstance.RestoreStore();
        storeController.gameObject.SetActive(false);
    }
    #endregion

    #region FadeCallbacks

    /// <summary>
    /// End of FadeDisableStartMenu. It hides everything, shows the in-game canvas and refreshes the
    /// continue button while game-over is briefly active, then starts player movement.
    /// </summary>
    void OnStartMenuFadeOut()
    {
        DisableAllCanvases(true);
        inGame.gameObject.SetActive(true);
        inGame.enabled = true;

        gameOver.gameObject.SetActive(true);
        GameOverMenu.sharedInstance.UpdateContinueButton(false);
        gameOver.gameObject.SetActive(false);

        GameManager.sharedInstance.player.StartPlayerMovement();
    }

    void OnSettingsFadeIn()
    {
        Button[] buttons = settingsScreen.GetComponentsInChildren<Button>();
        foreach (Button thisButton in buttons)
        {
            thisButton.interactable = true;
        }
    }

    /// <summary>
    /// Fades the store in with no follow-up callback; this class neither locks nor unlocks the
    /// store's buttons.
    /// </summary>
    void OnStartMenuFadeOutStartStoreFadeIn()
    {
        ArrayList activeCanvas = new ArrayList();
        ArrayList activeCanvasGroup = new ArrayList();

        activeCanvas.Add(storeController);
        activeCanvasGroup.Add(storeControllerCanvasGroup);

        StartCoroutine(FadeInUI(activeCanvas, activeCanvasGroup, fadeInTimerLength, null));
    }

    /// <summary>
    /// End of a start-menu fade-in. It shows the banner, starts waiting to reset the store, unlocks
    /// the buttons, checks for a shake and resets the game.
    /// </summary>
    void OnStartMenuFadeIn()
    {
        NativeMobileManager.sharedInstance.ShowBanner();

        StartCoroutine(WaitForStoreControler());
        
        Button[] buttons = startButton.GetComponentsInChildren<Button>();
        foreach (Button thisButton in buttons)
        {
            thisButton.interactable = true;
        }

        buttons = mainMenu.GetComponentsInChildren<Button>();
        foreach (Button thisButton in buttons)
        {
            thisButton.interactable = true;
        }
        
        MainMenuManager.sharedInstance.CheckForShake();
		HelperMethods.ResetGame ();
    }

    /// <summary>
    /// Polls once per frame until StoreController.sharedInstance exists, then resets the store. An
    /// inactive store object is activated just for ResetStore and deactivated again; an active one
    /// is reset in place.
    /// </summary>
    IEnumerator WaitForStoreControler()
    {
        while (StoreController.sharedInstance == null)
        {
            yield return null;
        }

        if (!StoreController.sharedInstance.gameObject.activeInHierarchy)
        {
            StoreController.sharedInstance.gameObject.SetActive(true);
            StoreController.sharedInstance.ResetStore();
            StoreController.sharedInstance.gameObject.SetActive(false);
        }
        else
        {
            StoreController.sharedInstance.ResetStore();
        }
    }

    /// <summary>
    /// End of the game-over fade-in. It shows at most one prompt: the rate-game prompt when due,
    /// otherwise an interstitial when GameManager asks for one. It then disables scenarios and
    /// unlocks the buttons that FadeEnableGameOverMenu locked.
    /// </summary>
    void OnGameOverFadeIn()
    {
        NativeMobileManager.sharedInstance.ShowBanner();

        if (NativeMobileManager.sharedInstance.ShowRateGameOnDeath())
        {
            NativeMobileManager.sharedInstance.ShowRateGame();
        }
        else if (GameManager.sharedInstance.ShowAdOnDeath())
        {
			NativeMobileManager.sharedInstance.ShowInterstitial ();
        }

        ScenarioSpawner.sharedInstance.DisableScenarios();
        // Enable Buttons after transitioning
        Button[] buttons = gameOver.GetComponentsInChildren<Button>();
        foreach (Button thisButton in buttons)
        {
            thisButton.enabled = true;
        }

        buttons = mainMenu.GetComponentsInChildren<Button>();
        foreach (Button thisButton in buttons)
        {
            thisButton.interactable = true;
        }

        MainMenuManager.sharedInstance.CheckForShake();
    }

    #endregion
    
    #region ResetCanvases

    /// <summary>
    /// Resets the in-game UI, and its timer when resetTimer is true, even while it is inactive. It
    /// activates the object for the calls and restores its previous state. It does nothing until an
    /// InGameUI instance exists.
    /// </summary>
    private void ResetInGameUI(bool resetTimer)
    {
        if (InGameUI.sharedInstance != null)
        {
            bool wasActive = InGameUI.sharedInstance.gameObject.activeInHierarchy;
            InGameUI.sharedInstance.gameObject.SetActive(true);
            InGameUI.sharedInstance.ResetInGameUI();
            if (resetTimer)
            {
                InGameUI.sharedInstance.ResetGameTimer();
            }

            if (!wasActive)
            {
                InGameUI.sharedInstance.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Resets continues on the game-over menu, activating it only for the call when it is inactive.
    /// It does nothing if there is no instance yet.
    /// </summary>
    private void ResetGameOverUI()
    {
        if (GameOverMenu.sharedInstance != null)
        {
            if (GameOverMenu.sharedInstance.gameObject.activeInHierarchy)
            {
                GameOverMenu.sharedInstance.ResetContinues();
            }
            else
            {
                GameOverMenu.sharedInstance.gameObject.SetActive(true);
                GameOverMenu.sharedInstance.ResetContinues();
                GameOverMenu.sharedInstance.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds the first screen. DisableAllCanvases(false) switches the Canvas components off but
    /// leaves the game-over, in-game, store and countdown objects active so their scripts can set
    /// up. The main menu and start button are then shown with their buttons locked.
    /// </summary>
    private void StartUpUI()
    {
        DisableAllCanvases(false);
        // Started from Awake; the coroutine runs up to its first yield before the next line
        // executes.
        StartCoroutine(WaitForAllCanvasesLoaded());

        // Now Turns on MainMenu and Start button
        mainMenu.gameObject.SetActive(true);
        startButton.gameObject.SetActive(true);
        mainMenu.enabled = true;
        startButton.enabled = true;
        // Disable Buttons while transitioning
        Button[] buttons = startButton.GetComponentsInChildren<Button>();
        foreach (Button thisButton in buttons)
        {
            thisButton.interactable = false;
        }

        buttons = mainMenu.GetComponentsInChildren<Button>();
        foreach (Button thisButton in buttons)
        {
            thisButton.interactable = false;
        }

        MainMenuManager.sharedInstance.CheckForShake();
        // Both share icons are looked up by child name under Share. The Android icon is shown and
        // the iOS icon hidden.
        Image Android_icon = null;
        Image IOS_icon = null;

        GameObject go = HelperMethods.FindChildObjectWithName(mainMenu.gameObject, "Share");
        if (go != null)
        {
            GameObject iconObject = HelperMethods.FindChildObjectWithName(go, "Android_Share");
            if (iconObject != null)
            {
                Android_icon = iconObject.GetComponent<Image>();
            }

            iconObject = HelperMethods.FindChildObjectWithName(go, "IOS_Share");
            if(iconObject != null)
            {
                IOS_icon = iconObject.GetComponent<Image>();
            }
        }

        Android_icon.enabled = true;
        IOS_icon.enabled = false;
    }

    /// <summary>
    /// Switches off the Canvas component of twelve canvases and deactivates the main-menu, start,
    /// continue, paused, error and spinner objects. With disableGameObject true, it also
    /// deactivates the countdown, game-over, in-game and store objects. Coins-for-ad, settings and
    /// star-particle objects stay active with only their Canvas off.
    /// </summary>
    private void DisableAllCanvases(bool disableGameObject = true)
    {
        mainMenu.enabled = false;
        gameOver.enabled = false;
        startButton.enabled = false;
        inGame.enabled = false;
        continueButton.enabled = false;
        countDownScreen.enabled = false;
        pausedScreen.enabled = false;
        storeController.enabled = false;
        errorScreen.enabled = false;
        coinsForAd.enabled = false;
        settingsScreen.enabled = false;
        starParticleSystemScreen.enabled = false;

        mainMenu.gameObject.SetActive(false);
        startButton.gameObject.SetActive(false);
        continueButton.gameObject.SetActive(false);
        pausedScreen.gameObject.SetActive(false);
        errorScreen.gameObject.SetActive(false);
        loadingSpinnerCanvas.gameObject.SetActive(false);

        if (disableGameObject)
        {
            countDownScreen.gameObject.SetActive(false);
            gameOver.gameObject.SetActive(false);
            inGame.gameObject.SetActive(false);
            storeController.gameObject.SetActive(false);
        }
    }

    #endregion

    #region Initialization

   /// <summary>
   /// Waits frame by frame until all four screens report allDataSet in the same frame, deactivating
   /// each ready screen's object as it goes. The counter restarts at 4 every frame; with three
   /// ready it ends at 1, and the loop yields for another frame.
   /// </summary>
   IEnumerator WaitForAllCanvasesLoaded()
    {
        while (true)
        {
            int canvasesLeftToInit = 4;
            if ((GameOverMenu.sharedInstance != null) && GameOverMenu.sharedInstance.allDataSet)
            {
                if (gameOver.gameObject.activeInHierarchy)
                {
                    gameOver.gameObject.SetActive(false);
                }

                canvasesLeftToInit--;
            }
            if ((InGameUI.sharedInstance != null) && InGameUI.sharedInstance.allDataSet)
            {
                if (inGame.gameObject.activeInHierarchy)
                {
                    inGame.gameObject.SetActive(false);
                }

                canvasesLeftToInit--;
            }
            if ((StoreController.sharedInstance != null) && StoreController.sharedInstance.allDataSet)
            {
                if (storeController.gameObject.activeInHierarchy)
                {
                    storeController.gameObject.SetActive(false);
                }

                canvasesLeftToInit--;
            }
            if ((CountDownScreen.sharedInstance != null) && CountDownScreen.sharedInstance.allDataSet)
            {
                if (countDownScreen.gameObject.activeInHierarchy)
                {
                    countDownScreen.gameObject.SetActive(false);
                }

                canvasesLeftToInit--;
            }

            if (canvasesLeftToInit == 0)
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Finds each canvas by exact child name under this object and caches the CanvasGroup of each
    /// one that gets faded. The names must match the scene hierarchy.
    /// </summary>
    private void GetUICanvases()
    {
        mainMenu = HelperMethods.FindChildObjectWithName(gameObject, "MainMenu").GetComponent<Canvas>();
        mainMenuCanvasGroup = mainMenu.GetComponent<CanvasGroup>();
        gameOver = HelperMethods.FindChildObjectWithName(gameObject, "GameOverUI").GetComponent<Canvas>();
        gameOverCanvasGroup = gameOver.GetComponent<CanvasGroup>();
        startButton = HelperMethods.FindChildObjectWithName(gameObject, "StartButton").GetComponent<Canvas>();
        startButtonCanvasGroup = startButton.GetComponent<CanvasGroup>();
        inGame = HelperMethods.FindChildObjectWithName(gameObject, "InGame").GetComponent<Canvas>();
        continueButton = HelperMethods.FindChildObjectWithName(gameObject, "ContinueButton").GetComponent<Canvas>();
        countDownScreen = HelperMethods.FindChildObjectWithName(gameObject, "CountDownScreen").GetComponent<Canvas>();
        // countDown is the CountDownScreen script on the same object as countDownScreen.
        countDown = countDownScreen.GetComponent<CountDownScreen>();
        pausedScreen = HelperMethods.FindChildObjectWithName(gameObject, "PausedScreen").GetComponent<Canvas>();
        storeController = HelperMethods.FindChildObjectWithName(gameObject, "Store Screen").GetComponent<Canvas>();
        storeControllerCanvasGroup = storeController.GetComponent<CanvasGroup>();
        errorScreen = HelperMethods.FindChildObjectWithName(gameObject, "ErrorScreen").GetComponent<Canvas>();
        coinsForAd = HelperMethods.FindChildObjectWithName(gameObject, "CoinsForAdScreen").GetComponent<Canvas>();
        coinsForAdCanvasGroup = coinsForAd.GetComponent<CanvasGroup>();
        settingsScreen = HelperMethods.FindChildObjectWithName(gameObject, "Settings Screen").GetComponent<Canvas>();
        settingScreenCanvasGroup = settingsScreen.GetComponent<CanvasGroup>();
        starParticleSystemScreen = HelperMethods.FindChildObjectWithName(gameObject, "StarParticleSpawnerScreen").GetComponent<Canvas>();
        loadingSpinnerCanvas = HelperMethods.FindChildObjectWithName(gameObject, "LoadingSpinner").GetComponent<Canvas>();
    }

    #endregion

    #region FadeFunctions

    /// <summary>
    /// Sets every group's alpha to 0 before enabling and activating the canvases, so nothing shows
    /// at full opacity. Each frame it sets alpha to elapsed time over length, then invokes the
    /// callback. With length 1.25 at 60 fps, alpha is about 0.5 after 38 frames, and the loop ends
    /// after about 75.
    /// </summary>
    IEnumerator FadeInUI(ArrayList canvases, ArrayList canvasGroups, float fadeInTimerLength, FadeCallback callback = null)
    {
        float fadeInTimer = 0;

        foreach (CanvasGroup thisCanvasGroup in canvasGroups)
        {
            thisCanvasGroup.alpha = 0;
        }

        foreach (Canvas thisCanvas in canvases)
        {
            thisCanvas.enabled = true;
            thisCanvas.gameObject.SetActive(true);
        }

        while (fadeInTimer < fadeInTimerLength)
        {
            fadeInTimer += Time.deltaTime;
            float alphaPercent = fadeInTimer / fadeInTimerLength;
            foreach (CanvasGroup thisCanvasGroup in canvasGroups)
            {
                thisCanvasGroup.alpha = alphaPercent;
            }

            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Lowers alpha from 1 over the given length; the last frame can compute a value below zero
    /// before the loop exits. It then disables and deactivates the canvases and puts alpha back to
    /// 1, so a later unfaded show is opaque. Finally it invokes the callback.
    /// </summary>
    IEnumerator FadeOutUI(ArrayList canvases, ArrayList canvasGroups, float fadeOutTimerLength, FadeCallback callback = null)
    {
        float fadeOutTimer = fadeOutTimerLength;

        while (fadeOutTimer > 0)
        {
            fadeOutTimer -= Time.deltaTime;
            float alphaPercent = fadeOutTimer / fadeOutTimerLength;
            foreach (CanvasGroup thisCanvasGroup in canvasGroups)
            {
                thisCanvasGroup.alpha = alphaPercent;
            }

            yield return null;
        }

        foreach (Canvas thisCanvas in canvases)
        {
            thisCanvas.enabled = false;
            thisCanvas.gameObject.SetActive(false);
        }
        foreach (CanvasGroup thisCanvasGroup in canvasGroups)
        {
            thisCanvasGroup.alpha = 1;
        }

        if (callback != null)
        {
            callback();
        }
    }

    #endregion

    #region UnityCallbacks

    /// <summary>
    /// The callbacks and canvas lookups must be in place before StartUpUI, which uses the canvases
    /// and starts the load-wait coroutine.
    /// </summary>
    void Awake()
    {
        sharedInstance = this;
        menuBackground = HelperMethods.FindObjectWithName("MenuBG").GetComponent<MenuBackground>();

        startMenuFadeInCallback = new FadeCallback(OnStartMenuFadeIn);
        gameOverFadeInCallback = new FadeCallback(OnGameOverFadeIn);
        startMenuFadeOutCallback = new FadeCallback(OnStartMenuFadeOut);
        startMenuFadeOutStoreFadeInCallback = new FadeCallback(OnStartMenuFadeOutStartStoreFadeIn);
        // Callbacks can point at public fade methods too; this is how store-out chains into
        // start-menu-in, and menu-out into settings-in.
        storeFadeOutCallback = new FadeCallback(FadeEnableStartMenuWithoutBackground);
        fadeIntoSettingsCallback = new FadeCallback(FadeEnableSettingsWithoutBackground);
        onFadeIntoSettings = new FadeCallback(OnSettingsFadeIn);


        GetUICanvases();
        StartUpUI();
    }

    #region OnCallbacks

    /// <summary>
    /// Forwards to OnStartGame, which has an empty body.
    /// </summary>
    void OnResumeWithVelocity()
    {
        OnStartGame();
    }

    void OnStartGame()
    {
    }

    void OnContinueButtonPressed()
    {
    }

    void OnGameOver()
    {
    }

    /// <summary>
    /// Shows the paused screen by activating its object and enabling its Canvas.
    /// </summary>
    void OnPauseGame()
    {
        pausedScreen.gameObject.SetActive(true);
        pausedScreen.enabled = true;
    }

    void OnResetGame()
    {
    }

    #endregion

    #endregion
}
