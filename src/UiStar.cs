/*
 * Launches a UI star from a randomized point near a start position, flies it along a quadratic
 * Bezier curve to an end position, then optionally plays a short expanding flash and reports
 * arrival. Awake hides the star and its flash and records the flash's authored alpha and scale.
 * SetStartLocation must be called after Awake, because it enables the star image and starts the
 * AnimateToPoint coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiStar : MonoBehaviour
{
    /// <summary>
    /// Set true when a flight starts and cleared only after the flash finishes.
    /// </summary>
    public bool starEnabled = false;
    Image star;
    private Image flash;
    private float flashAlpha;
    /// <summary>
    /// Replaced in Awake by the flash child's authored x scale, so the flash grows back to its
    /// scene size.
    /// </summary>
    private float flashScale = 0.6f;

    void Awake()
    {
        star = GetComponent<Image>();
        star.enabled = false;
        starEnabled = false;

        // This expects the first child to carry the flash Image.
        flash = transform.GetChild(0).GetComponent<Image>();
        flashAlpha = flash.color.a;
        flashScale = flash.transform.localScale.x;
        // A zero scale keeps the flash invisible until the animation grows it from nothing.
        flash.transform.localScale = Vector3.zero;

        flash.enabled = false;   
    }

    public void SetStartLocation(Vector3 start, Vector3 end, bool curveAtStart, bool giveCoinsForAd, bool flashAndSound)
    {
        gameObject.SetActive(true);

        // The star starts at a random spot within 125 local units of the requested start.
        Vector3 offset = Random.insideUnitCircle * 125;
        Vector3 starStart = new Vector3(start.x + offset.x, start.y + offset.y, start.z);

        transform.localPosition = starStart;
        star.enabled = true;
        starEnabled = true;

        StartCoroutine(AnimateToPoint(starStart, end, 1, curveAtStart, giveCoinsForAd, flashAndSound));
    }

    IEnumerator AnimateToPoint(Vector3 startPoint, Vector3 endPoint, float speed, bool curveAtStart, bool giveCoinsForAd, bool flashAndSound)
    {
        float ControlPointX = 0;
        float ControlPointY = 25;
        float BezierTime = 0; // Make sure this approaches or equals 1 (1 == 100%) for the object to get to its destination

        float distanceX = startPoint.x - endPoint.x;
        float distanceY = startPoint.y - endPoint.y;

        float squared = (distanceX * distanceX) + (distanceY * distanceY);
        float distance = Mathf.Sqrt(squared);

        // This turns the start-to-end vector into a unit direction.
        distanceX /= distance;
        distanceY /= distance;

        float percent = Random.Range(0.15f, 0.5f);
        float newDistance = distance * percent;

        float newX = 0;
        float newY = 0;
        // These give an offset perpendicular to the path. For example, start (0,0), end (-100,0)
        // and percent 0.2 give a direction of (1,0) and a newDistance of 20, so the control point
        // is (0,20), or (0,-20) when flipped.
        float xMultiplyer = newDistance * distanceY;
        float yMultiplyer = newDistance * distanceX;

        int sign = Random.Range(0, 100); //if sign is 50 or more the offset is flipped
        if (sign >= 50)
        {
            xMultiplyer *= -1;
            yMultiplyer *= -1;
        }

        if (curveAtStart)
        {
            newX = startPoint.x - xMultiplyer;
            newY = startPoint.y + yMultiplyer;
        }
        else
        {
            newX = endPoint.x - xMultiplyer;
            newY = endPoint.y + yMultiplyer;
        }
     
        ControlPointX = newX;
        ControlPointY = newY;

        // At speed 1 the flight takes about one second. The break skips drawing t = 1, so the last
        // drawn frame stops just short of endPoint, and z is always set to 0.
        while (BezierTime < 1)
        {
            BezierTime += Time.deltaTime * speed;
            if (BezierTime >= 1)
                break;
            float CurveX = ((1 - BezierTime) * (1 - BezierTime) * startPoint.x) +
                            2 * BezierTime * (1 - BezierTime) * ControlPointX +
                            BezierTime * BezierTime * endPoint.x;
            float CurveY = ((1 - BezierTime) * (1 - BezierTime) * startPoint.y) +
                            2 * BezierTime * (1 - BezierTime) * ControlPointY +
                            BezierTime * BezierTime * endPoint.y;

            transform.localPosition = new Vector3(CurveX, CurveY, 0);

            yield return null;
        }

        star.enabled = false;
        if (flashAndSound)
        {
            if (giveCoinsForAd)
                SoundManager.sharedInstance.PlayStarCollect();

            flash.enabled = true;

            // The flash lasts 0.15 s. Alpha rises to flashAlpha over the first 75%, then fades
            // over the remaining 0.0375 s while the scale keeps growing to flashScale.
            float timer = 0;
            float maxTimer = 0.15f;
            float maxAlphaTimer = maxTimer * 0.25f;
            float alphaTimer = maxAlphaTimer;
            while (timer < maxTimer)
            {
                timer += Time.deltaTime;
                float scaler = timer / maxTimer;

                Color color = flash.color;

                float transformScale = flashScale * scaler;
                float alphaScale = 0;
                if (scaler > 0.75)
                {
                    alphaTimer -= Time.deltaTime;
                    float fadeOutAlpha = alphaTimer / maxAlphaTimer;
                    alphaScale = flashAlpha * fadeOutAlpha;
                }
                else
                {
                    float fadeInAlpha = scaler / 0.75f;
                    alphaScale = flashAlpha * fadeInAlpha;
                }

                flash.transform.localScale = new Vector3(transformScale, transformScale, 1);
                flash.color = new Color(color.r, color.g, color.b, alphaScale);
                yield return null;
            }
            flash.enabled = false;
            flash.transform.localScale = Vector3.zero;
            starEnabled = false;

            // Arrival goes to CoinsForAd when giveCoinsForAd is true. Otherwise a coin is
            // collected only once the tutorial is completed.
            if (giveCoinsForAd)
                CoinsForAd.sharedInstance.OnStarsFinishedMoving();
            else if (GameManager.sharedInstance.tutorialCompleted)
                GameManager.sharedInstance.CollectCoin();
        }
    }
}
