/*
 * Connects the game to native mobile services: a rate-us prompt, a share intent, leaderboards,
 * banner and interstitial ads, and in-app purchases for ad removal and two unlocks. Awake sets the
 * shared instance, wires the plugin events, and starts ads, billing and the game-service
 * connection. Purchase results from the cross-platform billing manager and from the iOS StoreKit
 * manager lead to the same GameManager unlock calls. Ads are skipped whenever GameManager reports
 * them removed. Rate-prompt state is kept here and sent back to GameManager when the dialog
 * closes.
 */
using System;
using UnityEngine;
using SA.IOSNative.StoreKit;
using SA.IOSNative.Core;
using SA.Common.Models;
using SA.Common.Pattern;

public class NativeMobileManager : MonoBehaviour {

	/// <summary>
	/// Set by the loaded event and cleared when an interstitial opens, so it shows whether a loaded
	/// ad has not yet been shown.
	/// </summary>
	public bool InterstitialLoaded;

	public static NativeMobileManager sharedInstance = null;
	private MobileNativeRateUs ratePopUp;
	/// <summary>
	/// Changed by SetRateGameState or by the dialog result; only the none and later states can lead
	/// to a prompt, and any other state returns false.
	/// </summary>
	private RateGameEnum rateGameState;
	private GoogleMobileAdBanner bottomBanner;
	private bool iapManagerInitalized;

	public void ShowRateGame()
	{
		ratePopUp.Start ();
	}

	public bool ShowRateGameOnDeath()
	{
		bool showPromptingMessage = false;

		// In the none state a high score of 48 gives 48/60 = 0.8 and passes, while 47 gives about
		// 0.78 and fails.
		if (rateGameState == RateGameEnum.none) {
			// ...if they reached their best score
			// ...and have purchased a ship
			if ((GameOverMenu.sharedInstance.GetHighScore () / 60f >= 0.8f)
				&& StoreController.sharedInstance.shipsPurchased > 0) {
				showPromptingMessage = true;
			}
			// If the user decided to wait
		} else if (rateGameState == RateGameEnum.later) {
			// After a remind-later answer the bar rises: the high score must be at least 90 (1.5 ×
			// 60) and this run's score at least 75 (1.25 × 60). The prompt also comes only when
			// the death count is a multiple of 5, such as 5, 10 or 15.
			if ((GameOverMenu.sharedInstance.GetHighScore () / 60f >= 1.5f)
				&& (GameOverMenu.sharedInstance.GetScore () / 60f >= 1.25f)
				&& GameManager.sharedInstance.deathsSinceStart % 5 == 0) {
				showPromptingMessage = true;
			}
		}
		return showPromptingMessage;
	}

	/// <summary>
	/// Sets the state without forwarding it, unlike OnRatePopUpClosed, which also pushes the new
	/// state to GameManager.
	/// </summary>
	public void SetRateGameState(RateGameEnum status)
	{
		rateGameState = status;
	}

	public void ShareGameTapped(Texture2D shareImage = null)
	{

		string Url = "https://play.google.com/store/apps/details?id=com.SoldaLio.StarCharge";
		int sdkInt = HelperMethods.GetSDKInt();

		// At SDK level 17 or higher the third share argument is an empty string; below that a
		// fixed non-empty string is passed.
		if (sdkInt >= 17)
		{
			AndroidSocialGate.StartShareIntent ("Share Game", Url, string.Empty);
		}
		else
		{
			AndroidSocialGate.StartShareIntent ("Share Game", Url, "Workaround");
		}

	}

	/// <summary>
	/// Opens the board only when already connected. A tap while connecting only logs, and a tap
	/// while disconnected or unknown starts a connection without showing anything, so a second tap
	/// is needed.
	/// </summary>
	public void ShowLeaderboards()
	{
		if(SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED) {

			SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI("High_Score");
		} else if(SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTING) {
			Debug.Log("Still connecting");
		}else if(SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.DISCONNECTED ||
			SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.UNKNOWN) {

			SA_Singleton<UM_GameServiceManager>.Instance.Connect();
		} 
	}

