using UnityEngine;

/// <summary>
/// Spawns the next scenario at its own height when the camera's spawn trigger reaches it, once
/// until reset.
/// </summary>
public class EndScenarioTrigger : MonoBehaviour
{
    #region private variables
    bool scenarioSpawned;
    #endregion

    #region helper methods

    public void resetSpawner()
    {
        scenarioSpawned = false;
    }
    #endregion

    #region trigger methods
    void OnTriggerEnter(Collider obj)
    {
        if (!scenarioSpawned && obj.GetComponent<ScenarioSpawnTrigger>() != null)
        {
            scenarioSpawned = true;
            ScenarioSpawner.sharedInstance.SpawnScenario(transform.position.y);
        }
    }
    #endregion
}
