// Stand-in for the iOS plug-in's native pop-ups (IOSNativePopUpManager): prints the message box.
using UnityEngine;

namespace SA.IOSNative.Core
{
	public static class IOSNativePopUpManager
	{
		public static void showMessage(string title, string message)
		{
			Debug.Log("[Pop-up] " + title + ": " + message + "  [OK]");
		}
	}
}
