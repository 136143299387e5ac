/*
 * Shakes the main menu's Store button when fewer than 5 ships are purchased and at least 100 coins
 * are held. CheckForShake defers through WaitForGameManager until GameManager has loaded its data
 * and StoreController exists, then calls itself again. ShakeStoreButton loops endlessly,
 * alternating a wobble of at least 0.3 s with a 0.7 s pause, and replays a star particle effect
 * each time a wobble starts.
 */
using UnityEngine;
using System.Collections;

public class MainMenuManager : MonoBehaviour {
	public static MainMenuManager sharedInstance = null;

	private GameObject storeButton;
	private GameObject menuStarPE;
	private Canvas starPeCanvas;

	void Awake(){
		sharedInstance = this;

		storeButton = HelperMethods.FindChildObjectWithName(gameObject, "Store");

		starPeCanvas = HelperMethods.FindObjectWithName("StarParticleSpawnerScreen").GetComponent<Canvas>();

		menuStarPE = HelperMethods.FindChildObjectWithName(starPeCanvas.gameObject, "StoreStarSpawner");
		menuStarPE.SetActive(false);
	}

	public void CheckForShake(){
		bool shake = false;

		if (GameManager.sharedInstance == null || StoreController.sharedInstance == null){
			// Each call while managers are missing starts another waiter. Each waiter later
			// re-enters CheckForShake, and that call stops all coroutines.
			StartCoroutine(WaitForGameManager());
		}
		else{
			// Stopping first keeps repeat checks from stacking several shake loops, and ends the
			// shake once nothing is affordable.
			StopAllCoroutines();
			storeButton.transform.rotation = Quaternion.identity;
			if (StoreController.sharedInstance.shipsPurchased < 5){
				if (GameManager.sharedInstance.collectedCoins >= 100){
					shake = true;
				}

				if (shake && gameObject.activeInHierarchy){
					StartCoroutine(ShakeStoreButton());
				}
			}
		}
	}
	
	IEnumerator WaitForGameManager(){
		while (GameManager.sharedInstance == null){ yield return null; }
		while (!GameManager.sharedInstance.dataLoaded){ yield return null; }

		while (StoreController.sharedInstance == null){ yield return null; }

		CheckForShake();
	}

	IEnumerator ShakeStoreButton(){
		// An inactive object waits one frame only, then carries on regardless.
		if (!gameObject.activeInHierarchy){ yield return null; }

		float timer = 0;

		float shakeFor = 0.3f;
		float waitFor = 0.7f; 

		float scaler = 7.5f;

		bool shake = true;

		while (true){
			timer += Time.deltaTime;

			if (shake){
				// The tilt is sin(timer/0.05) × 7.5 degrees. After 0.3 s the wobble ends on the
				// first frame where the tilt is at most 0.02, so it can stop level or tilted the
				// other way.
				float phase = Mathf.Sin(timer/0.05f);
				float rotate = phase * scaler;

				storeButton.transform.rotation = Quaternion.Euler(0,0,rotate);
				if (timer >= shakeFor){
					if (rotate <= .02 || rotate <= -.02){
						timer = 0;
						shake = false;
					}
				}
			}
			else{
				if (timer >= waitFor){
					timer = 0;
					shake = true;

					if (!starPeCanvas.enabled){
						starPeCanvas.enabled = true;
					}

					if (menuStarPE != null){
						// Turning the object off and back on restarts its particle effect.
						menuStarPE.SetActive(false);
						menuStarPE.SetActive(true);
					}
				}
			}
			yield return null;
		}
	}
}