	public void SubmitScore(long score)
	{
		// A score sent while not connected is dropped here; results of sent scores arrive in
		// HandleActionScoreSubmitted.
		if (SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED) {
			SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore("High_Score", score);
		}
	}


	public void ShowBanner()
	{
		if (GameManager.sharedInstance.CheckAdsRemoved()) {
			return;
		} else {
			bottomBanner.Show ();
		}
	}

	public void HideBanner()
	{
		bottomBanner.Hide ();
	}

	public bool IsBannerOpen()
	{
		return bottomBanner.IsOnScreen;
	}

	public void ShowInterstitial()
	{
		if (GameManager.sharedInstance.CheckAdsRemoved()) {
			return;
		} else {
			SA_Singleton<AndroidAdMobController>.Instance.ShowInterstitialAd ();
		}

	}

	public bool IsInterstitialLoaded()
	{
		return InterstitialLoaded;
	}
		
	/// <summary>
	/// Both handlers are attached before Init, so a result raised during Init is not missed; each
	/// one detaches itself after its first call.
	/// </summary>
	public void InitIapManager()
	{
		UM_InAppPurchaseManager.OnBillingConnectFinishedAction += OnBillingConnectFinishedAction;
		UM_InAppPurchaseManager.OnPurchasesRestoreFinishedAction += OnPurchaseRestoreFinishedEvent;

		SA_Singleton<UM_InAppPurchaseManager>.Instance.Init();
	}

	public UM_InAppProduct GetNoAds()
	{
		UM_InAppProduct noAds = SA_Singleton<UM_InAppPurchaseManager>.Instance.GetProductById("NoAds");

		return noAds;
	}

	public bool GetIapManagerStatus()
	{
		return iapManagerInitalized;
	}

	public void PurchaseNoAds()
	{
		// The handler is attached for this purchase and detaches itself when the flow finishes;
		// PurchaseUpgrade works the same way.
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinishedAction;

		SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase("NoAds");
	}

	public void PurchaseUpgrade(string upgrade)
	{
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinishedAction;

		SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase(upgrade);
	}

	public bool CheckPurchaseNoAds()
	{
		return SA_Singleton<UM_InAppPurchaseManager>.Instance.IsProductPurchased("NoAds");
	}

	/// <summary>
	/// Restore goes straight to the iOS StoreKit manager. OnTransactionComplete hides the spinner
	/// shown here for each restored or failed transaction, and OnRestoreComplete reports the
	/// overall result.
	/// </summary>
	public void RestorePurchases()
	{
		UiManager.sharedInstance.EnableLoadingSpinner();

		IOSInAppPurchaseManager.OnTransactionComplete += OnTransactionComplete;
		IOSInAppPurchaseManager.OnRestoreComplete += OnRestoreComplete;

		ISN_Singleton<IOSInAppPurchaseManager>.Instance.RestorePurchases();
	}
		
	/// <summary>
	/// A result other than the three handled ones keeps the previous state, and that state is still
	/// forwarded to GameManager.
	/// </summary>
	private void OnRatePopUpClosed(MNDialogResult result) 
	{
		if (result == MNDialogResult.RATED) {
			rateGameState = RateGameEnum.rated;
		} else if (result == MNDialogResult.DECLINED) {
			rateGameState = RateGameEnum.declined;
		} else if (result == MNDialogResult.REMIND) {
			rateGameState = RateGameEnum.later;
		}

		GameManager.sharedInstance.SetRateGameState (rateGameState);
	}

	private void HandleActionScoreSubmitted (UM_LeaderboardResult result)  {

		if(result.IsSucceeded) {
			UM_Score score = result.Leaderboard.GetCurrentPlayerScore(UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL);
			Debug.Log("Score submitted, new player high score: " + score.LongScore);
		} else {
			Debug.Log("Score submission failed: " + result.Error.Code + " / " + result.Error.Description);
		}
	}

	private void OnPlayerConnected() {
		Debug.Log("Player Connected");
	}

	private void OnPlayerDisconnected() {
		Debug.Log("Player Disconnected");
	}

