/*
 * Shows a smoothed frame time and frame rate in a child Text named FPS.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS_Debug : MonoBehaviour
{
    float deltaTime = 0.0f;
    public float m_lastFramerate;

    Text FPS_counter;

    void Awake()
    {
        FPS_counter = HelperMethods.FindChildObjectWithName(gameObject, "FPS").GetComponent<Text>();
    }

    void Update()
    {
        // Moves 10% of the way toward each new frame time. At a steady 0.02 s it settles at 20.0
        // ms (50 fps).
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;

        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

        FPS_counter.text = text;
    }
}
