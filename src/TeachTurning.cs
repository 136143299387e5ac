/*
 * Runs the turning tutorial step. The first time the ship enters this trigger, scaled time stops
 * and a canvas with two flashing side panels appears. Update animates the panels in real time, and
 * once its timer has run down it waits for turning input to restore time and start the game. That
 * input comes through the player on mobile and from the arrow keys elsewhere. ExplosionOver
 * returns the camera to the respawn point, resets the player and obstacles, and runs a countdown
 * that does not start the game again.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeachTurning : MonoBehaviour
{
    Image leftHand;
    Image rightHand;
    Image rightSide;
    Image leftSide;
    GameObject respawnObject;
    Canvas turningCanvas;
    PlayerManager player;
    Obstacle[] childObstacles;
    /// <summary>
    /// Update counts this down in real time, and input is only read once it reaches 0, about one
    /// second after the pause begins.
    /// </summary>
    float timer = 1;
    float scaler = 0.05f;

    bool pauseGame;
    bool firstCollisionMade;

    /// <summary>
    /// Only the first call does anything; later calls are ignored.
    /// </summary>
    public void TeachTurningCollision()
    {
        if(firstCollisionMade == false)
        {
            firstCollisionMade = true;
            Time.timeScale = 0f;
            turningCanvas.enabled = true;
            pauseGame = true;
            UiManager.sharedInstance.SetInGameCanvasOnTop();
        }
    }

    public void ObstacleCollisionWasMade()
    {
        player.PlayExplosionInTutorial(gameObject);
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
            CountDownScreen.sharedInstance.StartCountDown(false);
        }

        turningCanvas.enabled = false;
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
            // The player is stored before the pause so ObstacleCollisionWasMade and ExplosionOver
            // can use it.
            player = tempCollider.GetPlayerRef();
            TeachTurningCollision();
            tempCollider.GetPlayerRef().StartTakingInput();
        }
    }

    private void Awake()
    {
        turningCanvas = GetComponentInChildren<Canvas>();
        turningCanvas.enabled = false;

        // Both hand images start hidden. The two flash images keep their state here, and Update
        // sets their alpha.
        GameObject tempObj = HelperMethods.FindChildObjectWithName(turningCanvas.gameObject, "LeftHand");
        if (tempObj != null)
        {
            leftHand = tempObj.GetComponent<Image>();
        }
        leftHand.enabled = false;

        tempObj = HelperMethods.FindChildObjectWithName(turningCanvas.gameObject, "RightHand");
        if (tempObj != null)
        {
            rightHand = tempObj.GetComponent<Image>();
        }
        rightHand.enabled = false;

        tempObj = HelperMethods.FindChildObjectWithName(turningCanvas.gameObject, "RightFlash");
        if (tempObj != null)
        {
            rightSide = tempObj.GetComponent<Image>();
        }

        tempObj = HelperMethods.FindChildObjectWithName(turningCanvas.gameObject, "LeftFlash");
        if (tempObj != null)
        {
            leftSide = tempObj.GetComponent<Image>();
        }

        respawnObject = HelperMethods.FindChildObjectWithName(this.gameObject, "RespawnPoint");
        childObstacles = GetComponentsInChildren<Obstacle>();
    }

    void Update()
    {
        if (pauseGame)
        {
            timer -= GameManager.sharedInstance.realWorldDeltaTime;
            
            float sinWave = Mathf.Sin(timer / 0.75f);

            float scale = Mathf.Abs(sinWave * scaler);
            scale += 0.15f;

            sinWave = Mathf.Sin(timer / 0.75f);
            // The right panel's alpha follows |sin| and the left panel's |cos|, each between 0 and
            // 0.5, so they alternate. For example, at timer 0 the right panel is clear and the
            // left one is at 0.5.
            float sinAlpha = Mathf.Abs(sinWave * 0.5f);
            Color tempColor = rightSide.color;
            rightSide.color = new Color(tempColor.r, tempColor.g, tempColor.b, sinAlpha);

            sinWave = Mathf.Cos(timer / 0.75f);
            sinAlpha = Mathf.Abs(sinWave * 0.5f);
            tempColor = leftSide.color;
            leftSide.color = new Color(tempColor.r, tempColor.g, tempColor.b, sinAlpha);

            // The timer keeps going below 0, so the flashing continues while input is awaited.
            if (timer <= 0)
            {
                bool hasTapped = false;
                // On mobile the player reports turning input; elsewhere either arrow key counts.
                if (Application.isMobilePlatform == true)
                {
                    if (GameManager.sharedInstance.player.CheckTurningInput())
                    {
                        hasTapped = true;
                    }
                }
                else
                {
                    bool leftKey = Input.GetKey(KeyCode.LeftArrow);
                    bool rightKey = Input.GetKey(KeyCode.RightArrow);
                    if (leftKey || rightKey)
                    {
                        hasTapped = true;
                    }
                }

                if(hasTapped)
                {
                    // Time scale is restored before the game is started and the canvas is hidden.
                    Time.timeScale = 1;
                    HelperMethods.StartGame();
                    pauseGame = false;
                    turningCanvas.enabled = false;
                }
            }
        }
    }
}
