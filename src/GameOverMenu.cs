/*
 * Drives the game-over screen. Awake finds its text and button children by name, then shows the
 * finished run's time, the best time and the coin count, and decides whether the continue button
 * can be pressed. The best time comes straight from GameManager when it already exists in Awake;
 * otherwise a coroutine fetches it and the coins, then sets allDataSet. SetScore passes each new
 * best to GameManager and to SetHighScore, which also submits it to the leaderboard. ContinueUsed
 * spends continuesLeft, ResetContinues restores it to 2, and Update re-checks the button every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameOverMenu : MonoBehaviour {

	/// <summary>
	/// Set only at the end of GetHighScoreFromSave, so it stays false when Awake already finds
	/// GameManager and skips that coroutine.
	/// </summary>
	public bool allDataSet;

	public static GameOverMenu sharedInstance;

	/// <summary>
	/// Continues allowed per run. It starts at 2 and ResetContinues restores the same literal, so
	/// the two must be changed together.
	/// </summary>
	private int continuesLeft = 2;

	private Button continueButton;

	private Text thisRunText;
	private Text highScoreText;
	private Text coinsCollected;

	private Canvas canvas;

	private float score;
	private float highScore;

	/// <summary>
	/// Marks that the best time is already shown, so GetHighScoreFromSave does not set it and
	/// submit it a second time.
	/// </summary>
	private bool highScoreSet;

	void Awake () {
		sharedInstance = this;

		canvas = GetComponent<Canvas>();

		continueButton = HelperMethods.FindChildObjectWithName(gameObject, "Continue Button").GetComponent<Button>();

		GameObject obj = HelperMethods.FindChildObjectWithName(gameObject, "Score");
		obj = HelperMethods.FindChildObjectWithName(obj, "This Run");
		thisRunText = HelperMethods.FindChildObjectWithName(obj, "This Run Score").GetComponent<Text>();

		obj = HelperMethods.FindChildObjectWithName(gameObject, "Best");
		obj = HelperMethods.FindChildObjectWithName(obj, "Best Run");
		highScoreText = HelperMethods.FindChildObjectWithName(obj, "Best Run Score").GetComponent<Text>();

		obj = HelperMethods.FindChildObjectWithName(gameObject, "Star");
		coinsCollected = HelperMethods.FindChildObjectWithName(obj, "Coins").GetComponent<Text>();

		coinsCollected.text = "0";

		// The order of Awake calls between objects is not fixed, so GameManager may not exist yet
		// at this point.
		if (GameManager.sharedInstance != null){
			highScoreSet = true;
			SetHighScore(GameManager.sharedInstance.GetHighScore());
		}
		else{
			StartCoroutine(GetHighScoreFromSave());
		}
	}
	
	/// <summary>
	/// Only counts down. Passing false means the button change shows only once the canvas is
	/// hidden.
	/// </summary>
	public void ContinueUsed(){
		continuesLeft--;
		UpdateContinueButton(false);
	}

	public void ResetContinues(){
		continuesLeft = 2;
	}

	/// <summary>
	/// Only refreshes while the canvas is hidden unless forced, so the button state is frozen while
	/// the screen is showing. It becomes interactable only at 25 or more collected coins while a
	/// continue is left.
	/// </summary>
	public void UpdateContinueButton(bool updateWhenActive){
		bool update = false;
		if (!canvas.enabled || updateWhenActive){
			update = true;
		}

		if (update){
			bool interactable = false;
			if (GameManager.sharedInstance.collectedCoins >= GameManager.sharedInstance.continuePrice && continuesLeft > 0){
				interactable = true;
			}
			continueButton.interactable = interactable;
			if (!interactable){
				continueButton.enabled = true;
			}
		}
	}

	public float GetScore(){
		return score;
	}

	public float GetHighScore(){
		return highScore;
	}

	/// <summary>
	/// Takes the run time in seconds. Above 60 s it prints m:ss.s, e.g. 75.3 becomes "1:15.3"; at or
	/// below 60 it prints ss.s.
	/// </summary>
	public void SetScore(float score){
		this.score = score;
		// Hundredths, truncated: 75.37 s gives about 7537. SetHighScore scales by 1000 instead, so
		// the values sent on differ in scale.
		long convertScore = (long)(score * 100);

		if (this.score/60 > 1){
			// Rounded to tenths first, so 119.96 shows as "2:00.0", not "1:60.0".
			float shown = Mathf.Round(this.score * 10) / 10;
			int minutes = (int)(shown/60);
			float seconds = shown - minutes*60;
			thisRunText.text = minutes.ToString () + ":" + seconds.ToString ("00.0");
		}
		else{
			thisRunText.text = this.score.ToString ("00.0");
		}

		// Because the test is >=, a run that equals the best still re-sends it to GameManager and
		// the leaderboard.
		if (this.score >= highScore){
			GameManager.sharedInstance.UpdateHighScore(this.score, convertScore);
			SetHighScore(this.score);
		}
	}

	public void SetHighScore(float score){
		highScore = score;
		// Thousandths, truncated: 75.3 s gives about 75300, the value submitted to the
		// leaderboard.
		long convertScore = (long)(score * 1000);

		GameManager.sharedInstance.SubmitScoreToLeaderboard(convertScore);

		if (highScore/60 > 1){
			// Rounded to tenths first, so 119.96 shows as "2:00.0", not "1:60.0".
			float shown = Mathf.Round(highScore * 10) / 10;
			int minutes = (int)(shown/60);
			float seconds = shown - minutes*60;
			highScoreText.text = minutes.ToString () + ":" + seconds.ToString ("00.0");
		}
		else{
			highScoreText.text = highScore.ToString ("00.0");
		}
	}

	/// <summary>
	/// Forces the button refresh with true, because this may be called while the screen is visible.
	/// </summary>
	public void SetCoins(){
		coinsCollected.text = GameManager.sharedInstance.collectedCoins.ToString();
		UpdateContinueButton(true);
	}

	IEnumerator GetHighScoreFromSave(){
		// Waits one frame at most when GameManager is absent, then reads dataLoaded once. If data
		// is not loaded yet, neither the best time nor the coins are shown, but allDataSet still
		// becomes true.
		if (GameManager.sharedInstance == null){ yield return null; }
		if (GameManager.sharedInstance.dataLoaded){
			if (!highScoreSet){
				highScoreSet = true;
				SetHighScore(GameManager.sharedInstance.GetHighScore());
			}
			SetCoins();
		}
		allDataSet = true;
	}

	/// <summary>
	/// Polls every frame. Because it passes false, the refresh takes effect only while the canvas
	/// is disabled.
	/// </summary>
	void Update(){
		UpdateContinueButton(false);
	}

	#region Interface Methods

	/// <summary>
	/// Message handlers are no-ops here. The resume and game-over handlers forward to their sibling
	/// handlers.
	/// </summary>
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
