// Stand-in for the native pop-ups plug-in's rate dialog (MobileNativeRateUs, MNDialogResult): Start
// prints the dialog and it waits for the player's answer, which MobileNativeRateUs.AnswerOpenDialog
// gives (the host's `answer rate|later|no` command).
using System;
using UnityEngine;

public enum MNDialogResult
{
	RATED,
	REMIND,
	DECLINED
}

public class MobileNativeRateUs
{
	// The dialog on screen waiting for an answer, if any.
	private static MobileNativeRateUs openDialog;

	private readonly string title;
	private readonly string message;
	private string androidAppUrl;

	public event Action<MNDialogResult> OnComplete;

	public MobileNativeRateUs(string title, string message)
	{
		this.title = title;
		this.message = message;
	}

	public void SetAndroidAppUrl(string url)
	{
		androidAppUrl = url;
	}

	public void Start()
	{
		openDialog = this;
		Debug.Log("[Rate dialog] " + title + " " + message + "  [Rate] [Later] [No]");
	}

	/// <summary>
	/// Answers the open rate dialog: closes it and raises its OnComplete with the answer. Returns
	/// false, doing nothing, when no dialog is open.
	/// </summary>
	public static bool AnswerOpenDialog(MNDialogResult result)
	{
		MobileNativeRateUs dialog = openDialog;
		if (dialog == null)
		{
			return false;
		}
		openDialog = null;
		if (result == MNDialogResult.RATED && !string.IsNullOrEmpty(dialog.androidAppUrl))
		{
			Debug.Log("[Rate dialog] Opens the store page " + dialog.androidAppUrl);
		}
		if (dialog.OnComplete != null)
		{
			dialog.OnComplete(result);
		}
		return true;
	}

	internal static void ResetStandIn()
	{
		openDialog = null;
	}
}
