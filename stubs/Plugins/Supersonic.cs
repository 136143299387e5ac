// Stand-in for the Supersonic (ironSource) rewarded-video ad network's Unity SDK (Supersonic.Agent,
// SupersonicEvents, SupersonicPlacement): once the agent is started and rewarded video is
// initialised a video is ready; showing it plays it at once and reports it opened, rewarded and
// closed. The test hook Supersonic.VideosAvailable = false makes the network have no video.
using System;
using UnityEngine;

public class SupersonicPlacement
{
	internal SupersonicPlacement(string placementName, string rewardName, int rewardAmount)
	{
		this.placementName = placementName;
		this.rewardName = rewardName;
		this.rewardAmount = rewardAmount;
	}

	private readonly string placementName;
	private readonly string rewardName;
	private readonly int rewardAmount;

	public string getPlacementName()
	{
		return placementName;
	}

	public string getRewardName()
	{
		return rewardName;
	}

	public int getRewardAmount()
	{
		return rewardAmount;
	}
}

public static class SupersonicEvents
{
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;

	internal static void RaiseOpened()
	{
		if (onRewardedVideoAdOpenedEvent != null)
		{
			onRewardedVideoAdOpenedEvent();
		}
	}

	internal static void RaiseRewarded(SupersonicPlacement placement)
	{
		if (onRewardedVideoAdRewardedEvent != null)
		{
			onRewardedVideoAdRewardedEvent(placement);
		}
	}

	internal static void RaiseClosed()
	{
		if (onRewardedVideoAdClosedEvent != null)
		{
			onRewardedVideoAdClosedEvent();
		}
	}

	internal static void ResetStandIn()
	{
		onRewardedVideoAdOpenedEvent = null;
		onRewardedVideoAdRewardedEvent = null;
		onRewardedVideoAdClosedEvent = null;
	}
}

public class SupersonicAgent
{
	private bool started;
	private bool rewardedVideoInitialised;
	private string appKey;

	internal SupersonicAgent()
	{
	}

	public void start()
	{
		started = true;
	}

	public void initRewardedVideo(string appKey, string userId)
	{
		if (!started)
		{
			Debug.Log("[Rewarded video] initRewardedVideo before start: the network is not started");
			return;
		}
		this.appKey = appKey;
		rewardedVideoInitialised = true;
	}

	public bool isRewardedVideoAvailable()
	{
		return rewardedVideoInitialised && Supersonic.VideosAvailable;
	}

	public void showRewardedVideo()
	{
		if (!isRewardedVideoAvailable())
		{
			Debug.Log("[Rewarded video] No video to show");
			return;
		}
		SupersonicPlacement placement = new SupersonicPlacement("DefaultRewardedVideo", "Virtual Item", 1);
		Debug.Log("[Rewarded video] A video ad plays to the end (app " + appKey + ", placement "
			+ placement.getPlacementName() + ", reward " + placement.getRewardAmount() + " " + placement.getRewardName() + ")");
		SupersonicEvents.RaiseOpened();
		SupersonicEvents.RaiseRewarded(placement);
		SupersonicEvents.RaiseClosed();
	}
}

public static class Supersonic
{
	private static SupersonicAgent agent;

	static Supersonic()
	{
		VideosAvailable = true;
	}

	public static SupersonicAgent Agent
	{
		get
		{
			if (agent == null)
			{
				agent = new SupersonicAgent();
			}
			return agent;
		}
	}

	/// <summary>
	/// Test hook: whether the network has a video to fill a request (true unless a test sets it
	/// false). With false, no video is ever ready.
	/// </summary>
	public static bool VideosAvailable { get; set; }

	internal static void ResetStandIn()
	{
		agent = null;
		VideosAvailable = true;
		SupersonicEvents.ResetStandIn();
	}
}
