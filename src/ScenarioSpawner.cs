/*
 * Runs a pool of scenario prefabs for a vertical run. Awake instantiates every scenario of tiers 1
 * to 3 from Resources and keeps them disabled off screen. SpawnScenario draws a random scenario
 * from the current tier, skipping numbers recorded in usedObjects, enables it at the given height
 * and points the background walls at its respawn object. MoveScenarioOffScreen returns a scenario
 * to the pool and records it as used. Each spawn advances a counter that raises the tier. Reaching
 * Tier_4 mixes tiers 2 and 3 and switches on the side walls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScenarioSpawner : MonoBehaviour 
{
    #region public variables

    public static ScenarioSpawner sharedInstance;
    /// <summary>
    /// Raised to 50 and then 100 as tiers advance, and reset to 25.
    /// </summary>
    public int starSpawnRate = 25;

    #endregion

    #region private variables

    /// <summary>
    /// Pool sizes per tier. Scenario numbers run from 1 to these values.
    /// </summary>
    int tier1Scenarios = 12;
    int tier2Scenarios = 31;
    int tier3Scenarios = 18;
    int totalSpawned = 0;
    /// <summary>
    /// Height added to the spawn y to get the scenario's respawn point.
    /// </summary>
    float spawnOffset = 3;

    /// <summary>
    /// A scenario sits in onScreenObjects or offScreenObjects. usedObjects holds PreviousScenario
    /// records that block a number from being drawn again until DisableScenarios clears them.
    /// </summary>
    ArrayList onScreenObjects;
    ArrayList offScreenObjects;
    ArrayList usedObjects;
    ScenarioTier currentTier;
    #endregion

    #region helper methods

    /// <summary>
    /// Once in Tier_4 nothing more is recorded, so scenarios can repeat there.
    /// </summary>
    public void MoveScenarioOffScreen(SpawnedScenario scenario)
    {
        onScreenObjects.Remove(scenario);
        offScreenObjects.Add(scenario);

        //only add to used scenarios if we haven't reached the end
        if (currentTier != ScenarioTier.Tier_4)
        {
            PreviousScenario newPreviousScenario = new PreviousScenario();
            newPreviousScenario.scenarioTier = scenario.scenarioTier;
            newPreviousScenario.scenarioNumber = scenario.scenarioNum;
            usedObjects.Add(newPreviousScenario);
        }
    }

    /// <summary>
    /// The loop only ends once a drawn number is both absent from usedObjects for that tier and
    /// present in the off-screen pool. CheckAlreadySpawned then removes that scenario from the
    /// pool.
    /// </summary>
    public void SpawnScenario(float yLoc)
    {
        var randomScenarioNum = 0;
        var maxTierNumber = 0;
        var tierLevel = ScenarioTier.Tier_1;

        if (currentTier == ScenarioTier.Tier_1)
        {
            maxTierNumber = tier1Scenarios;
        }
        else if (currentTier == ScenarioTier.Tier_2)
        {
            tierLevel = ScenarioTier.Tier_2;
            maxTierNumber = tier2Scenarios;
        }
        else if (currentTier == ScenarioTier.Tier_3)
        {
            tierLevel = ScenarioTier.Tier_3;
            maxTierNumber = tier3Scenarios;
        }
        else if (currentTier == ScenarioTier.Tier_4)
        {
            // Random.Range on ints excludes its max, so tierRand is 0 to 99. Values 51 to 99 (49
            // of 100) pick Tier_2, and 0 to 50 (51 of 100) pick Tier_3.
            var tierRand = Random.Range(0, 100);
            if (tierRand > 50)
            {
                tierLevel = ScenarioTier.Tier_2;
                maxTierNumber = tier2Scenarios;
            }
            else if (tierRand <= 50)
            {
                tierLevel = ScenarioTier.Tier_3;
                maxTierNumber = tier3Scenarios;
            }
        }

        SpawnedScenario scenario = null;

        while (true)
        {
            // Draws from 1 to maxTierNumber inclusive, e.g. 1 to 12 for Tier_1.
            randomScenarioNum = Random.Range(1, maxTierNumber + 1);

            // True while the number is not in usedObjects; a scenario is taken only when not found
            // there.
            var notUsed = true;

            if ((usedObjects.Count >= 1) || tierLevel == ScenarioTier.Tier_4)
            {
                foreach (PreviousScenario prevScenario in usedObjects)
                {
                    if (prevScenario.scenarioTier == tierLevel &&  prevScenario.scenarioNumber == randomScenarioNum)
                    {
                        notUsed = false;
                        break;
                    }
                }
            }

            if (notUsed)
            {
                scenario = CheckAlreadySpawned(randomScenarioNum, tierLevel);

                if (tierLevel == ScenarioTier.Tier_4 && scenario != null && scenario.tier4Ready == false)
                {
                    scenario = null;
                }

                if (scenario != null)
                {
                    break;
                }
            }
        }

        onScreenObjects.Add(scenario);

        // Example: yLoc 40 puts the respawn point at (0, 43, 0).
        Vector3 respawnpoint = new Vector3(0, yLoc + spawnOffset, 0);
        scenario.SetEnabled(respawnpoint);
        BackgroundManager.sharedInstance.SetWallRespawnPoint(scenario.respawnObject);

        UpdateTier();
    }

    /// <summary>
    /// Returns every on-screen scenario to the pool and clears usedObjects, so all numbers can be
    /// drawn again.
    /// </summary>
    public void DisableScenarios()
    {
        foreach (SpawnedScenario scenario in onScreenObjects)
        {
            scenario.SetDisabled();
            offScreenObjects.Add(scenario);
        }
        onScreenObjects = new ArrayList();
        usedObjects = new ArrayList();
    }

    #endregion

    #region private helper methods

    /// <summary>
    /// Finds the pooled scenario with this number and tier and takes it out of the pool. Returns
    /// null when it is not there, for example while it is on screen.
    /// </summary>
    SpawnedScenario CheckAlreadySpawned(int scenarioNum, ScenarioTier scenarioTier)
    {
        SpawnedScenario scenario = null;
        foreach (SpawnedScenario obstacle in offScreenObjects)
        {
            if (obstacle.scenarioNum == scenarioNum && obstacle.scenarioTier == scenarioTier)
            {
                scenario = obstacle;
                break;
            }
        }

        if (scenario != null)
        {
            offScreenObjects.Remove(scenario);
        }

        return scenario;
    }

    void ResetScenarioSpawner()
    {
        totalSpawned = 0;
        currentTier = ScenarioTier.Tier_1;
        starSpawnRate = 25;
        DisableScenarios();
    }

    SpawnedScenario SpawnNewObstacle(int scenarioNum, ScenarioTier tier)
    {
        // For Tier_2 and number 5 the path is "Prefabs/Scenarios/Tier_2_Scenario_5".
        string scenarioSpawnString = "Prefabs/Scenarios/" + tier.ToString() + "_Scenario_" + scenarioNum.ToString();
        GameObject newObstacle = (GameObject) GameObject.Instantiate(Resources.Load(scenarioSpawnString));
        SpawnedScenario scenario = newObstacle.GetComponent<SpawnedScenario>();
        return scenario;
    }

    /// <summary>
    /// Counts spawns and moves at most one tier per call. The 6th spawn reaches Tier_2, the 16th
    /// Tier_3 and the 26th Tier_4, which also enables the background walls.
    /// </summary>
    void UpdateTier()
    {
        totalSpawned = totalSpawned + 1;
        if (totalSpawned >= 6 && currentTier == ScenarioTier.Tier_1)
        {
            currentTier = ScenarioTier.Tier_2;
            starSpawnRate = 50;
        }
        else if (totalSpawned >= 16 && currentTier == ScenarioTier.Tier_2)
        {
            currentTier = ScenarioTier.Tier_3;
            starSpawnRate = 100;
        }
        else if (totalSpawned >= 26 && currentTier == ScenarioTier.Tier_3)
        {
            currentTier = ScenarioTier.Tier_4;
            BackgroundManager.sharedInstance.EnableWalls();
        }
    }

    #endregion

    #region setup methods

    /// <summary>
    /// Instantiates numbers 1 to maxTierNumber of one tier, tags each with its number and tier, and
    /// parks it disabled in the pool.
    /// </summary>
    void SetUpScenarios (int maxTierNumber, ScenarioTier tierLevel)
    {
        for (int i = 1; i <= maxTierNumber; i ++)
        {
            SpawnedScenario scenario = SpawnNewObstacle(i, tierLevel);
            scenario.InitalizeScenario(i, tierLevel);
            scenario.SetDisabled();
            offScreenObjects.Add(scenario);
        }
    }

    #endregion

    #region monobehavior methods

    /// <summary>
    /// Builds the whole pool up front: 12 + 31 + 18 = 61 scenario instances.
    /// </summary>
    void Awake () 
    {
        sharedInstance = this;
        onScreenObjects = new ArrayList();
        offScreenObjects = new ArrayList();
        usedObjects = new ArrayList();

        SetUpScenarios(tier1Scenarios, ScenarioTier.Tier_1);
        SetUpScenarios(tier2Scenarios, ScenarioTier.Tier_2);
        SetUpScenarios(tier3Scenarios, ScenarioTier.Tier_3);
    }
	
	void Update () 
    {
	}
    #endregion

    #region didReceiveBroadcast

    void OnResumeWithVelocity()
    {
        OnStartGame();
    }

    void OnStartGame()
    {

    }

    void OnContinueButtonPressed()
    {

    }

    void OnGameOver()
    {
        OnPauseGame();
    }

    void OnPauseGame()
    {

    }

    /// <summary>
    /// Puts the tier, counter and star rate back to their starting values and returns all scenarios
    /// to the pool.
    /// </summary>
    void OnResetGame()
    {
        ResetScenarioSpawner();
    }

    #endregion
}

/// <summary>
/// Tier-and-number pair that marks one scenario as already used.
/// </summary>
public class PreviousScenario
{
    #region public variables

    public ScenarioTier scenarioTier;
    public int scenarioNumber;

    #endregion
}
