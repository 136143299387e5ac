/*
 * Shows an error message by fading its canvas group in over 1.5 s, holding it for 0.5 s, then
 * fading out over 1.5 s and hiding the object. The stages are chained through delegates built in
 * Awake: each coroutine calls the next stage's callback when it ends, so AdNotPlayedError only has
 * to start the first fade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ErrorMessageManager : MonoBehaviour
{
    private delegate void Callback();

    Canvas canvas;
    public static ErrorMessageManager sharedInstance = null;

    CanvasGroup canvasGroup;
    Text errorText;

    Callback fadeInCompletedCallback;
    Callback holdErrorCompletedCallback;
    Callback fadeOutCompletedCallback;

    /// <summary>
    /// Alpha is set to 0 before the canvas is enabled, so the text appears through the fade rather
    /// than at full opacity.
    /// </summary>
    public void AdNotPlayedError()
    {
        errorText.text = "Sorry. \nAn ad could not be show";

        canvasGroup.alpha = 0.0f;
        canvas.enabled = true;
        StartCoroutine(FadeIn(1.5f));
    }

    void FadeInCompleted()
    {
        StartCoroutine(HoldError(0.5f, holdErrorCompletedCallback));
    }

    void HoldErrorCompleted()
    {
        StartCoroutine(FadeOut(1.5f));
    }

    void FadeOutCompleted()
    {
        canvasGroup.alpha = 0;
        canvas.enabled = false;
        this.gameObject.SetActive(false);
    }

    IEnumerator FadeIn(float duration)
    {
        yield return StartCoroutine(Fade(canvasGroup, duration, 0, 1, fadeInCompletedCallback));
    }

    IEnumerator FadeOut(float duration)
    {
        yield return StartCoroutine(Fade(canvasGroup, duration, 1, 0, fadeOutCompletedCallback));
    }

    /// <summary>
    /// Measures with Time.time, so it waits in game time, and the callback runs on the first frame
    /// after duration has passed.
    /// </summary>
    IEnumerator HoldError(float duration, Callback callback = null)
    {
        float start = Time.time;
        float elapsed = 0;

        while (elapsed < duration)
        {
            elapsed = Time.time - start;
            yield return null;
        }

        if (callback != null)
            callback();
    }

    /// <summary>
    /// Clamping the normalised time means the last frame lands exactly on endValue even if it
    /// overshoots. For example, 0.75 s into a 1.5 s fade from 0 to 1 gives alpha 0.5.
    /// </summary>
    IEnumerator Fade(CanvasGroup canvasGroup, float duration, float startValue, float endValue, Callback callback = null)
    {
        float start = Time.time;
        float elapsed = 0;

        while (elapsed < duration)
        {
            elapsed = Time.time - start;
            float normalisedTime = Mathf.Clamp(elapsed / duration, 0.0f, 1.0f);
            canvasGroup.alpha = Mathf.Lerp(startValue, endValue, normalisedTime);
            yield return null;
        }

        if (callback != null)
            callback();
    }

    void Awake()
    {
        sharedInstance = this;
        canvas = GetComponent<Canvas>();
        canvasGroup = GetComponent<CanvasGroup>();

        // The text is taken from under the first child Image found on the canvas.
        GameObject tempObj = canvas.gameObject.GetComponentInChildren<Image>().gameObject;
        if (tempObj != null)
        {
            errorText = tempObj.GetComponentInChildren<Text>();
        }

        // The delegates are built once here and reused for every message.
        fadeInCompletedCallback = new Callback(FadeInCompleted);
        holdErrorCompletedCallback = new Callback(HoldErrorCompleted);
        fadeOutCompletedCallback = new Callback(FadeOutCompleted);
    }

    void Update()
    {
    }
}
