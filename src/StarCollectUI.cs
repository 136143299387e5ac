/*
 * Keeps a pool of five hidden UI stars on this canvas and, when asked, starts the first idle one
 * flying from a world object's screen spot to the MoveStarToPoint child. Awake fills the pool and
 * sets sharedInstance, so it must run before any MoveStarToPosition call.
 */
using UnityEngine;
using System.Collections;

public class StarCollectUI : MonoBehaviour {

    public static StarCollectUI sharedInstance = null;

    GameObject moveStarToPoint;
    RectTransform canvasRectTransform;
    ArrayList coins;

    public void MoveStarToPosition(GameObject worldStar)
    {
        Vector2 relativePosition1 = Camera.main.WorldToViewportPoint(worldStar.transform.position);
        // Viewport coordinates run 0 to 1 from the bottom-left, so scaling by the canvas size and
        // subtracting half centers them. For a 1080 by 1920 canvas, viewport (0.5, 0.25) becomes
        // (0, -480).
        Vector2 pos = new Vector2((relativePosition1.x * canvasRectTransform.sizeDelta.x) - (canvasRectTransform.sizeDelta.x * 0.5f), (relativePosition1.y * canvasRectTransform.sizeDelta.y - (canvasRectTransform.sizeDelta.y * 0.5f)));

        foreach (UiStar uiStar in coins)
        {
            if (!uiStar.starEnabled)
            {
                uiStar.SetStartLocation(pos, moveStarToPoint.transform.localPosition, false, false, true);
                break;
            }
        }
    }

    void Awake()
    {
        sharedInstance = this;

        moveStarToPoint = HelperMethods.FindChildObjectWithName(this.gameObject, "MoveStarToPoint");
        canvasRectTransform = GetComponent<RectTransform>();
        GetComponent<Canvas>().enabled = true;
        GameObject go = null;
        coins = new ArrayList();

        for(int i = 0; i < 5; i++)
        {
            go = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Menu Objects/MenuStar"));
            UiStar uiStar = go.GetComponent<UiStar>();
            uiStar.gameObject.transform.SetParent(transform, false);
            uiStar.gameObject.SetActive(false);
            coins.Add(uiStar);
        }
    }
}
