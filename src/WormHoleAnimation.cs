/*
 * Wormhole effect anchored at the bottom edge of the camera view. StartWormhole resets it and
 * shows it; Update then grows it from zero to full size over maxTime and spins the sprite. Once
 * fully grown, a player ship overlapping it high enough in view makes the camera start following
 * the player. The sprite is hidden again once the camera has moved a full view height past it.
 */
using UnityEngine;

public class WormHoleAnimation : MonoBehaviour 
{
    #region public variables

    public static WormHoleAnimation sharedInstance = null;

    #endregion

    #region private variables

    float timer = 0;
    /// <summary>
    /// Seconds the grow-in takes. Scale reaches 1 at this time.
    /// </summary>
    float maxTime = 1.0f;
    /// <summary>
    /// Spin rate in degrees per second about Z.
    /// </summary>
    float speed = 60f;
    /// <summary>
    /// Set only when the grow-in finishes, so the player can't trigger camera follow during it.
    /// </summary>
    bool triggerReady = false;
    bool runTimer = true;
    bool wormholeEnabled = false;

    SpriteRenderer sprite;
    #endregion

    #region helper methods
    /// <summary>
    /// Anchors at the bottom edge of an orthographic view: camera y 10 with size 5 gives y 5. It
    /// also hides the sprite and stops the timer.
    /// </summary>
    public void ResetWormhole()
    {
        float y = Camera.main.orthographicSize * -1 + Camera.main.transform.position.y;

        transform.position = new Vector3(0, y, transform.position.z);
        transform.localScale = new Vector3(0, 0, 1);
        timer = 0;
        triggerReady = false;
        sprite.enabled = false;
        runTimer = false;

    }

    /// <summary>
    /// Requires sprite from Awake. Reset runs first, so each start grows from zero.
    /// </summary>
    public void StartWormhole()
    {
        ResetWormhole();
        sprite.enabled = true;
        runTimer = true;
        wormholeEnabled = true;
    }
    #endregion

    #region trigger methods
    void OnTriggerEnter(Collider obj)
    {
        PlayerShipCollider player = obj.gameObject.GetComponent<PlayerShipCollider>();
        if (player != null && triggerReady == true)
        {
            // Counts only a ship no more than 2.75 units below the camera's center.
            if (player.gameObject.transform.position.y >= Camera.main.transform.position.y - 2.75)
            {
                CameraController.sharedInstance.StartFollowingPlayer();
            }
        }
    }

    void OnTriggerStay(Collider obj)
    {
        PlayerShipCollider player = obj.gameObject.GetComponent<PlayerShipCollider>();
        if (player != null && triggerReady == true)
        {
            if (player.gameObject.transform.position.y >= Camera.main.transform.position.y - 2.75)
            {
                CameraController.sharedInstance.StartFollowingPlayer();
            }
        }
    }
    #endregion

    #region native methods
    /// <summary>
    /// ResetWormhole leaves runTimer false, so nothing grows or shows until StartWormhole.
    /// </summary>
    void Awake()
    {
        sharedInstance = this;
        sprite = GetComponentInChildren<SpriteRenderer>();
        ResetWormhole();
    }

    void Update()
    {
        if (runTimer == true)
        {
            // Linear growth, e.g. 0.25 s in gives scale 0.25 in x and y.
            timer += Time.deltaTime;

            float scale = timer / maxTime;
            transform.localScale = new Vector3(scale, scale, 1);
            if (timer >= maxTime)
            {
                runTimer = false;
                triggerReady = true;
            }
        }

        if (wormholeEnabled == true)
        {
            Vector3 euler = sprite.transform.rotation.eulerAngles;
            euler.z += speed * Time.deltaTime;

            if (euler.z > 360)
            {
                euler.z = euler.z - 360;
            }
            else if (euler.z < 360)
            {
                euler.z += 360;
            }
            sprite.transform.eulerAngles = euler;

            // Hides once below camera y minus twice the size, one view height under the bottom
            // edge: camera y 10 and size 5 hide it below 0.
            float cameraY = Camera.main.transform.position.y;
            float cameraSize = Camera.main.orthographicSize;
            if (transform.position.y < cameraY - (cameraSize * 2))
            {
                sprite.enabled = false;
                wormholeEnabled = false;
            }
        }
    }
    #endregion
}
