// Stand-in for the Android plug-in's sharing (AndroidSocialGate): prints the share sheet's text.
using UnityEngine;

public static class AndroidSocialGate
{
	public static void StartShareIntent(string caption, string message, string subject)
	{
		string subjectText = string.IsNullOrEmpty(subject) ? string.Empty : " (subject: " + subject + ")";
		Debug.Log("[Share sheet] " + caption + ": " + message + subjectText);
	}
}
