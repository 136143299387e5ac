/*
 * Keeps four stacked background tiles (BG_1 to BG_4) scrolling endlessly under a player who climbs
 * in y. Each frame Update compares the player's height with the current tile. Once the player
 * reaches it, the tile below the current one jumps to one scaler above the top tile, and current
 * moves up by one. Side walls are switched on per tile only as tiles are recycled, and only after
 * EnableWalls sets the flag. OnResetGame and MoveBgToArea restack all four tiles one scaler apart,
 * with BG_2 as current.
 */
using UnityEngine;

public class BackgroundManager : MonoBehaviour
{
    #region public variables

    /// <summary>
    /// Assigned in Awake so other scripts, such as ScenarioSpawner, can reach this manager.
    /// </summary>
    public static BackgroundManager sharedInstance;
    /// <summary>
    /// The tile whose y the player must reach to trigger the next recycle.
    /// </summary>
    public GameObject currentBG;
    /// <summary>
    /// Vertical spacing between consecutive tiles, used both for stacking and for recycling.
    /// </summary>
    public float scaler = 13.6f;

    #endregion

    #region private variables
    /// <summary>
    /// Set by EnableWalls and cleared by DisableSideWalls; CheckEnableWalls reads it to decide
    /// whether a recycled tile gets walls.
    /// </summary>
    bool sideWallsEnabled = false;
    PlayerManager player;
    GameObject bg1;
    GameObject bg2;
    GameObject bg3;
    GameObject bg4;

    SideWallObstacle[] bg1Walls;
    SideWallObstacle[] bg2Walls;
    SideWallObstacle[] bg3Walls;
    SideWallObstacle[] bg4Walls;

    /// <summary>
    /// Taken from BG_1 in Awake and used as the stack base by OnResetGame.
    /// </summary>
    Vector3 firstPosition;
    Vector3 lastPosition;
    #endregion

    #region native methods

    /// <summary>
    /// Finds the four tiles by child name but does not position them, so the scene layout stands
    /// until a reset or MoveBgToArea.
    /// </summary>
    void Awake()
    {
        sharedInstance = this;
        bg1 = HelperMethods.FindChildObjectWithName(gameObject, "BG_1");
        bg2 = HelperMethods.FindChildObjectWithName(gameObject, "BG_2");
        bg3 = HelperMethods.FindChildObjectWithName(gameObject, "BG_3");
        bg4 = HelperMethods.FindChildObjectWithName(gameObject, "BG_4");

        bg1Walls = bg1.GetComponentsInChildren<SideWallObstacle>();
        bg2Walls = bg2.GetComponentsInChildren<SideWallObstacle>();
        bg3Walls = bg3.GetComponentsInChildren<SideWallObstacle>();
        bg4Walls = bg4.GetComponentsInChildren<SideWallObstacle>();

        currentBG = bg2;

        firstPosition = bg1.transform.position;
    }

    void Update()
    {
        if (player == null)
        {
            // Looked up by name on every frame until found, so the player may be created after
            // this manager.
            player = GameObject.Find("Player").GetComponent<PlayerManager>();
        }

        // At most one tile is recycled per frame.
        if (player.transform.position.y >= currentBG.transform.position.y)
        {
            // Worked example from a reset at base 0 with scaler s. The player reaches bg2 at s, so
            // bg1 moves to bg4 + s = 4s and bg3 becomes current. At 2s, bg2 moves to 5s, and so on
            // through the cycle bg1, bg2, bg3, bg4.
            if (currentBG == bg1)
            {
                SetPosition(bg4, bg3.transform.position);
                currentBG = bg2;
                CheckEnableWalls(bg4Walls);
            }
            else if (currentBG == bg2)
            {
                SetPosition(bg1, bg4.transform.position);
                currentBG = bg3;
                CheckEnableWalls(bg1Walls);
            }
            else if (currentBG == bg3)
            {
                SetPosition(bg2, bg1.transform.position);
                currentBG = bg4;
                CheckEnableWalls(bg2Walls);
            }
            else if (currentBG == bg4)
            {
                SetPosition(bg3, bg2.transform.position);
                currentBG = bg1;
                CheckEnableWalls(bg3Walls);
            }
        }
    }
    #endregion

