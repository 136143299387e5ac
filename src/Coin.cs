using UnityEngine;

/// <summary>
/// A star the ship collects by flying through it while it is shown.
/// </summary>
public class Coin : MonoBehaviour
{
    #region private variables
    SpriteRenderer coinSprite;
    Collider[] colliders;
    #endregion

    #region helper methods

    public void EnableCoin()
    {
        coinSprite.enabled = true;
        foreach (Collider c in colliders)
        {
            c.enabled = true;
        }
    }

    public void DisableCoin()
    {
        coinSprite.enabled = false;
        foreach (Collider c in colliders)
        {
            c.enabled = false;
        }
    }
    #endregion

    #region native methods

    void Awake()
    {
        coinSprite = GetComponent<SpriteRenderer>();
        colliders = GetComponents<Collider>();
        DisableCoin();
    }
    #endregion

    #region trigger methods
    void OnTriggerEnter(Collider obj)
    {
        PlayerShipCollider player = obj.GetComponent<PlayerShipCollider>();
        if (player != null && coinSprite.enabled)
        {
            DisableCoin();
            SoundManager.sharedInstance.PlayStarCollect();
            // UiStar adds the star to the count when its flight ends.
            StarCollectUI.sharedInstance.MoveStarToPosition(gameObject);
        }
    }
    #endregion
}
