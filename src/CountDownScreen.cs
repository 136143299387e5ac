/*
 * Plays a 3-2-1-Go countdown on its own canvas, growing each label from zero to full scale in
 * turn, then runs the follow-up steps the caller asked for. StartCountDown shows the object and
 * canvas, stores three flags and sets runCountDown. Update then steps a state machine from Ready
 * through Three, Two, One and Go. When Go reaches full size the labels are reset, and the flags
 * decide whether to tell the UI manager, spawn the first scenario and clear the tutorial replay
 * flag. The object then hides itself.
 */
using UnityEngine;
public class CountDownScreen : MonoBehaviour
{
    public static CountDownScreen sharedInstance = null;

    float maxSize = 1.0f;
    /// <summary>
    /// Scale grows by this much per second of scaled time, so with maxSize 1 each label takes about
    /// 1/2.2 ≈ 0.45 s and the whole countdown about 1.8 s.
    /// </summary>
    float speed = 2.2f;
    /// <summary>
    /// Set at the end of Awake, once all label references have been looked up.
    /// </summary>
    public bool allDataSet;

    GameObject threeText;
    GameObject twoText;
    GameObject oneText;
    GameObject goText;
    Canvas canvas;

    bool runCountDown;
    bool spawnObstacle;
    bool gameNeedsStart;
    bool setReplayingTutorial;

    CountDownState state;
    float timer;
    
    /// <summary>
    /// With the defaults, only CountDownEnded runs at the end. The tutorial steps pass false so the
    /// game is not started again.
    /// </summary>
    public void StartCountDown(bool gameNeedsStart = true, bool spawnObstacle = false, bool setReplayingTutorial = false)
    {
        SoundManager.sharedInstance.PlayStartGame();
        // The object must be active for Update to drive the countdown.
        if (this.gameObject.activeInHierarchy == false)
        {
            this.gameObject.SetActive(true);
        }
        if(canvas.enabled == false)
        {
            canvas.enabled = true;
        }

        this.gameNeedsStart = gameNeedsStart;
        this.spawnObstacle = spawnObstacle;
        this.setReplayingTutorial = setReplayingTutorial;

        runCountDown = true;
    }

    public bool IsCountDownRunning()
    {
        return runCountDown;
    }

    /// <summary>
    /// Zeroes and hides every label and clears the timer, so each run grows its labels from
    /// nothing. Called from Awake and when Go finishes.
    /// </summary>
    private void resetText()
    {
        threeText.transform.localScale = Vector3.zero;
        twoText.transform.localScale = Vector3.zero;
        oneText.transform.localScale = Vector3.zero;
        goText.transform.localScale = Vector3.zero;

        threeText.SetActive(false);
        twoText.SetActive(false);
        oneText.SetActive(false);
        goText.SetActive(false);

        timer = 0;
    }

    void Awake()
    {
        sharedInstance = this;
        canvas = GetComponent<Canvas>();
        threeText = HelperMethods.FindChildObjectWithName(this.gameObject, "Three");
        twoText = HelperMethods.FindChildObjectWithName(this.gameObject, "Two");
        oneText = HelperMethods.FindChildObjectWithName(this.gameObject, "One");
        goText = HelperMethods.FindChildObjectWithName(this.gameObject, "Go");

        state = CountDownState.Ready;
        resetText();

        allDataSet = true;
	}

	void Update()
    {
        if (runCountDown)
        {
            float pulse = 0;
            switch (state)
            {
                // Ready only shows the 3 label and moves on, and growth starts on the next frame.
                case CountDownState.Ready:
                    threeText.SetActive(true);
                    timer = 0;
                    state = CountDownState.Three;
                    break;

                case CountDownState.Three:

                    timer += Time.deltaTime * speed;
                    // With maxSize 1 the scale simply equals timer. For example, at speed 2.2 and
                    // 0.1 s elapsed the label is at 0.22.
                    pulse = timer / maxSize;
                    threeText.transform.localScale = new Vector3(pulse, pulse, 1.0f);

                    // The check uses the scale just written. Once it reaches maxSize the label is
                    // snapped to exactly maxSize and the next state starts from timer 0.
                    if(threeText.transform.localScale.x >= maxSize)
                    {
                        timer = 0;
                        threeText.transform.localScale = new Vector3(maxSize, maxSize, maxSize);
                        state = CountDownState.Two;
                    }
                    break;

                case CountDownState.Two:

                    // Each later state hides the previous label and shows its own on every frame
                    // it runs, but only its first frame changes anything.
                    threeText.SetActive(false);
                    twoText.SetActive(true);

                    timer += Time.deltaTime * speed;
                    pulse = timer / maxSize;
                    twoText.transform.localScale = new Vector3(pulse, pulse, 1.0f);

                    if (twoText.transform.localScale.x >= maxSize)
                    {
                        timer = 0;
                        twoText.transform.localScale = new Vector3(maxSize, maxSize, maxSize);
                        state = CountDownState.One;
                    }
                    break;

                case CountDownState.One:

                    twoText.SetActive(false);
                    oneText.SetActive(true);

                    timer += Time.deltaTime * speed;
                    pulse = timer / maxSize;
                    oneText.transform.localScale = new Vector3(pulse, pulse, 1.0f);

                    if (oneText.transform.localScale.x >= maxSize)
                    {
                        timer = 0;
                        oneText.transform.localScale = new Vector3(maxSize, maxSize, maxSize);
                        state = CountDownState.Go;
                    }
                    break;

                case CountDownState.Go:

                    oneText.SetActive(false);
                    goText.SetActive(true);

                    timer += Time.deltaTime * speed;
                    pulse = timer / maxSize;
                    goText.transform.localScale = new Vector3(pulse, pulse, 1.0f);

                    if (goText.transform.localScale.x >= maxSize)
                    {
                        timer = 0;
                        goText.transform.localScale = new Vector3(maxSize, maxSize, maxSize);
                        // Returning to Ready with runCountDown false leaves Update idle until the
                        // next StartCountDown.
                        state = CountDownState.Ready;
                        runCountDown = false;

                        //reset text
                        resetText();
                        
                        // The three flags set in StartCountDown choose which follow-up actions
                        // run.
                        if (gameNeedsStart)
                        {
                            UiManager.sharedInstance.CountDownEnded();
                        }

                        if(spawnObstacle)
                        {
                            GameManager.sharedInstance.SpawnFirstScenarioAfterCountdown();
                        }

                        if(setReplayingTutorial)
                        {
                            GameManager.sharedInstance.replayingTutorial = false;
                        }

                        //disable holder
                        canvas.enabled = false;
                        // Deactivating the object also stops Update until StartCountDown turns it
                        // back on.
                        this.gameObject.SetActive(false);
                    }
                    break;
            }
        }
	}
}
