/*
 * Shows a loading canvas with a progress bar, kept across scenes, while a scene loads in the
 * background. LoadAsync enables the canvas and starts the coroutine, which begins the load with
 * activation held back. Update waits waitTimer (1 s) before allowing activation. Until then it
 * fills the bar by elapsed time until the bar reaches half, and after that by load progress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;


public class LoadScenes : MonoBehaviour {
	public static LoadScenes sharedInstance;

	private Canvas canvas;

	private Slider loadingBar;

	private AsyncOperation async;

	private bool loading;

	private float timer;
	private float waitTimer;

	void Awake () {
		// The object survives the scene switch, so the coroutine and Update can finish the load
		// and hide the canvas.
		DontDestroyOnLoad(gameObject);

		canvas = gameObject.GetComponent<Canvas>();

		loadingBar = HelperMethods.FindChildObjectWithName(gameObject, "Slider").GetComponent<Slider>();

		sharedInstance = this;

		loading = false;
		timer = 0;
		waitTimer = 1;
	}

	public void LoadAsync(int level){
		canvas.enabled = true;

		StartCoroutine(LoadLevelWithBar(level));
	}

	IEnumerator LoadLevelWithBar(int level){

		async = SceneManager.LoadSceneAsync(level);
		// While activation is held, progress stops short of 1 and isDone stays false. The loop
		// therefore runs until Update allows activation.
		async.allowSceneActivation = false;

		loading = true;

		while(!async.isDone){
			if (loadingBar != null){
				loadingBar.value = async.progress;
			}
			yield return null;
		}

		if (async.isDone){
			canvas.enabled = false;
		}
	}

	void Update(){
		if (loading){
			timer += Time.deltaTime;

			if (timer >= waitTimer){
				if (async != null){
					async.allowSceneActivation = true;
					loading = false;
					timer = 0;
				}
			}
			else{
				if (loadingBar != null && loadingBar.value >= 0.5f){
					if (async != null){
						if (loadingBar.value < async.progress){
							loadingBar.value = async.progress;
						}
					}
				}
				else{
					if (loadingBar != null){
						loadingBar.value = timer/waitTimer;
					}
				}
			}
		}
		else{
			if (async != null){
				if (loadingBar.value < async.progress){
					loadingBar.value = async.progress;
				}
			}
		}
	}
}
