/*
 * Starts the scenes once and checks the launch at three times: the loading bar partway filled at
 * 0.5 s, the loading canvas gone with Start still locked at 2 s, and a tappable menu with banner
 * ad and music at 5.5 s.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LaunchTests : Play
{
	[Fact]
	public void LaunchFillsTheBarThenShowsATappableMenu()
	{
		Scenes.Start(DataPath, false);
		Wait(0.5f);
		float bar = Get<Slider>("Loading/Slider").value;
		// The bar has to be partway filled, neither still at 0 nor already at the 0.9 where an
		// asynchronous load waits.
		Assert.InRange(bar, 0.2f, 0.9f);
		Wait(1.5f);
		Assert.False(Get<Canvas>("Loading").enabled);
		Assert.False(Get<Button>("UI/StartButton/Start").interactable);

		Wait(3.5f);
		Assert.True(Get<Button>("UI/StartButton/Start").interactable);
		Assert.Null(Find("SplashScreen"));
		Assert.Contains("Banner ad", Output);
		Assert.True(Get<AudioSource>("SoundManager/MenuMusic").isPlaying);
		Assert.DoesNotContain("Exception", Output);
	}
}
