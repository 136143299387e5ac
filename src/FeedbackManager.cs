using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FeedbackManager : MonoBehaviour
{
    InputField feedbackInputField;
    Image loadingCircle;
    Button sendButton;

    public void SendString()
    {
        // Empty text is never sent; the button is disabled to prevent duplicate posts.
        if (feedbackInputField.text != string.Empty)
        {
            loadingCircle.enabled = true;
            sendButton.interactable = false;
            StartCoroutine(SendData());
        }
    }

    void Awake()
    {
        feedbackInputField = GetComponentInChildren<InputField>();
        sendButton = HelperMethods.FindChildObjectWithName(this.gameObject, "SendButton").GetComponent<Button>();
        loadingCircle = HelperMethods.FindChildObjectWithName(this.gameObject, "LoadingCircle").GetComponent<Image>();
        loadingCircle.enabled = false;
    }

    void Update()
    {
    }

    private IEnumerator SendData()
    {
        //Replacing spaces with * because WWW doesn't allow spaces in the url name
        string feedback = feedbackInputField.text.Replace(" ", "*");

        string connectionString = "https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec";
        connectionString += "?ssid=" + "YOUR_SPREADSHEET_ID";
        connectionString += "&sheet=" + "Feedback";
        connectionString += "&pass=" + "passcodehere";
        connectionString += "&val1=" + WWW.EscapeURL(feedback);
        connectionString += "&action=" + "SetData";

        WWW www = new WWW(connectionString);

        float elapsedTime = 0f;
        while (!www.isDone)
        {
            elapsedTime += Time.deltaTime;
            // After 10 s the screen closes and the input resets, and the check below ends the
            // coroutine.
            if (elapsedTime >= 10f)
            {
                feedbackInputField.text = string.Empty;
                loadingCircle.enabled = false;
                sendButton.interactable = true;
                UiManager.sharedInstance.CloseFeedbackScreenTapped();
                break;
            }

            yield return null;
        }

        if (www.isDone == false
            || string.IsNullOrEmpty(www.error) == false)
        {
            // The loading circle stays visible on an error, and the text is kept so it can be
            // resent.
            sendButton.interactable = true;
            // usually meaning error's. e.g. no internet connection or mistake in URL. 
            yield break;
        }

        string response = www.text;
        if (response.Contains("Incorrect Password"))
        {
            sendButton.interactable = true;
            // pass is just a parameter in the url designed to keep hackers out
            yield break;
        }

        // Sent data successfully, can display some meaningful UI to inform the user.
        if (response.Contains("RCVD OK"))
        {
            feedbackInputField.text = string.Empty;
            loadingCircle.enabled = false;
            sendButton.interactable = true;

            UiManager.sharedInstance.CloseFeedbackScreenTapped();
            yield break;
        }

        // Any other answer leaves the text, and the button can send it again.
        sendButton.interactable = true;
    }
}