    #region helper methods
    /// <summary>
    /// Hides every wall and restacks the tiles upward from firstPosition: 0, s, 2s, 3s above it.
    /// </summary>
    public void OnResetGame()
    {
        DisableSideWalls();

        Vector3 startPosition = firstPosition;
        bg1.transform.position = new Vector3(startPosition.x, startPosition.y, startPosition.z);
        bg2.transform.position = new Vector3(startPosition.x, startPosition.y + scaler, startPosition.z);
        bg3.transform.position = new Vector3(startPosition.x, startPosition.y + (scaler * 2), startPosition.z);
        bg4.transform.position = new Vector3(startPosition.x, startPosition.y + (scaler * 3), startPosition.z);
        currentBG = bg2;
    }

    /// <summary>
    /// Unlike OnResetGame, this forces x and z to 0 instead of using firstPosition.
    /// </summary>
    public void MoveBgToArea(Vector3 location)
    {
        float x = 0;
        float y = location.y;
        float z = 0;

        // Cast to int truncates toward zero, so the lowest background starts at the multiple of
        // scaler at or below y, e.g. y 30 with scaler 13.6 gives 27.2.
        float setLocY = (int) (y / scaler) * scaler;


        bg1.transform.position = new Vector3(x, setLocY, z);
        bg2.transform.position = new Vector3(x, setLocY + scaler, z);
        bg3.transform.position = new Vector3(x, setLocY + (scaler * 2), z);
        bg4.transform.position = new Vector3(x, setLocY + (scaler * 3), z);
        currentBG = bg2;
    }

    /// <summary>
    /// Only sets the flag. Walls appear on each tile the next time Update recycles it.
    /// </summary>
    public void EnableWalls()
    {
        sideWallsEnabled = true;
    }

    /// <summary>
    /// Every wall on all four tiles shares this one respawn point.
    /// </summary>
    public void SetWallRespawnPoint(GameObject respawnPoint)
    {
        foreach(SideWallObstacle wall in bg1Walls)
        {
            wall.SetRespawnObject(respawnPoint);
        }
        foreach (SideWallObstacle wall in bg2Walls)
        {
            wall.SetRespawnObject(respawnPoint);
        }
        foreach (SideWallObstacle wall in bg3Walls)
        {
            wall.SetRespawnObject(respawnPoint);
        }
        foreach (SideWallObstacle wall in bg4Walls)
        {
            wall.SetRespawnObject(respawnPoint);
        }
    }
    #endregion

    #region private helper methods

    /// <summary>
    /// Puts bg one scaler above the given position, which is the current top tile.
    /// </summary>
    void SetPosition(GameObject bg, Vector3 position)
    {
        bg.transform.position = new Vector3(position.x, position.y + scaler, position.z);
    }

    void DisableSideWalls()
    {
        sideWallsEnabled = false;
        foreach (SideWallObstacle wall in bg1Walls)
        {
            wall.DisableWall();
        }
        foreach (SideWallObstacle wall in bg2Walls)
        {
            wall.DisableWall();
        }
        foreach (SideWallObstacle wall in bg3Walls)
        {
            wall.DisableWall();
        }
        foreach (SideWallObstacle wall in bg4Walls)
        {
            wall.DisableWall();
        }
    }

    /// <summary>
    /// Treats the first wall's flag as the state of the whole set, so a set that is already on is
    /// not enabled again.
    /// </summary>
    void CheckEnableWalls(SideWallObstacle[] walls)
    {
        if (sideWallsEnabled == true && walls[0].wallsEnabled == false)
        {
            foreach (SideWallObstacle wall in walls)
            {
                wall.EnableWall();
            }
        }
    }
    #endregion
}
