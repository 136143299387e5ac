/*
 * Starts the tutorial once: the first time the ship enters this trigger at y 0 or above, the
 * camera begins following the player and the player stops taking input.
 */
using UnityEngine;
public class TutorialManager : MonoBehaviour
{
    bool tutorialStarted;
    void OnTriggerEnter(Collider obj)
    {
        PlayerShipCollider tempCollider = obj.GetComponent<PlayerShipCollider>();
        if (tempCollider != null)
        {
            if (tempCollider.gameObject.transform.position.y >= 0 && tutorialStarted == false)
            {
                tutorialStarted = true;
                CameraController.sharedInstance.StartFollowingPlayer();
                tempCollider.GetPlayerRef().StopTakingInput();
            }
        }
    }
}
