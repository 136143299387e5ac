public class BlackholeConstantPull : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// World units per second that the ship is pulled toward the center.
    /// </summary>
    public float speed = 1;

    // Pulls the player toward the center of the black hole
    private void OnTriggerStay(UnityEngine.Collider obj)
    {
        if (!GameManager.sharedInstance.gamePaused)
        {
            // Check if player object is getting pulled
            PlayerShipCollider pShipColl = obj.gameObject.GetComponentInParent<PlayerShipCollider>();
            PlayerManager pShip = null;

            // If a player object is found, get a reference to the corresponding player ship
            if (pShipColl != null)
            {
                pShip = pShipColl.GetPlayerRef();
            }

            // If the player ship object is valid, pull the player
            if (pShip != null)
            {
                // Inside physics callbacks deltaTime is the fixed step; MoveTowards stops exactly
                // at the center instead of overshooting it.
                pShip.transform.position = UnityEngine.Vector3.MoveTowards(pShip.transform.position, this.transform.position, speed * UnityEngine.Time.deltaTime);
            }
        }
    }
}
