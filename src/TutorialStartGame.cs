/*
 * Shows a tutorial-completed message when the ship enters this trigger. It holds for 0.75 s of
 * scaled time, fades the text out over 0.75 s, then hides the canvas and marks the tutorial
 * completed.
 */
using UnityEngine;
using UnityEngine.UI;
public class TutorialStartGame : MonoBehaviour
{
    Canvas tutorialCompletedCanvas;
    Text completedText;
    float timer;
    bool fadeText;

    private void OnTriggerEnter(Collider obj)
    {
        PlayerShipCollider tempCollider = obj.GetComponent<PlayerShipCollider>();
        if (tempCollider != null)
        {
            tutorialCompletedCanvas.enabled = true;
        }
    }

    private void Awake()
    {
        tutorialCompletedCanvas = GetComponentInChildren<Canvas>();
        tutorialCompletedCanvas.enabled = false;
        completedText = tutorialCompletedCanvas.gameObject.GetComponentInChildren<Text>();
    }

    private void Update()
    {
        // The timer counts up to 0.75 while the message is held, then counts down as alpha =
        // timer/0.75. Halfway through the fade, timer 0.375 gives alpha 0.5.
        if(tutorialCompletedCanvas.enabled == true && fadeText == false)
        {
            timer += Time.deltaTime;
            if(timer >= 0.75f)
            {
                timer = 0.75f;
                fadeText = true;
            }
        }
        else if(fadeText == true)
        {
            timer -= Time.deltaTime;

            Color tempColour = completedText.color;

            float lerpScale = timer / 0.75f;
            completedText.color = new Color(tempColour.r, tempColour.g, tempColour.b, lerpScale);

            // Disabling the canvas and clearing fadeText stops both branches until the ship enters
            // again.
            if (timer <= 0)
            {
                tutorialCompletedCanvas.enabled = false;
                fadeText = false;
                GameManager.sharedInstance.SetTutorialCompleted();
            }
        }
    }
}
