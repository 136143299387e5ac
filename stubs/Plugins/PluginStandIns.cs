// Stand-in support, not a plug-in: forgets the state the plug-in stand-ins keep in static members
// (events, owned products, the open rate dialog, the rewarded-video network, the singletons), so
// each test starts from a fresh world.
using System;
using System.Collections.Generic;

public static class PluginStandIns
{
	private static readonly List<Action> singletonResets = new List<Action>();

	/// <summary>Clears every plug-in stand-in's static state.</summary>
	public static void Reset()
	{
		lock (singletonResets)
		{
			foreach (Action reset in singletonResets.ToArray())
			{
				reset();
			}
		}
		UM_InAppPurchaseManager.ResetStandIn();
		SA.IOSNative.StoreKit.IOSInAppPurchaseManager.ResetStandIn();
		UM_GameServiceManager.ResetStandIn();
		MobileNativeRateUs.ResetStandIn();
		Supersonic.ResetStandIn();
	}

	// Each singleton type registers how to forget its instance.
	internal static void OnReset(Action reset)
	{
		lock (singletonResets)
		{
			singletonResets.Add(reset);
		}
	}
}
