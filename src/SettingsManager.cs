/*
 * Handles the settings panel's buttons and keeps its sound icon in step with the muted setting.
 * Awake finds the on and off icons, removes the Restore Purchases child and starts a coroutine.
 * The coroutine waits for GameManager to exist and load its data, shows the icon that matches
 * soundMuted, then deactivates the panel. Each tap handler except the sound toggle and DEBUG plays
 * the button sound and hands off to the UI, game, native mobile or sound manager.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class SettingsManager : MonoBehaviour {
	private Image soundOnImage;
	private Image soundOffImage;

	void Awake(){
		GameObject gui = HelperMethods.FindChildObjectWithName(gameObject, "Sound OnOff Holder");
		gui = HelperMethods.FindChildObjectWithName(gui, "Mute Icon");

		soundOnImage = HelperMethods.FindChildObjectWithName(gui, "SoundOn").GetComponent<Image>();
		soundOffImage = HelperMethods.FindChildObjectWithName(gui, "SoundOff").GetComponent<Image>();

		Destroy(HelperMethods.FindChildObjectWithName(gameObject, "Restore Purchases"));

		StartCoroutine(WaitForGameManager());
	}

	public void DEBUG(){
		GameManager.sharedInstance.AddCoins(1000);
	}

	public void BackButtonTapped(){
		SoundManager.sharedInstance.PlayButtonTapped();
		UiManager.sharedInstance.FadeDisableStoreIntoStartMenu();
	}

	public void ResetTutorialButtonTapped(){
		SoundManager.sharedInstance.PlayButtonTapped();
		HelperMethods.ResetGame();
		GameManager.sharedInstance.ReplayTutorial();
	}

	public void RestorePurchasesButtonTapped(){
		SoundManager.sharedInstance.PlayButtonTapped();
		NativeMobileManager.sharedInstance.RestorePurchases();
	}

	public void RateGameButtonTapped(){
		SoundManager.sharedInstance.PlayButtonTapped();
		NativeMobileManager.sharedInstance.ShowRateGame();
	}

	public void SoundOnOffButtonTapped(){
		// The icons are chosen from soundMuted as read before MuteButtonTapped runs, so they show
		// the opposite of the current state.
		if (!GameManager.sharedInstance.soundMuted){
			soundOnImage.gameObject.SetActive(false);
			soundOffImage.gameObject.SetActive(true);
		}
		else{
			soundOnImage.gameObject.SetActive(true);
			soundOffImage.gameObject.SetActive(false);
		}

		SoundManager.sharedInstance.MuteButtonTapped();
	}

	private void SetMute(){
		bool muted = GameManager.sharedInstance.soundMuted;

		soundOnImage.gameObject.SetActive(!muted);
		soundOffImage.gameObject.SetActive(muted);
	}

	private IEnumerator WaitForGameManager(){
		while (GameManager.sharedInstance == null){ yield return null; }
		while (!GameManager.sharedInstance.dataLoaded){ yield return null; }

		SetMute();

		// The panel must start active so that Awake and this coroutine run. It is hidden only
		// after its icon is set.
		gameObject.SetActive(false);
	}
}
