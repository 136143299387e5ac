/*
 * Runs the dash tutorial step. The first time the ship enters this trigger, scaled time stops and
 * an instruction canvas with a pulsing finger appears; a later call resumes by starting the child
 * obstacles. ObstacleCollisionWasMade plays an explosion. ExplosionOver moves the camera to the
 * respawn point, resets the player, background and child obstacles, and runs a countdown that does
 * not start the game again.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeachDash : MonoBehaviour
{
    public static TeachDash sharedInstance = null;
    Image fingerImage;
    GameObject respawnObject;
    Canvas teachDashCanvas;
    PlayerManager player;
    Obstacle[] childObstacles;
    float timer;
    bool pauseGame;
    bool firstCollision;

    /// <summary>
    /// Only the first call pauses. Every later call continues the tutorial instead.
    /// </summary>
    public void TeachDashCollision()
    {
        if(firstCollision == false)
        {
            firstCollision = true;
            // With timeScale at 0, Update drives the finger pulse with realWorldDeltaTime instead
            // of scaled time.
            Time.timeScale = 0;
            GameManager.sharedInstance.gameRunning = false;
            pauseGame = true;
            teachDashCanvas.enabled = true;
            UiManager.sharedInstance.SetInGameCanvasOnTop();
        }
        else
        {
            ContinueTutorial();
        }
    }

    public void ObstacleCollisionWasMade()
    {
        player.PlayExplosionInTutorial(gameObject);
    }

    public void ContinueTutorial()
    {
        foreach(Obstacle item in childObstacles)
        {
            item.StartMove();
        }
        GameManager.sharedInstance.gameRunning = true;
        teachDashCanvas.enabled = false;
        pauseGame = false;
    }

    void ExplosionOver()
    {
        CameraController.sharedInstance.TutorialMoveCameraAfterCollision(respawnObject.transform.position);
        if (player != null)
        {
            player.DisableHeldButtons();
            player.StopTakingInput();
            player.DisableDash();
        }
        
        if (CountDownScreen.sharedInstance != null)
        {
            if (!CountDownScreen.sharedInstance.gameObject.activeInHierarchy)
            {
                CountDownScreen.sharedInstance.gameObject.SetActive(true);
            }
            // Passing false means the countdown does not call CountDownEnded when it finishes.
            CountDownScreen.sharedInstance.StartCountDown(false);
        }
        teachDashCanvas.enabled = false;
        WormHoleAnimation.sharedInstance.StartWormhole();
        BackgroundManager.sharedInstance.MoveBgToArea(player.transform.position);
        player.ShowShipAfterDash(true);
        InGameUI.sharedInstance.UpdateDashButtonAlpha(1.0f);

        foreach (Obstacle item in childObstacles)
        {
            item.ResetObstacle();
        }
    }
    
    private void OnTriggerEnter(Collider obj)
    {
        PlayerShipCollider tempCollider = obj.gameObject.GetComponent<PlayerShipCollider>();
        if (tempCollider != null)
        {
            // The pause happens first. The player reference is then taken from the ship collider,
            // and dash and input are switched on for this step.
            TeachDashCollision();
            player = tempCollider.GetPlayerRef();
            player.EnableDash();
            player.StartTakingInput();
        }
    }

    private void Awake()
    {
        sharedInstance = this;
        teachDashCanvas = GetComponentInChildren<Canvas>();
        teachDashCanvas.enabled = false;
        fingerImage = teachDashCanvas.GetComponentInChildren<Image>();
        respawnObject = HelperMethods.FindChildObjectWithName(this.gameObject, "RespawnPoint");
        childObstacles = GetComponentsInChildren<Obstacle>();
    }

    void Update()
    {	
        if (pauseGame)
        {
            timer += GameManager.sharedInstance.realWorldDeltaTime;
            // The finger scale swings between 0.2 and 0.3 around 0.25, repeating about every 3.1 s
            // of real time.
            float wave = Mathf.Sin(timer / 0.5f);
            float pulse = wave * 0.05f;
            pulse += 0.25f;
            fingerImage.transform.localScale = new Vector3(pulse, pulse, 1.0f);
        }
    }
}
