using UnityEngine;

/// <summary>
/// Starts its scenario's hazards when the ship reaches it, once until reset.
/// </summary>
public class BeginScenarioTrigger : MonoBehaviour
{
    #region private variables
    bool triggered;
    #endregion

    #region helper methods

    public void ResetTrigger()
    {
        triggered = false;
    }
    #endregion

    #region trigger methods
    void OnTriggerEnter(Collider obj)
    {
        if (!triggered && obj.GetComponent<PlayerShipCollider>() != null)
        {
            triggered = true;
            GetComponentInParent<SpawnedScenario>().StartObstacleMovement();
        }
    }
    #endregion
}
