/*
 * Side wall on a background tile. It starts hidden and without collision. BackgroundManager turns
 * it on when the tile is recycled after walls are enabled, and turns it off on reset. On player
 * contact it sends the camera and player to the respawn point last given through SetRespawnObject,
 * sets the player's death animation and ends the game with its deathType.
 */
using UnityEngine;

public class SideWallObstacle : MonoBehaviour 
{
    #region public variables

    /// <summary>
    /// BackgroundManager reads this on the first wall of a tile to skip a set that is already on.
    /// </summary>
    public bool wallsEnabled = false;

    #endregion

    #region private variables
    DeathType deathType;
    BoxCollider boxCollider;
    SpriteRenderer wallSprite;
    /// <summary>
    /// Set for every wall by BackgroundManager.SetWallRespawnPoint when a scenario spawns.
    /// </summary>
    GameObject respawnObject;
    #endregion

    #region helper methods

    /// <summary>
    /// Calling it again while already on does nothing.
    /// </summary>
    public void EnableWall()
    {
        if (!wallsEnabled)
        {
            wallsEnabled = true;
            wallSprite.enabled = true;
            boxCollider.enabled = true;
        }
    }

    public void DisableWall()
    {
        wallsEnabled = false;
        wallSprite.enabled = false;
        boxCollider.enabled = false;
    }

    public void SetRespawnObject(GameObject respawnObject)
    {
        this.respawnObject = respawnObject;
    }
    #endregion

    #region native methods

    void Awake()
    {
        wallSprite = GetComponent<SpriteRenderer>();
        wallSprite.enabled = false;

        boxCollider = GetComponent<BoxCollider>();
        boxCollider.enabled = false;
    }
    #endregion

    #region trigger methods
    /// <summary>
    /// Contact from anything other than a player ship is ignored.
    /// </summary>
    void OnTriggerEnter(Collider obj)
    {
        PlayerShipCollider playerShipCollider = obj.gameObject.GetComponent<PlayerShipCollider>();
        PlayerManager player = null;
        if (playerShipCollider != null)
        {
            player = playerShipCollider.GetPlayerRef();
        }

        if (player != null)
        {
            CameraController.sharedInstance.SetPlayerRespawnLocation(respawnObject.transform.position);
            player.SetRespawnPoint(respawnObject.transform.position);
            player.SetDeathAnimation(deathType);
            GameManager.sharedInstance.GameOver(deathType);
        }
    }
    #endregion
}
