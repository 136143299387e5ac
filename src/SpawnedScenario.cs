using UnityEngine;

public class SpawnedScenario : MonoBehaviour {

    public int scenarioNum; //index number of prefab 
    public bool tier4Ready; //used for switching tier 3 scenario to tier 4
    public ScenarioTier scenarioTier; //what tier difficulty of a scenario. 

    public GameObject respawnObject; //for dynamic reset
    private EndScenarioTrigger endTrigger; //used for finding child end object
    private BeginScenarioTrigger startMoveTrigger; // for hard to find child object
    private GameObject spawnLocation; // For hard to find
    private Coin scenarioCoin; // For spawned scenario star
    private Obstacle[] childObstacles;

    public void StartObstacleMovement()
    {
        foreach(Obstacle o in childObstacles)
        {
            o.StartMove();
        }
    }

    ///<summary>
    /// Enables play instance of scenario
    ///</summary>
    ///<param name="spawnPos">Position to place obstacle</param>
    public void SetEnabled(Vector3 spawnPos)
    {
        float yOffsetVertical = 0;

        //Checks if child spawn positions exist
        //Has to be (in this order)
        //Uses local position and adds, rather than worldspace to save calulations. 
        if(spawnLocation != null)
        {
            // This local y is added with its sign kept, so a negative value lowers the section.
            yOffsetVertical = spawnPos.y + spawnLocation.transform.localPosition.y;
        }
        else if(startMoveTrigger != null)
        {
            // Abs raises the section by the trigger's distance whether the trigger sits above or
            // below the root.
            yOffsetVertical = spawnPos.y + Mathf.Abs(startMoveTrigger.transform.localPosition.y);
        }
        else
        {
            yOffsetVertical = spawnPos.y;
        }

        //Setting position and enabling obstacles
        Vector3 offsetSpawnPos = new Vector3(spawnPos.x, yOffsetVertical, spawnPos.z);

        transform.position = offsetSpawnPos;
        gameObject.SetActive(true);
        EnableScenarioCoin();

        if(childObstacles != null)
        {
            foreach(Obstacle o in childObstacles)
            {
                o.ResetObstacle();
            }
        }
        // An "End Trigger" child is required here.
        endTrigger.resetSpawner();
        if(startMoveTrigger != null)
        {
            startMoveTrigger.ResetTrigger();
        }
        
    }

    ///<summary>
    ///Disables scenario instance into object pool
    ///</summary>
    public void SetDisabled()
    {
        gameObject.SetActive(false);
    }
    
    public void InitalizeScenario(int scenarioNum, ScenarioTier scenarioTier)
    {
        this.scenarioNum = scenarioNum;
        this.scenarioTier = scenarioTier;
    }

    ///<summary>
    ///Disable scenario coin then randomly activate based on spawn rate
    ///</summary>
    private void EnableScenarioCoin()
    {
        // The star left from the section's last use is hidden first, so only this roll can show
        // it.
        scenarioCoin.DisableCoin();

        // The integer Range excludes its max, so chance is 1 to 99. A starSpawnRate of 99 or more
        // always shows the star, and 0 never does.
        int chance = Random.Range(1, 100);

        if(chance <= ScenarioSpawner.sharedInstance.starSpawnRate)
        {
            scenarioCoin.EnableCoin();
        }
    }

    private void Awake()
    {
        GameObject childEnd = HelperMethods.FindChildObjectWithName(this.gameObject, "End Trigger");

        if(childEnd != null)
        {
            endTrigger= childEnd.GetComponent<EndScenarioTrigger>();
        }
        
        if(endTrigger != null)
        {
            respawnObject = HelperMethods.FindChildObjectWithName(endTrigger.gameObject, "Respawn Point");
        }

        GameObject childStart = HelperMethods.FindChildObjectWithName(this.gameObject, "Start Movement Trigger");

        if(childStart != null)
        {
            startMoveTrigger= childStart.GetComponent<BeginScenarioTrigger>();
        }

        spawnLocation = HelperMethods.FindChildObjectWithName(this.gameObject, "Spawn Location");

        childObstacles = this.GetComponentsInChildren<Obstacle>();

        // Has to find object for obstacle scenarios. Mathematical route is more faulty. 
        scenarioCoin = HelperMethods.FindChildObjectWithName(this.gameObject, "Star").GetComponent<Coin>();
    }

    private void Update()
    {
        // The section leaves the pool once its respawn point drops below the bottom edge of the
        // orthographic view, which is the camera y minus orthographicSize. With camera y 20 and
        // size 5, that edge is 15.
        if(respawnObject.transform.position.y < Camera.main.transform.position.y - Camera.main.orthographicSize)
        {
            // The spawner is told before the section is deactivated.
            ScenarioSpawner.sharedInstance.MoveScenarioOffScreen(this);
            SetDisabled();
        }
    }
}
