/*
 * Runs the in-game HUD: a run timer shown as m:ss.s, a coin counter, turn-button images, a shield
 * charge slider and a dash button that pulses while it is fully available. Awake finds every part
 * by child name and resets it. Button presses go to the PlayerManager on the object named Player.
 * The timer counts only from OnStartGame, which starts it once the tutorial is completed, until
 * OnPauseGame or OnGameOver. On game over the elapsed time goes to GameOverMenu as the run's
 * score.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameUI : MonoBehaviour {

	public bool allDataSet;

	public static InGameUI sharedInstance = null;

	private PlayerManager player;

	private Text timerText;
	private Text coinCounterText;

	/// <summary>
	/// Seconds elapsed in the current run. Update advances it only while runTimer is true.
	/// </summary>
	public float gameTimer;
	private bool runTimer;

	private Image turnRightImage;
	private Image turnLeftImage;

	private Image dashImage;

	private Slider shieldSlider;

	private CanvasGroup dashAlpha;

	/// <summary>
	/// Not assigned anywhere in the class, so it stays 0 and ResetButtonImages sets both turn
	/// images to alpha 0.
	/// </summary>
	private float startAlpha;

	/// <summary>
	/// Seconds since the dash button last reached full alpha. It drives the yellow-white pulse in
	/// Update.
	/// </summary>
	private float timer;

	void Awake () {
		sharedInstance = this;

		player = HelperMethods.FindObjectWithName("Player").GetComponent<PlayerManager>();

		timerText = HelperMethods.FindChildObjectWithName(gameObject, "Score").GetComponent <Text>();
		timerText.text = "0:00.0";

		shieldSlider = HelperMethods.FindChildObjectWithName(gameObject, "ShieldSlider").GetComponent<Slider>();
		shieldSlider.gameObject.SetActive(false);

		GameObject obj = HelperMethods.FindChildObjectWithName(gameObject, "Star");
		// The Star container is optional. Without it coinCounterText stays null, which UpdateCoins
		// does not check.
		if (obj != null){
			coinCounterText = HelperMethods.FindChildObjectWithName(obj, "Coins").GetComponent<Text>();
		}

		obj = HelperMethods.FindChildObjectWithName(gameObject, "TurnRight");
		turnRightImage = obj.GetComponentInChildren<Image>();

		obj = HelperMethods.FindChildObjectWithName(gameObject, "TurnLeft");
		turnLeftImage = obj.GetComponentInChildren<Image>();

		obj = HelperMethods.FindChildObjectWithName(gameObject, "DashSlider");
		obj = HelperMethods.FindChildObjectWithName(obj, "DashAlpha");
		dashAlpha = obj.GetComponent<CanvasGroup>();
		
		// The button is searched for under DashAlpha, not under the whole UI.
		obj = HelperMethods.FindChildObjectWithName(obj, "Button");
		dashImage = obj.GetComponent<Image>();

		ResetButtonImages();

		gameTimer = 0;
		runTimer = false;

		allDataSet = true;
	}

	public void LeftButtonInput(bool down){
		player.LeftButtonInput(down);
	}

	public void RightButtonInput(bool down){
		player.RightButtonInput(down);
	}

	public void UpdateDashButtonAlpha(float newAlpha){
		dashAlpha.alpha = newAlpha;
		// An alpha of exactly 1 restarts the pulse timer from 0. Any other value removes the tint
		// at once.
		if (newAlpha == 1){
			timer = 0;
		}
		else{
			dashImage.color = Color.white;
		}
	}

	public void UpdateCoins(long coins){
		coinCounterText.text = coins.ToString();
	}

	public void ResetInGameUI(){
		ResetButtonImages();

		dashAlpha.alpha = 1;

		dashImage.color = Color.white;
	}

	public void ResetGameTimer(){
		gameTimer = 0;
		timerText.text = "0:00.0";
	}

	public void SetShieldSliderValue(float value){
		shieldSlider.value = value;
	}

	public void TurnOnShieldChargingSlider(){
		shieldSlider.gameObject.SetActive(true);
	}

	public void TurnOffShieldChargingSlider(){
		shieldSlider.gameObject.SetActive(false);
	}

	public void SetDashButtonTextToTeleport(){
		// Searches from DashAlpha's parent, and the first Text found there is relabelled.
		Text t = dashAlpha.transform.parent.gameObject.GetComponentInChildren<Text>();
		if (t != null){
			t.text = "Teleport";
		}
	}

	public void SetDashButtonTextToDash(){
		Text t = dashAlpha.transform.parent.gameObject.GetComponentInChildren<Text>();
		if (t != null){
			t.text = "Dash";
		}
	}

	private void ResetButtonImages(){
		// Both images take the left image's RGB; only the alpha is reset.
		Color c = turnLeftImage.color;
		turnLeftImage.color = new Color(c.r,c.g,c.b,startAlpha);
		turnRightImage.color = new Color(c.r,c.g,c.b,startAlpha);
	}

	void Update(){
		if (runTimer){
			gameTimer += Time.deltaTime;

			// Below 60 s a "0:" prefix is added by hand, e.g. 42.1 shows as "0:42.1"; 75.3 shows
			// as "1:15.3". The time is rounded to tenths first, so 59.96 shows as "1:00.0".
			float shownTimer = Mathf.Round(gameTimer * 10) / 10;
			// Uses >= 1, so exactly 60.0 shows as "1:00.0". GameOverMenu uses > 1 and shows the
			// same time as "60.0".
			if (shownTimer/60 >= 1){
				int minutes = (int)(shownTimer/60);
				float seconds = shownTimer - minutes*60;
				timerText.text = minutes.ToString () + ":" + seconds.ToString ("00.0");
			}
			else{
				timerText.text = "0:" + shownTimer.ToString ("00.0");
			}
		}

		// The blue channel is |sin(timer/0.5)|, so the button swings from yellow (1,1,0) to white
		// and back about every 1.57 s (π × 0.5).
		if (dashAlpha.alpha == 1){
			timer += Time.deltaTime;
			float phase = Mathf.Sin(timer/0.5f);
			float blueAmount = Mathf.Abs(phase);

			dashImage.color = new Color(1.0f, 1.0f,blueAmount);
		}
		else{
			dashImage.color = Color.white;
		}
	}

	#region Interface Methods

	void OnResumeWithVelocity(){ OnStartGame(); }
	void OnStartGame(){
		// Before the tutorial is completed, the timer does not start and keeps its last value.
		if (GameManager.sharedInstance.tutorialCompleted){
			runTimer = true;
		}
	}

	void OnContinueButtonPressed(){
	}
	
	/// <summary>
	/// The game-over UI must be enabled before the time is handed over, because SetScore also
	/// writes the high score.
	/// </summary>
	void OnGameOver(){
		UiManager.sharedInstance.SetGameOverUIEnabled();
		GameOverMenu.sharedInstance.SetScore(gameTimer);

		OnPauseGame();
	}

	void OnPauseGame(){
		runTimer = false;
	}
	
	/// <summary>
	/// Only the label is reset. gameTimer itself is cleared by ResetGameTimer.
	/// </summary>
	void OnResetGame(){
		timerText.text = "0:00.0";
	}
	#endregion
}
