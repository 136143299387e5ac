/*
 * Plays music and sound effects from child AudioSources and keeps their mute state in line with
 * GameManager. Music switches between a menu track and an in-game track. The old track fades out
 * to 0, and a callback run at the end of the fade starts the other track and fades it in up to
 * 0.6. Two flags record which track should be playing, and they are set before the fade begins.
 * The mute setting is read from GameManager only after its data has loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {

	/// <summary>
	/// Shape of the end-of-fade hook: the source that faded, plus an optional source to start next.
	/// </summary>
	private delegate void Callback(AudioSource music, AudioSource start = null);
	private Callback soundFadeOutCallback;

	public static SoundManager sharedInstance = null;

	/// <summary>
	/// Taken as muted until GetSoundMuted copies the saved value from GameManager.
	/// </summary>
	bool soundMuted = true;

	bool menuMusicPlaying = false;
	bool inGameMusicPlaying = false;

	AudioSource menuMusic;
	AudioSource inGameMusic;
	AudioSource startGameSound;
	AudioSource blackholeDeathSound;
	AudioSource explodeDeathSound;
	AudioSource starCollectedSound;
	AudioSource buttonTappedSound;
	AudioSource dashReleasedSound;
	AudioSource dashTouchedSound;
	AudioSource shopSlideSound;
	AudioSource unlockShipSound;
	AudioSource storeError;

	// Use this for initialization
	void Awake () {

		sharedInstance = this;

		menuMusic = HelperMethods.FindChildObjectWithName (this.gameObject, "MenuMusic").GetComponent<AudioSource>();
		inGameMusic = HelperMethods.FindChildObjectWithName (this.gameObject, "InGameMusic").GetComponent<AudioSource>();
		startGameSound = HelperMethods.FindChildObjectWithName (this.gameObject, "321Go").GetComponent<AudioSource>();
		blackholeDeathSound = HelperMethods.FindChildObjectWithName (this.gameObject, "BlackholeDeath").GetComponent<AudioSource>();
		explodeDeathSound = HelperMethods.FindChildObjectWithName (this.gameObject, "ExplodeDeath").GetComponent<AudioSource>();
		starCollectedSound = HelperMethods.FindChildObjectWithName (this.gameObject, "StarCollected").GetComponent<AudioSource>();
		buttonTappedSound = HelperMethods.FindChildObjectWithName (this.gameObject, "ButtonTapped").GetComponent<AudioSource>();
		dashReleasedSound = HelperMethods.FindChildObjectWithName (this.gameObject, "DashReleased").GetComponent<AudioSource>();
		dashTouchedSound = HelperMethods.FindChildObjectWithName (this.gameObject, "DashHeld").GetComponent<AudioSource>();
		shopSlideSound = HelperMethods.FindChildObjectWithName (this.gameObject, "ShopSlide").GetComponent<AudioSource>();
		unlockShipSound = HelperMethods.FindChildObjectWithName (this.gameObject, "UnlockShip").GetComponent<AudioSource>();
		storeError = HelperMethods.FindChildObjectWithName (this.gameObject, "StoreError").GetComponent<AudioSource>();

		// Must be set before any FadeOut call, because FadeOut passes this callback to Fade.
		soundFadeOutCallback = new Callback(MusicFadedOutCompleted);
		StartCoroutine (GetSoundMuted ());
	}

	public void MuteButtonTapped()
	{
		// The tap sound plays first. MuteSounds leaves it unmuted so it can finish, and
		// WaitForButtonTapped mutes it once it stops.
		PlayButtonTapped ();
		if (!soundMuted) {
			soundMuted = true;
			GameManager.sharedInstance.soundMuted = true;
			MuteSounds ();
			StartCoroutine (WaitForButtonTapped ());
		} else {
			soundMuted = false;
			GameManager.sharedInstance.soundMuted = false;
			UnMuteSound ();
		}
	}

	public void StartMenuMusic()
	{
		// The flags change before the fade starts, so a second call during a fade does nothing.
		// From the in-game track, menu music starts after a 0.5 s fade-out; from silence it starts
		// at volume 0 and fades in over 1.5 s.
		if (!menuMusicPlaying) {
			if (inGameMusicPlaying) {
				menuMusicPlaying = true;
				inGameMusicPlaying = false;
				StartCoroutine(FadeOut (inGameMusic, .5f, menuMusic));
			} else if (!inGameMusicPlaying) {
				menuMusicPlaying = true;
				menuMusic.Play ();
				menuMusic.volume = 0;
				StartCoroutine (FadeIn (menuMusic, 1.5f));
			}
		}
	}

	public void StartInGameMusic()
	{
		// Acts only when the menu track is flagged as playing; otherwise nothing starts.
		if (menuMusicPlaying) {
			menuMusicPlaying = false;
			inGameMusicPlaying = true;
			StartCoroutine (FadeOut (menuMusic, 0.5f, inGameMusic));
		}
	}

	/// <summary>
	/// Only the menu track is paused or resumed.
	/// </summary>
	public void PauseMusic()
	{
		menuMusic.Pause ();
	}

	public void UnPauseMusic()
	{
		menuMusic.UnPause();
	}

	public void PlayStartGame()
	{
		startGameSound.Play ();
	}

	public void PlayDashHeld()
	{
		dashTouchedSound.Play ();
	}

	public void PlayDashReleased()
	{
		dashReleasedSound.Play ();
	}

	public void PlayBlackhole()
	{
		blackholeDeathSound.Play ();
	}

	public void PlayExplode()
	{
		explodeDeathSound.Play ();
	}

	public void PlayStarCollect()
	{
		starCollectedSound.Play ();
	}

	public void PlayButtonTapped()
	{
		buttonTappedSound.Play ();
	}

	public void PlayShopSlide()
	{
		shopSlideSound.Play ();
	}

	public void PlayUnlockShip()
	{
		unlockShipSound.Play ();
	}

	public void PlayStoreError()
	{
		storeError.Play ();
	}

	void MuteSounds()
	{
		menuMusic.mute = true;
		inGameMusic.mute = true;
		startGameSound.mute = true;
		blackholeDeathSound.mute = true;
		explodeDeathSound.mute = true;
		starCollectedSound.mute = true;
		dashReleasedSound.mute = true;
		dashTouchedSound.mute = true;
		shopSlideSound.mute = true;
		unlockShipSound.mute = true;
		storeError.mute = true;

	}

	void UnMuteSound()
	{
		menuMusic.mute = false;
		inGameMusic.mute = false;
		startGameSound.mute = false;
		blackholeDeathSound.mute = false;
		explodeDeathSound.mute = false;
		starCollectedSound.mute = false;
		buttonTappedSound.mute = false;
		dashReleasedSound.mute = false;
		dashTouchedSound.mute = false;
		shopSlideSound.mute = false;
		unlockShipSound.mute = false;
		storeError.mute = false;

	}

	void MusicFadedOutCompleted(AudioSource music, AudioSource start = null)
	{
		music.Stop ();
		if (start != null) {
			start.Play ();
			start.volume = 0;
			StartCoroutine (FadeIn (start, 1.5f));
		}
			
	}

	public IEnumerator FadeIn(AudioSource music, float duration)
	{
		yield return StartCoroutine (Fade (music, duration, 0f, 0.6f));
	}

	public IEnumerator FadeOut(AudioSource music, float duration, AudioSource start = null)
	{

		yield return StartCoroutine (Fade (music, duration, 0.6f, 0f, soundFadeOutCallback, start));

	}

	/// <summary>
	/// Volume follows elapsed Time.time, so a fade stalls while the time scale is 0. For example,
	/// fading out over 0.5 s, at 0.25 s the normalised time is 0.5 and the volume is 0.3. The clamp
	/// makes the last frame land on the end value before the callback runs.
	/// </summary>
	IEnumerator Fade(AudioSource music, float duration, float startValue, float endValue, Callback callback = null, AudioSource startAfterFade = null)
	{
		float start = Time.time;
		float elapsed = 0f;
		while (elapsed < duration)
		{
			elapsed = Time.time - start;
			float normalisedTime = Mathf.Clamp(elapsed / duration, 0f, 1f);
			music.volume = Mathf.Lerp(startValue, endValue, normalisedTime);
			yield return null;
		}

		if (callback != null)
			callback(music, startAfterFade);
	}

	IEnumerator GetSoundMuted()
	{
		// Waits frame by frame for GameManager to exist and load its data, so the saved mute
		// setting is used and not the default.
		while (GameManager.sharedInstance == null) {
			yield return null;
		}

		while (!GameManager.sharedInstance.dataLoaded) {
			yield return null;
		}

		soundMuted = GameManager.sharedInstance.soundMuted;
		if (!soundMuted) {
			UnMuteSound ();
		} else {
			MuteSounds ();
			// MuteSounds skips the tap sound, so it is muted separately here.
			buttonTappedSound.mute = true;
		}
	}

	IEnumerator WaitForButtonTapped()
	{
		while (buttonTappedSound.isPlaying) {
			yield return null;
		}

		buttonTappedSound.mute = true;
	}

	IEnumerator DisableAfterSoundPlays(AudioSource sound)
	{
		while (sound.isPlaying) {
			yield return null;
		}

		sound.gameObject.SetActive (false);
	}

	// Update is called once per frame
	void Update () {

	}

}
