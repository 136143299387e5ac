/*
 * Plays the startup splash. The icon fades in over 1.5 s and holds for 1 s, then the whole canvas
 * fades out over 0.5 s through its CanvasGroup, and GameManager is told the splash is over.
 * FadeInIcon starts the single coroutine that runs the sequence. fadeState picks each frame's
 * step, and every stage reuses timer and maxTimer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SplashScreen : MonoBehaviour {
	public static SplashScreen sharedInstance = null;

	public enum FadeState { fadeIn = 0, hold = 1, fadeOutImage = 2, fadeOutCanvas = 3};

	private Image icon;

	private CanvasGroup canvasGroup;
	private Canvas canvas;

	private FadeState fadeState;

	void Awake(){
		sharedInstance = this;
		icon = HelperMethods.FindChildObjectWithName(gameObject, "Icon").GetComponent<Image>();
		icon.enabled = false;

		Color newColor = icon.color;
		newColor.a = 0;
		icon.color = newColor;

		canvas = GetComponent<Canvas>();

		canvasGroup = GetComponent<CanvasGroup>();
	}
	
	public void FadeInIcon(){
		StartCoroutine(FadeInSplashScreen());
	}

	IEnumerator FadeInSplashScreen(){
		canvas.enabled = false;
		canvas.enabled = true;

		fadeState = FadeState.fadeIn;

		Color old = icon.color;
		icon.enabled = true;

		float timer = 0;
		float maxTimer = 1.5f;

		while (true){
			//1.5 seconds for logo to fade in
			if (fadeState == FadeState.fadeIn){
				timer += Time.deltaTime;
				// Example: 0.75 s into the fade gives alpha 0.5. On the frame the stage ends,
				// alpha is set to exactly 1.
				float percent = timer/maxTimer;

				if (timer >= maxTimer){
					timer = 0;
					maxTimer = 1;
					fadeState = FadeState.hold;
					percent = 1.0f;
				}

				old.a = percent;
				icon.color = old;
			}
			//hold for 1 second
			else if (fadeState == FadeState.hold){
				timer += Time.deltaTime;

				if (timer >= maxTimer){
					float fadeTime = .5f;
					maxTimer = fadeTime;
					// The timer starts full and counts down, so the CanvasGroup alpha runs from 1
					// to 0; with 0.25 s left of 0.5 it is 0.5.
					timer = fadeTime;
					fadeState = FadeState.fadeOutCanvas;
				}
			}
			else if (fadeState == FadeState.fadeOutImage){
				timer -= Time.deltaTime;
				float percent = timer/maxTimer;

				if (timer <= 0){
					float fadeTime = 0.25f;
					maxTimer = fadeTime;
					timer = fadeTime;
					percent = 0.0f;
					fadeState = FadeState.fadeOutCanvas;
				}

				old.a = percent;
				icon.color = old;
			}
			else if (fadeState == FadeState.fadeOutCanvas){
				timer -= Time.deltaTime;
				float percent = timer/maxTimer;

				bool breakLoop = false;

				if (timer <= 0){
					breakLoop = true;
					percent = 0.0f;
				}

				// Alpha is set to 0 on the last frame before the loop breaks, so the canvas ends
				// fully transparent.
				canvasGroup.alpha = percent;

				if (breakLoop){
					break;
				}
			}
			yield return null;
		}

		// Reached only after the canvas fade ends. GameManager receives the splash object itself.
		GameManager.sharedInstance.CovalentSplashOver(gameObject);
	}
}