	/// <summary>
	/// On success, products already owned (ad removal, Shield, Blink) are applied again at startup
	/// before billing is marked ready.
	/// </summary>
	private void OnBillingConnectFinishedAction(UM_BillingConnectionResult result) {
		UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= OnBillingConnectFinishedAction;

		if(result.isSuccess) {

			bool purchased = SA_Singleton<UM_InAppPurchaseManager>.instance.IsProductPurchased("NoAds");
			if (purchased) {
				GameManager.sharedInstance.RemoveAds ();
			}

			purchased = SA_Singleton<UM_InAppPurchaseManager>.instance.IsProductPurchased("Shield");
			if (purchased) {
				GameManager.sharedInstance.UnlockShield ();
			}

			purchased = SA_Singleton<UM_InAppPurchaseManager>.instance.IsProductPurchased("Blink");
			if (purchased) {
				GameManager.sharedInstance.UnlockInvunerableDash ();
			}

			iapManagerInitalized = true;
			Debug.Log("IAP Connected");
		} else {
			iapManagerInitalized = false;
			Debug.Log("Failed to connect");

		}
	}

	/// <summary>
	/// Uses the short product ids. The loading spinner is hidden only in the success branch.
	/// </summary>
	private void OnPurchaseFlowFinishedAction(UM_PurchaseResult result) {

		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= OnPurchaseFlowFinishedAction;

		if(result.isSuccess) {
			Debug.Log("Product " + result.product.id + " purchase Success");
			if (result.product.id == "NoAds") {
				GameManager.sharedInstance.RemoveAds ();
			} else if (result.product.id == "Shield") {
				GameManager.sharedInstance.UnlockShield ();
			} else if (result.product.id == "Blink") {
				GameManager.sharedInstance.UnlockInvunerableDash ();
			}

			UiManager.sharedInstance.DisableLoadingSpinner();
		} else {
			Debug.Log("Product " + result.product.id + " purchase Failed");
		}

	}

	private void OnPurchaseRestoreFinishedEvent(UM_BaseResult result) {

		// Since we are done restoring attach to the event just once and unsubscribe after.
		UM_InAppPurchaseManager.OnPurchasesRestoreFinishedAction -= OnPurchaseRestoreFinishedEvent;

		if(result.IsSucceeded) {
			Debug.Log("Purchases restored");
			UiManager.sharedInstance.RestoreStorePurchases();

		} 
	}

	private static void OnStoreKitInitComplete(ISN_Result result) {
		IOSInAppPurchaseManager.OnStoreKitInitComplete -= OnStoreKitInitComplete;
		if(result.IsSucceeded) {
			Debug.Log("Inited successfully, Available products count: " + ISN_Singleton<IOSInAppPurchaseManager>.Instance.Products.Count);
		} else {
			Debug.Log("StoreKit Init Failed.  Error code: " + result.Error.Code + "\n" + "Error description:" + result.Error.Description);
		}
	}

	/// <summary>
	/// Matches full store identifiers, not the short ids used above. Purchased and Restored unlock
	/// in the same way, Deferred keeps the spinner because the transaction is still pending, and
	/// Failed or any other state hides it.
	/// </summary>
	private static void OnTransactionComplete(IOSStoreKitResult response) {
		Debug.Log("OnTransactionComplete: " + response.ProductIdentifier);
		Debug.Log("OnTransactionComplete: state: " + response.State);

		bool stopSpinner = true;
		switch(response.State) {

		case InAppPurchaseState.Purchased:
		case InAppPurchaseState.Restored:
			Debug.Log("Product " + response.ProductIdentifier + " purchase Success");
			if (response.ProductIdentifier == "com.soldalio.starcharge.noads") {
				GameManager.sharedInstance.RemoveAds ();
			} else if (response.ProductIdentifier == "com.soldalio.starcharge.shield") {
				GameManager.sharedInstance.UnlockShield ();
			} else if (response.ProductIdentifier == "com.soldalio.starcharge.teleport") {
				GameManager.sharedInstance.UnlockInvunerableDash ();
			}
			break;

		case InAppPurchaseState.Deferred:
			stopSpinner = false;
			break;

		case InAppPurchaseState.Failed:
			Debug.Log("Transaction failed with error, code: "+ response.Error.Code);
			Debug.Log("Transaction failed with error, description: "+ response.Error.Description);
			break;
		}

		if (stopSpinner) {
			UiManager.sharedInstance.DisableLoadingSpinner ();
		}
	}

