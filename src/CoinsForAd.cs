/*
 * Offers the player coins for watching a video ad after some deaths, then flies a pool of star
 * icons to a target point before adding the coins. UpdateOffer decides whether to show the offer
 * and starts an endless wiggle of the holder and button. ButtonTapped pauses music and starts the
 * ad. OnAdEnd hides the offer and launches the stars, and OnStarsFinishedMoving adds coinsReceived
 * and hides the UI again. Awake builds the star pool and hides the object, so nothing shows until
 * UpdateOffer chooses to.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CoinsForAd : MonoBehaviour
{
    public static CoinsForAd sharedInstance = null;

    public bool showCoinOffer;
    public bool coinsInFlight;

    /// <summary>
    /// Coins added per watched ad. Half of it is also the number of stars pooled in Awake and
    /// launched in OnAdEnd, so 20 gives 10 stars.
    /// </summary>
    int coinsReceived = 20;
    float startingRot;

    ArrayList coins;

    //refs
    Canvas canvas;
    GameObject holder;
    GameObject button;
    GameObject moveToLoc;

    public void UpdateOffer(long coins)
    {
        showCoinOffer = false;
        coinsInFlight = false;

        // Offer when the death count is even and the player holds 20 or fewer coins, or else when
        // the death count is a multiple of 3. For example, 4 deaths with 50 coins gives no offer,
        // while 6 deaths with 50 coins passes the second test.
        bool offerCoinsToPlayer = false;
        if (GameManager.sharedInstance.deathsSinceStart % 2 == 0 && coins <= 20)
        {
            offerCoinsToPlayer = true;
        }
        else if (GameManager.sharedInstance.deathsSinceStart % 3 == 0)
        {
            offerCoinsToPlayer = true;
        }

        // Even a chosen offer is shown only when a video ad is reported available.
        if (offerCoinsToPlayer && SupersonicManager.sharedInstance.CheckVideoAvailable())
        {
            showCoinOffer = true;
        }

        if(showCoinOffer)
        {
            this.gameObject.SetActive(true);
            StartCoroutine(ShakeButton());
        }
    }

    public void ButtonTapped()
    {
        SoundManager.sharedInstance.PlayButtonTapped();
        showCoinOffer = false;
        SoundManager.sharedInstance.PauseMusic();
        SupersonicManager.sharedInstance.ShowVideoAd();
    }

    /// <summary>
    /// Hides the holder and button and starts every pooled star moving from the holder's local
    /// position to MoveToLoc. coinsInFlight stays true until UpdateOffer clears it.
    /// </summary>
    public void OnAdEnd()
    {
        coinsInFlight = true;
        SoundManager.sharedInstance.UnPauseMusic();
        canvas.enabled = false;
        canvas.enabled = true;
        holder.SetActive(false);
        button.SetActive(false);
        
        int counter = 1;
        foreach(UiStar item in coins)
        {
            Vector3 startLoc = holder.transform.localPosition;
            bool lastCoins = false;
            // With 10 stars the counter runs 1 to 10, so only the tenth star, the last one, is
            // flagged as lastCoins.
            if(counter >= coinsReceived/2)
            {
                lastCoins = true;
            }
            counter++;
            item.SetStartLocation(startLoc, moveToLoc.transform.localPosition, true, true, lastCoins);
        }
    }

    public void OnStarsFinishedMoving()
    {
        GameManager.sharedInstance.AddCoins(coinsReceived);
        canvas.enabled = false;
        this.gameObject.SetActive(false);
        holder.SetActive(true);
        button.SetActive(true);
    }

    public void DisableUI()
    {
        canvas.enabled = false;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Loops for as long as the coroutine lives, alternating 0.3 s of wiggling with 0.7 s of rest.
    /// The timer goes back to 0 at each switch.
    /// </summary>
    IEnumerator ShakeButton()
    {
        //shake the button every few seconds
        if (this.gameObject.activeInHierarchy == false)
        {
            yield return null;
        }

        float timer = 0;
        float shakeFor = 0.3f;
        float waitFor = 0.7f;
        float scaler = 9f;

        bool shake = true;
        while (true)
        {
            timer += Time.deltaTime;

            if (shake == true)
            {
                //wiggle the menu
                float phase = Mathf.Sin(timer / 0.035f); //Range is from 1 to -1

                // The sine of timer/0.035 repeats about every 0.22 s, and scaler turns it into an
                // offset of up to 9 degrees either side of startingRot.
                float newRotate = phase * scaler;
                float rotate = startingRot + newRotate;
                rotate = ConvertRotation(rotate);
                holder.transform.rotation = Quaternion.Euler(0, 0, rotate);
                button.transform.rotation = Quaternion.Euler(0, 0, rotate);

                // After shakeFor has passed, the wiggle only stops on a frame where the offset is
                // 0.02 or less, so rest begins at or below the starting angle.
                if (timer >= shakeFor)
                {
                    if (newRotate <= 0.02 || newRotate <= -0.02)
                    {
                        timer = 0;
                        shake = false;
                    }
                }
            }
            else
            {
                //Wait the off time
                if (timer >= waitFor)
                {
                    timer = 0;
                    shake = true;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Subtracts 360 above 360, and otherwise adds 360 while startingRot is under 360. For example,
    /// rot 5 with startingRot 0 becomes 365, which Quaternion.Euler treats as the same angle.
    /// </summary>
    float ConvertRotation(float rot)
    {
        if (rot > 360)
        {
            rot -= 360;
        }
        else if (startingRot < 360)
        {
            rot += 360;
        }

        return rot;
    }

    void Awake()
    {
        sharedInstance = this;
        canvas = GetComponent<Canvas>();
        holder = HelperMethods.FindChildObjectWithName(this.gameObject, "Holder");
        button = HelperMethods.FindChildObjectWithName(this.gameObject, "Button");
        moveToLoc = HelperMethods.FindChildObjectWithName(this.gameObject, "MoveToLoc");

        // The holder's z angle at load is the centre of the wiggle.
        Vector3 tempRot = holder.transform.rotation.eulerAngles;
        startingRot = tempRot.z;

        coins = new ArrayList();

        for (int counter = 0; counter < coinsReceived / 2; counter++)
        {
            // Each star is parented without keeping its world position and stays hidden until
            // OnAdEnd launches it.
            GameObject tempObj = Instantiate(Resources.Load("Prefabs/Menu Objects/MenuStar")) as GameObject;
            UiStar tempStar = tempObj.GetComponent<UiStar>();
            tempStar.gameObject.transform.SetParent(this.transform, false);
            tempStar.gameObject.SetActive(false);
            coins.Add(tempStar);
        }
        // Starts hidden, and UpdateOffer activates it only when an offer is shown.
        this.gameObject.SetActive(false);
    }

    void Update()
    {
    }
}
