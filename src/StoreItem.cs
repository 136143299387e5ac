/*
 * Represents one store entry that slides between local x positions and shows whether it is locked.
 * MoveObject snaps the item to a start x and sets a target that Update approaches at 1750 units
 * per second, and StoreController reads objectMoving to know when a slide ends. SetItemLocked
 * tints the sprite black or white. UnlockItem plays the lock child's animation, then destroys that
 * child and calls StoreController.UnlockAnimationEnded.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StoreItem : MonoBehaviour {

    public string itemName = string.Empty;
    /// <summary>
    /// Carousel neighbours, wired by StoreController.
    /// </summary>
    public StoreItem leftItem;
    public StoreItem rightItem;
    public PurchaseType purchaseType;
    public bool objectMoving;
    public bool setToMove;
    public bool itemLocked;
    public string itemDescription;
    public int itemStarPrice;
    public float itemCashPrice;

    Vector3 moveToPos = Vector3.zero;
    float speed = 1750.0f;
    Image sprite;
    Animator animationManager;

    public void SetItemLocked(bool locked)
    {
        itemLocked = locked;

        if (!itemLocked)
        {
            if (animationManager)
                Destroy(animationManager.gameObject);
            animationManager = null;

            if (sprite)
                sprite.color = Color.white;
        }
        else
        {
            if (sprite)
                sprite.color = Color.black;
        }
    }

    public void UnlockItem()
    {
        StartCoroutine(UnlockAnimation());
    }

    /// <summary>
    /// For example, MoveObject(1000, 0) places the item at x 0 and slides it to 1000, which takes
    /// about 0.57 seconds at 1750 units per second.
    /// </summary>
    public void MoveObject(float moveToX, float startX)
    {
        float yPos = transform.localPosition.y;
        float zPos = transform.localPosition.z;
        transform.localPosition = new Vector3(startX, yPos, zPos);
        moveToPos = new Vector3(moveToX, transform.localPosition.y, transform.localPosition.z);
        objectMoving = true;
    }

    IEnumerator UnlockAnimation()
    {
        itemLocked = false;
        animationManager.Play("UnlockLock");
        bool animationStarted = false;

        // Play takes effect on a later frame, so the loop first waits for the state to become
        // UnlockLock and then for it to leave. Without the flag it would end before the animation
        // began.
        while (!animationStarted || animationManager.GetCurrentAnimatorStateInfo(0).IsName("UnlockLock"))
        {
            if (animationManager.GetCurrentAnimatorStateInfo(0).IsName("UnlockLock"))
                animationStarted = true;

            yield return null;
        }

        Destroy(animationManager.gameObject);
        
        if (sprite)
            sprite.color = Color.white;

        StoreController.sharedInstance.UnlockAnimationEnded();
    }

    void Awake()
    {
        sprite = GetComponent<Image>();
        animationManager = GetComponentInChildren<Animator>();
        itemCashPrice = 0;
    }

	// Update is called once per frame
	void Update () {
        
        if (objectMoving)
        {
            Vector3 itemPos = transform.localPosition;
            transform.localPosition = Vector3.MoveTowards(itemPos, moveToPos, Time.deltaTime * speed);

            // Stops when the x values match; MoveTowards lands exactly on the target, so this ends
            // the slide.
            if (itemPos.x == moveToPos.x)
                objectMoving = false;
        }
    }
}