	/// <summary>
	/// Unlocks for each item come from OnTransactionComplete; this handler only shows the overall
	/// result and refreshes the store UI.
	/// </summary>
	private static void OnRestoreComplete(IOSStoreKitRestoreResult res) {

		if(res.IsSucceeded) {
			IOSNativePopUpManager.showMessage("Success", "Restore Completed");

			UiManager.sharedInstance.RestoreStorePurchases();

		} else {
			IOSNativePopUpManager.showMessage("Error: " + res.Error.Code,  res.Error.Description);
		}
	}

	/// <summary>
	/// sharedInstance is set first. The banner is created with ShowOnLoad false so that only
	/// ShowBanner reveals it, and the first interstitial load is requested here so an ad can be
	/// ready before the first ShowInterstitial.
	/// </summary>
	void Awake () 
	{
		sharedInstance = this;
		ratePopUp = new MobileNativeRateUs("Like this game?", "Please rate to support future updates!");
		ratePopUp.OnComplete += OnRatePopUpClosed;
		ratePopUp.SetAndroidAppUrl ("https://play.google.com/store/apps/details?id=com.SoldaLio.StarCharge");

		SA_Singleton<AndroidAdMobController>.Instance.Init("YOUR_BANNER_AD_UNIT_ID", "YOUR_INTERSTITIAL_AD_UNIT_ID");
		SA_Singleton<AndroidAdMobController>.Instance.SetBannersUnitID("YOUR_BANNER_AD_UNIT_ID");
		SA_Singleton<AndroidAdMobController>.Instance.SetInterstisialsUnitID("YOUR_INTERSTITIAL_AD_UNIT_ID");
		SA_Singleton<AndroidAdMobController>.Instance.OnInterstitialLoaded += OnInterstitialLoaded;
		SA_Singleton<AndroidAdMobController>.Instance.OnInterstitialClosed += OnInterstitialClosed;
		SA_Singleton<AndroidAdMobController>.Instance.OnInterstitialFailedLoading += OnInterstitialFailedLoading;
		SA_Singleton<AndroidAdMobController>.Instance.OnInterstitialOpened += OnInterstitialOpened;

		bottomBanner = SA_Singleton<AndroidAdMobController>.Instance.CreateAdBanner(TextAnchor.LowerCenter, GADBannerSize.BANNER);
		bottomBanner.ShowOnLoad = false;
		SA_Singleton<AndroidAdMobController>.Instance.LoadInterstitialAd();

		InitIapManager ();

		UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
		UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
		UM_GameServiceManager.ActionScoreSubmitted += HandleActionScoreSubmitted;
		SA_Singleton<UM_GameServiceManager>.Instance.Connect();

	}

	private void OnInterstitialLoaded() {
		Debug.Log("Interstitial Loaded");
		InterstitialLoaded = true;
	}

	private void OnInterstitialClosed() {
		Debug.Log("Interstitial Closed");
	}

	/// <summary>
	/// A failed load is retried at once.
	/// </summary>
	private void OnInterstitialFailedLoading() {
		Debug.Log("Interstitial Failed Loading");
		ReloadInterstitial ();
	}

	/// <summary>
	/// Opening uses up the loaded ad, so the flag is cleared and the next ad is requested at once;
	/// closing an ad does not start a load.
	/// </summary>
	private void OnInterstitialOpened() {
		Debug.Log("Interstitial Opened");
		InterstitialLoaded = false;
		ReloadInterstitial ();
	}

	void ReloadInterstitial()
	{
		SA_Singleton<AndroidAdMobController>.Instance.LoadInterstitialAd();
	}
}
