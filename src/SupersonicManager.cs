using UnityEngine;

public class SupersonicManager : MonoBehaviour
{
	public static SupersonicManager sharedInstance;

	private const string appKey = "YOUR_SUPERSONIC_APP_KEY";
	private const string userId = "Player";

	//Set when the network reports the reward of the video that is playing
	private bool rewardReceived;


	private void Awake()
	{
		sharedInstance = this;

		SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
		SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;

		Supersonic.Agent.start();
		Supersonic.Agent.initRewardedVideo(appKey, userId);
	}


	public bool CheckVideoAvailable()
	{
		return Supersonic.Agent.isRewardedVideoAvailable();
	}


	//Plays a rewarded video.  UiManager hears when it starts and when it ends, or that none could be shown
	public void ShowVideoAd()
	{
		if(CheckVideoAvailable() == false)
		{
			Debug.Log("No rewarded video available");
			UiManager.sharedInstance.ReturnFromAd(false, AdPlayed.Rewarded);
			return;
		}

		rewardReceived = false;
		Supersonic.Agent.showRewardedVideo();
	}


	private void RewardedVideoAdOpenedEvent()
	{
		UiManager.sharedInstance.AdStarted(AdPlayed.Rewarded);
	}


	private void RewardedVideoAdRewardedEvent(SupersonicPlacement placement)
	{
		rewardReceived = true;
	}


	//Only a video that ended with its reward counts as shown
	private void RewardedVideoAdClosedEvent()
	{
		UiManager.sharedInstance.ReturnFromAd(rewardReceived, AdPlayed.Rewarded);
		rewardReceived = false;
	}
}
