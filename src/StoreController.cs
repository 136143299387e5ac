/*
 * Runs the in-game store, which switches between a Main selection screen, a Ships carousel and an
 * Upgrades carousel, tracked by storeLocation. Awake caches the UI children and waits in a
 * coroutine until GameManager has loaded its data, then SetUpStoreItems builds the items, links
 * them into left/right lists and opens Main. Arrow taps start slides on StoreItem and lock the
 * buttons; Update notices when the new currentItem stops and redraws the buttons through
 * SetUpCurrentItemValues. Star purchases go through GameManager and play StoreItem's unlock
 * animation, which calls back UnlockAnimationEnded; cash and no-ads purchases go to
 * NativeMobileManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StoreController : MonoBehaviour {

    /// <summary>
    /// Set in Awake; StoreItem uses it to report the end of its unlock animation.
    /// </summary>
    public static StoreController sharedInstance = null;
    /// <summary>
    /// Counts ships bought: saved unlocks counted during setup plus each star purchase this
    /// session. The first ship, at index 0, is never counted.
    /// </summary>
    public int shipsPurchased;
    /// <summary>
    /// Becomes true only after WaitForGameManager has built the store items; before that both item
    /// lists are empty and currentItem is null.
    /// </summary>
    public bool allDataSet;

    /// <summary>
    /// The item at the center of the active carousel. It stays null until setup, which Update
    /// checks before reading it.
    /// </summary>
    StoreItem currentItem;
    StoreLocation storeLocation;
    ArrayList shipStoreItems;
    ArrayList upgradeStoreItems;
    Text coinCounterText;
    Text unlockCostText;
    Text unlockUpgradeForStarsText;
    Text unlockUpgradeForCashText;
    Button selectButton;
    Button unlockButton;
    Button leftButton;
    Button rightButton;
    Button removeAdsButton;
    Button unlockUpgradeForCash;
    Button unlockUpgradeForStars;
    GameObject upgradesSelector;
    GameObject shipsSelector;
    GameObject alreadyUnlockedText;
    Image unlockSelectHolder;
    Image blankButton;

    /// <summary>
    /// An item at local x xCenterScreen is the visible one; items at plus or minus xOffScreen sit
    /// outside the view, so only one item of a carousel is seen at a time.
    /// </summary>
    float xCenterScreen;
    float xOffScreen = 1000.0f;
    /// <summary>
    /// Last coin total written to the counter, so Update rewrites the text only when the total
    /// changes.
    /// </summary>
    long coinCounter;
    /// <summary>
    /// False while a slide is pending. Update sets it true once the new currentItem has stopped, so
    /// the buttons are refreshed a single time per slide.
    /// </summary>
    bool setCurrentItem;

    /// <summary>
    /// Slides the carousel right: the current item goes from center to +xOffScreen while its left
    /// neighbour starts at -xOffScreen and moves to center. All four buttons stay non-interactive
    /// until Update sees the new item stop, so a second tap cannot start an overlapping slide.
    /// </summary>
    public void LeftButtonTapped()
    {
        if (currentItem.leftItem != null)
        {
            SoundManager.sharedInstance.PlayShopSlide();
            currentItem.MoveObject(1.0f * xOffScreen, xCenterScreen);
            currentItem.leftItem.MoveObject(xCenterScreen, -1.0f * xOffScreen);
            currentItem = currentItem.leftItem;
            rightButton.interactable = false;
            leftButton.interactable = false;
            selectButton.interactable = false;
            unlockButton.interactable = false;
            setCurrentItem = false;
        }
    }

    /// <summary>
    /// Mirror of LeftButtonTapped: the current item leaves toward -xOffScreen and the right
    /// neighbour enters from +xOffScreen.
    /// </summary>
    public void RightButtonTapped()
    {
        if (currentItem.rightItem != null)
        {
            SoundManager.sharedInstance.PlayShopSlide();
            currentItem.MoveObject(-1.0f * xOffScreen, xCenterScreen);
            currentItem.rightItem.MoveObject(xCenterScreen, 1.0f * xOffScreen);
            currentItem = currentItem.rightItem;
            rightButton.interactable = false;
            leftButton.interactable = false;
            selectButton.interactable = false;
            unlockButton.interactable = false;
            setCurrentItem = false;
        }
    }

    /// <summary>
    /// Applies the centered ship as the player skin. SetUpCurrentItemValues leaves the select
    /// button visible only when the centered ship is unlocked.
    /// </summary>
    public void SelectSkinTapped()
    {
        SoundManager.sharedInstance.PlayButtonTapped();
        GameManager.sharedInstance.SwapPlayerSkin(currentItem.itemName);
    }

    /// <summary>
    /// Spends stars on the centered item when the balance covers itemStarPrice; otherwise it plays
    /// the error sound and changes nothing. For example, 150 coins and a 100-star ship leave 50.
    /// </summary>
    public void UnlockSkinTapped()
    {
        if (storeLocation == StoreLocation.Ships)
        {
            int skinCost = currentItem.itemStarPrice;

            if (GameManager.sharedInstance.collectedCoins >= skinCost)
            {
                SoundManager.sharedInstance.PlayUnlockShip();
                // Coins are subtracted and the unlock saved before the animation starts, so the
                // purchase is stored even if the store closes mid-animation.
                GameManager.sharedInstance.SubtractCoins(skinCost);
                GameManager.sharedInstance.UnlockSkin(currentItem.itemName);
                GameManager.sharedInstance.SaveGameData();
                // UnlockItem clears itemLocked before its coroutine first yields, so the following
                // SetUpCurrentItemValues already shows the select button. It is then kept
                // non-interactive until UnlockAnimationEnded.
                currentItem.UnlockItem();
                SetUpCurrentItemValues();
                selectButton.interactable = false;
                shipsPurchased++;
            }
            else
            {
                SoundManager.sharedInstance.PlayStoreError();
            }
        }
        else if (storeLocation == StoreLocation.Upgrades)
        {
            int upgradeCost = currentItem.itemStarPrice;

            if (GameManager.sharedInstance.collectedCoins >= upgradeCost)
            {
                SoundManager.sharedInstance.PlayUnlockShip();
                GameManager.sharedInstance.SubtractCoins(upgradeCost);

                // Only the names Shield and Blink map to a GameManager unlock.
                if(currentItem.itemName == "Shield")
                    GameManager.sharedInstance.UnlockShield();
                else if(currentItem.itemName == "Blink")
                    GameManager.sharedInstance.UnlockInvunerableDash();

                currentItem.UnlockItem();
                GameManager.sharedInstance.SaveGameData();
                SetUpCurrentItemValues();
            }
            else
            {
                SoundManager.sharedInstance.PlayStoreError();
            }
        }
    }

    /// <summary>
    /// Starts a real-money purchase only for Shield or Blink and does not unlock the item here.
    /// IapMadeCheckForStoreUpdates is the method that plays the unlock on the centered item.
    /// </summary>
    public void UnlockUpgradeForCash()
    {
        SoundManager.sharedInstance.PlayUnlockShip();
        string upgradeName = currentItem.itemName;

        if (upgradeName == "Shield" || upgradeName == "Blink")
        {
            NativeMobileManager.sharedInstance.PurchaseUpgrade(upgradeName);
        }
    }

    /// <summary>
    /// Called by StoreItem when its unlock animation finishes. For ships it re-enables the select
    /// button that UnlockSkinTapped left disabled; for upgrades it redraws the buttons so the
    /// already-unlocked panel appears.
    /// </summary>
    public void UnlockAnimationEnded()
    {
        if (storeLocation == StoreLocation.Ships)
            selectButton.interactable = true;
        else if (storeLocation == StoreLocation.Upgrades)
        {
            SetUpCurrentItemValues();
        }
    }

    public void RemoveAdsButtonTapped()
    {
        SoundManager.sharedInstance.PlayButtonTapped();
        NativeMobileManager.sharedInstance.PurchaseNoAds();
        // The coroutine redraws the Main buttons each frame, so the remove-ads button disappears
        // once GameManager reports ads removed.
        StartCoroutine(WaitForNoAdsPurchase());
    }

    /// <summary>
    /// From Main this leaves the store. From a carousel it returns to Main and shows the banner
    /// again, since the carousel views hide it.
    /// </summary>
    public void BackButtonTapped()
    {
        SoundManager.sharedInstance.PlayButtonTapped();

        if (storeLocation == StoreLocation.Main)
        {
            UiManager.sharedInstance.FadeDisableStoreIntoStartMenu();
        }
        else if (storeLocation == StoreLocation.Ships || storeLocation == StoreLocation.Upgrades)
        {
            NativeMobileManager.sharedInstance.ShowBanner();
            SetStoreLocationToSelection();
        }
    }

    /// <summary>
    /// Opens the ship carousel. Every ship is activated, but after the last reset only index 0 is
    /// at xCenterScreen, so that item becomes currentItem and the rest wait off-screen.
    /// </summary>
    public void ChangeLocatioinToShipView()
    {
        SoundManager.sharedInstance.PlayButtonTapped();
        storeLocation = StoreLocation.Ships;
        NativeMobileManager.sharedInstance.HideBanner();

        shipsSelector.SetActive(false);
        upgradesSelector.SetActive(false);
        removeAdsButton.gameObject.SetActive(false);
        EnableDisableLeftButton(true);
        EnableDisableRightButton(true);
        selectButton.gameObject.SetActive(true);
        unlockButton.gameObject.SetActive(true);
        unlockSelectHolder.gameObject.SetActive(true);
       
        foreach (StoreItem go in shipStoreItems)
        {
            go.gameObject.SetActive(true);
        }
        currentItem = (StoreItem)shipStoreItems[0];
        SetUpCurrentItemValues();
    }

    /// <summary>
    /// Same as the ship view, but with the upgrade list and its two purchase buttons for stars and
    /// cash.
    /// </summary>
    public void ChangeLocationToUpgradesView()
    {
        SoundManager.sharedInstance.PlayButtonTapped();
        storeLocation = StoreLocation.Upgrades;
        NativeMobileManager.sharedInstance.HideBanner();
        shipsSelector.SetActive(false);
        upgradesSelector.SetActive(false);
        removeAdsButton.gameObject.SetActive(false);
        EnableDisableLeftButton(true);
        EnableDisableRightButton(true);
        unlockUpgradeForCash.gameObject.SetActive(true);
        unlockUpgradeForStars.gameObject.SetActive(true);
        unlockSelectHolder.gameObject.SetActive(true);

        foreach (StoreItem go in upgradeStoreItems)
        {
            go.gameObject.SetActive(true);
        }

        currentItem = (StoreItem)upgradeStoreItems[0];
        SetUpCurrentItemValues();
    }

    public void ResetStore()
    {
        SetStoreLocationToSelection();
    }

    /// <summary>
    /// Plays the unlock animation on the centered item, so it assumes the completed purchase
    /// belongs to the item currently shown.
    /// </summary>
    public void IapMadeCheckForStoreUpdates()
    {
        currentItem.UnlockItem();
    }

    /// <summary>
    /// Re-reads the Shield and Blink unlock flags from GameManager and applies them without
    /// animation. Items are matched by the object names set in SetUpStoreItems.
    /// </summary>
    public void RestoreStore()
    {
        foreach (StoreItem go in upgradeStoreItems)
        {
            if (go.transform.name == "Shield")
            {
                if (GameManager.sharedInstance.CheckShieldUnlocked())
                    go.SetItemLocked(false);
                else
                    go.SetItemLocked(true);
            }
            else if (go.transform.name == "Blink")
            {
                if (GameManager.sharedInstance.CheckInvunerableDashUnlocked())
                    go.SetItemLocked(false);
                else
                    go.SetItemLocked(true);
            }
        }
    }

    /// <summary>
    /// Redraws the purchase area for the current location, and every branch first hides all buttons
    /// through DisableAllButtons. A locked ship gets the unlock button with its star price and an
    /// unlocked ship gets select. A locked upgrade gets the star and cash buttons with both prices,
    /// and an unlocked upgrade gets the blank panel with the already-unlocked text. Main shows
    /// remove-ads unless ads are already removed.
    /// </summary>
    void SetUpCurrentItemValues()
    {
        if (storeLocation == StoreLocation.Ships)
        {          
            if (currentItem.itemLocked)
            {
                DisableAllButtons();
                unlockButton.gameObject.SetActive(true);
                unlockButton.interactable = true;
                unlockCostText.text = currentItem.itemStarPrice.ToString();
            }
            else
            {
                DisableAllButtons();
                selectButton.gameObject.SetActive(true);
                selectButton.interactable = true;
            }
        }
        else if (storeLocation == StoreLocation.Upgrades)
        {
            if (currentItem.itemLocked)
            {
                DisableAllButtons();
                unlockUpgradeForCash.gameObject.SetActive(true);
                unlockUpgradeForStars.gameObject.SetActive(true);
                unlockButton.interactable = true;
                unlockUpgradeForStarsText.text = currentItem.itemStarPrice.ToString();
                unlockUpgradeForCashText.text = currentItem.itemCashPrice.ToString();
            }
            else
            {
                DisableAllButtons();
                blankButton.gameObject.SetActive(true);
                alreadyUnlockedText.SetActive(true);
            }
        }
        else if (storeLocation == StoreLocation.Main)
        {
            if (GameManager.sharedInstance.CheckAdsRemoved())
            {
                DisableAllButtons();
            }
            else
            {
                DisableAllButtons();
                removeAdsButton.gameObject.SetActive(true);
            }
        }
    }

    void DisableAllButtons()
    {
        blankButton.gameObject.SetActive(true);
        alreadyUnlockedText.SetActive(false);
        blankButton.gameObject.SetActive(false);
        unlockButton.gameObject.SetActive(false);
        selectButton.gameObject.SetActive(false);
        removeAdsButton.gameObject.SetActive(false);
        unlockUpgradeForCash.gameObject.SetActive(false);
        unlockUpgradeForStars.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns to Main: it shows both selectors, hides the carousel controls and puts both
    /// carousels back into their start layout, hidden.
    /// </summary>
    void SetStoreLocationToSelection()
    {
        storeLocation = StoreLocation.Main;
        shipsSelector.SetActive(true);
        upgradesSelector.SetActive(true);
        unlockSelectHolder.gameObject.SetActive(false);
        selectButton.gameObject.SetActive(false);
        unlockButton.gameObject.SetActive(false);
        EnableDisableLeftButton(false);
        EnableDisableRightButton(false);
        // In Main this shows the remove-ads button unless ads are removed.
        SetUpCurrentItemValues();
        ResetShipView();
        ResetUpgradeView();
    }

    /// <summary>
    /// Puts the first ship at xCenterScreen and all others at xOffScreen, so the next ship view
    /// starts from index 0 with nothing else in view. Going through a Vector2 keeps y but sets
    /// local z to 0 on write-back.
    /// </summary>
    void ResetShipView()
    {
        int i = 0;

        foreach (StoreItem go in shipStoreItems)
        {
            Vector2 pos = go.gameObject.transform.localPosition;

            if (i == 0)
                pos.x = xCenterScreen;
            else
                pos.x = xOffScreen;

            go.gameObject.transform.localPosition = pos;
            go.gameObject.SetActive(false);
            i++;
        }
    }

    /// <summary>
    /// The same layout reset for the upgrade carousel.
    /// </summary>
    void ResetUpgradeView()
    {
        int i = 0;

        foreach (StoreItem go in upgradeStoreItems)
        {
            Vector2 pos = go.gameObject.transform.localPosition;

            if (i == 0)
                pos.x = xCenterScreen;
            else
                pos.x = xOffScreen;

            go.gameObject.transform.localPosition = pos;
            go.gameObject.SetActive(false);
            i++;
        }
    }

    void EnableDisableLeftButton(bool enabled)
    {
        if (enabled)
        {
            leftButton.gameObject.SetActive(true);
            leftButton.interactable = true;
        }
        else
        {
            leftButton.interactable = false;
            leftButton.gameObject.SetActive(false);
        }
    }

    void EnableDisableRightButton(bool enabled)
    {
        if (enabled)
        {
            rightButton.gameObject.SetActive(true);
            rightButton.interactable = true;
        }
        else
        {
            rightButton.interactable = false;
            rightButton.gameObject.SetActive(false);
        }
    }

    IEnumerator WaitForGameManager()
    {
        //wait for the game manager to finish setting up its data before finishing up
        while (GameManager.sharedInstance == null || !GameManager.sharedInstance.dataLoaded)
        {
            yield return null;
        }

        SetUpStoreItems();
        // Raised only after the items exist and Main has been opened.
        allDataSet = true;
    }

    /// <summary>
    /// Ends as soon as the player leaves Main; each remove-ads tap starts another copy of this
    /// loop.
    /// </summary>
    IEnumerator WaitForNoAdsPurchase()
    {
        while (storeLocation == StoreLocation.Main)
        {
            SetUpCurrentItemValues();
            yield return null;
        }
    }

    /// <summary>
    /// Builds both carousels from prefabs under Resources. Shield and Blink cost 500 stars or 0.99
    /// cash each and are linked to each other both ways, so either arrow swaps them. Ships run from
    /// Ship_1 to Ship_N, where N is numberOfSkins, cost 100 stars each, and are chained left to
    /// right and closed into a ring. Lock state comes from GameManager, and index 0 of each list
    /// starts centered.
    /// </summary>
    void SetUpStoreItems()
    {
        StoreItem previousSkin = null;
        //******set up upgrades******
        GameObject instance = Instantiate(Resources.Load("Prefabs/StoreItems/Shield")) as GameObject;
        // SetParent keeps the world transform, so local scale is reset to 1 afterwards.
        // SetAsFirstSibling draws the item behind the store's existing UI children.
        instance.transform.SetParent(gameObject.transform);
        instance.transform.SetAsFirstSibling();
        instance.transform.name = "Shield";
        instance.transform.localScale = new Vector3(1, 1, 1);
        StoreItem storeItem = instance.GetComponent<StoreItem>();

        upgradeStoreItems.Add(storeItem);

        // Set after Instantiate, so these values override the itemCashPrice of 0 that
        // StoreItem.Awake assigns during instantiation.
        storeItem.itemStarPrice = 500;
        storeItem.itemCashPrice = .99f;
        storeItem.purchaseType = PurchaseType.Upgrades;
        StoreItem previousUpgrade = storeItem;

        if (GameManager.sharedInstance.CheckShieldUnlocked())
            storeItem.SetItemLocked(false);
        else
            storeItem.SetItemLocked(true);

        instance = Instantiate(Resources.Load("Prefabs/StoreItems/Blink")) as GameObject;
        instance.transform.SetParent(gameObject.transform);
        instance.transform.SetAsFirstSibling();
        instance.transform.name = "Blink";
        instance.transform.localScale = new Vector3(1, 1, 1);
        storeItem = instance.GetComponent<StoreItem>();

        upgradeStoreItems.Add(storeItem);

        storeItem.itemStarPrice = 500;
        storeItem.itemCashPrice = .99f;
        storeItem.purchaseType = PurchaseType.Upgrades;
        storeItem.leftItem = previousUpgrade;
        storeItem.rightItem = previousUpgrade;
        previousUpgrade.leftItem = storeItem;
        previousUpgrade.rightItem = storeItem;

        if (GameManager.sharedInstance.CheckInvunerableDashUnlocked())
            storeItem.SetItemLocked(false);
        else
            storeItem.SetItemLocked(true);

        //******set up skins******
        bool[] unlockArray = GameManager.sharedInstance.GetSavedUnlocks();
        int shipsAvailable = GameManager.sharedInstance.numberOfSkins;

        // Counting from 1 matches the prefab names Ship_1 to Ship_N.
        for (int i = 1; i <= shipsAvailable; i++)
        {
            instance = Instantiate(Resources.Load("Prefabs/StoreItems/Ship_" + i)) as GameObject;
            instance.transform.SetParent(gameObject.transform);
            instance.transform.SetAsFirstSibling();
            instance.transform.name = "Ship_" + i;
            instance.transform.localScale = new Vector3(1, 1, 1);
            storeItem = instance.GetComponent<StoreItem>();

            shipStoreItems.Add(storeItem);

            // Ship_1 is always unlocked; the other ships take their lock state from the saved
            // array below.
            if (i == 1)
            {
                storeItem.SetItemLocked(false);
            }

            storeItem.itemName = "Ship_" + i;
            storeItem.itemStarPrice = 100;
            storeItem.purchaseType = PurchaseType.Ship;
            
            if (previousSkin != null)
            {
                previousSkin.rightItem = storeItem;
                storeItem.leftItem = previousSkin;
                previousSkin = storeItem;
            }
            else
            {
                previousSkin = storeItem;
                currentItem = storeItem;
                // previousUpgrade is reused to hold the first ship, so the two lines after the
                // loop close the ring. With three ships, Ship_1.left becomes Ship_3 and
                // Ship_3.right becomes Ship_1. At least one skin is needed, or previousSkin stays
                // null.
                previousUpgrade = storeItem;
            }
        }

        previousUpgrade.leftItem = previousSkin;
        previousSkin.rightItem = previousUpgrade;

        // Saved entry i maps to shipStoreItems[i], which is Ship_(i+1). Entry 0 is skipped because
        // Ship_1 is already unlocked. The array must not be longer than the ship list.
        for (int i = 1; i < unlockArray.GetLength(0); i++)
        {
            if(unlockArray[i])
                shipsPurchased++;

            storeItem = (StoreItem)shipStoreItems[i];
            storeItem.SetItemLocked(!unlockArray[i]);         
        }

        int j = 0;

        foreach (StoreItem go in shipStoreItems)
        {
            float xSpawnPos = xOffScreen;

            if (j == 0)
                xSpawnPos = xCenterScreen;

            // Ships sit at local y 100 and upgrades at y 350.
            float ySpawnPos = 100;
            float zPostion = go.transform.position.z;
            go.transform.localPosition = new Vector3(xSpawnPos, ySpawnPos, zPostion);
            j++;
        }

        j = 0;

        foreach (StoreItem go in upgradeStoreItems)
        {
            float xSpawnPos = xOffScreen;

            if (j == 0)
                xSpawnPos = xCenterScreen;

            float ySpawnPos = 350;
            float zPostion = go.transform.position.z;
            go.transform.localPosition = new Vector3(xSpawnPos, ySpawnPos, zPostion);
            j++;
        }

        SetStoreLocationToSelection();
    }

    /// <summary>
    /// Looks up every control by child name through HelperMethods, so it depends on these exact
    /// object names. The lists are created here because the WaitForGameManager coroutine fills them
    /// later.
    /// </summary>
    void Awake()
    {
        sharedInstance = this;

        selectButton = HelperMethods.FindChildObjectWithName(gameObject, "Select Skin Button").GetComponent<Button>();
        unlockButton = HelperMethods.FindChildObjectWithName(gameObject, "Unlock Skin Button").GetComponent<Button>();
        removeAdsButton = HelperMethods.FindChildObjectWithName(gameObject, "NoAdsButton").GetComponent<Button>();
        blankButton = HelperMethods.FindChildObjectWithName(gameObject, "BlankButton").GetComponent<Image>();
        alreadyUnlockedText = HelperMethods.FindChildObjectWithName(blankButton.gameObject, "AlreadyUnlocked");
        // The blank panel and its text start hidden and appear only for an already-unlocked
        // upgrade.
        blankButton.gameObject.SetActive(false);
        alreadyUnlockedText.SetActive(false);

        GameObject instance = HelperMethods.FindChildObjectWithName(unlockButton.gameObject, "CostHolder");
        unlockCostText = instance.GetComponentInChildren<Text>();
        leftButton = HelperMethods.FindChildObjectWithName(gameObject, "LeftButton").GetComponent<Button>();
        rightButton = HelperMethods.FindChildObjectWithName(gameObject, "RightButton").GetComponent<Button>();
        unlockSelectHolder = HelperMethods.FindChildObjectWithName(gameObject, "UnlockHolder").GetComponent<Image>();
        
        unlockUpgradeForStars = HelperMethods.FindChildObjectWithName(unlockSelectHolder.gameObject, "UnlockForStars").GetComponent<Button>();
        unlockUpgradeForStarsText = HelperMethods.FindChildObjectWithName(unlockUpgradeForStars.gameObject, "Cost").GetComponent<Text>();
        unlockUpgradeForCash = HelperMethods.FindChildObjectWithName(unlockSelectHolder.gameObject, "UnlockForCash").GetComponent<Button>();
        unlockUpgradeForCashText = HelperMethods.FindChildObjectWithName(unlockUpgradeForCash.gameObject, "Cost").GetComponent<Text>();

        shipsSelector = HelperMethods.FindChildObjectWithName(gameObject, "ShipsSelector");
        upgradesSelector = HelperMethods.FindChildObjectWithName(gameObject, "UpgradesSelector");
        instance = HelperMethods.FindChildObjectWithName(gameObject, "CoinCount");

        // The coin counter is optional; Update writes to it whenever the total changes.
        if (instance != null)
        {
            coinCounterText = HelperMethods.FindChildObjectWithName(instance, "Count").GetComponent<Text>();
            coinCounterText.text = "0";
        }

        unlockButton.gameObject.SetActive(false);
        selectButton.gameObject.SetActive(true);

        shipStoreItems = new ArrayList();
        upgradeStoreItems = new ArrayList();

        StartCoroutine(WaitForGameManager());
    }

    void Update()
    {
        // Runs the deferred refresh after a slide: once the centered item has stopped and no
        // refresh has run yet, it redraws the buttons and re-enables the arrows.
        if (currentItem != null && !currentItem.objectMoving && !currentItem.setToMove && !setCurrentItem)
        {
            setCurrentItem = true;

            // Items of other purchase types re-enable the arrows without redrawing the buttons.
            if (currentItem.purchaseType == PurchaseType.Ship || 
                currentItem.purchaseType == PurchaseType.Upgrades)
            {
                SetUpCurrentItemValues();
            }

            rightButton.interactable = true;
            leftButton.interactable = true;
        }

        if (GameManager.sharedInstance != null)
        {
            if (GameManager.sharedInstance.collectedCoins != coinCounter)
            {
                coinCounter = GameManager.sharedInstance.collectedCoins;
                if (coinCounterText != null)
                    coinCounterText.text = coinCounter.ToString();
            }
        }

        // Escape, which Unity also reports for the Android back key, leaves the store from any
        // location.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            UiManager.sharedInstance.FadeDisableStoreIntoStartMenu();
        }
    }
}
