using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FeedbackAndSaveTests : Play, IDisposable
{
	const string InputPath = "UI/Feedback Screen/Input";
	const string SendPath = "UI/Feedback Screen/SendButton";
	/// <summary>
	/// Holds the server StartServer opened. A test that closes the server itself sets this to null,
	/// so Dispose closes only one that is still open.
	/// </summary>
	HttpListener server;

	string Sheet { get { return Path.Combine(DataPath, "sheets", "Feedback.txt"); } }

	// A loopback port nobody listens on (yet).
	static int FreePort()
	{
		// Binding to port 0 makes the system pick a free loopback port. Stopping the probe
		// releases the port, so the feedback server can bind to it next.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	// Starts the feedback server in-process and points the WWW stand-in at it.
	void StartServer(string pass)
	{
		int port = FreePort();
		server = FeedbackServer.Program.Start(port, Path.Combine(DataPath, "sheets"), pass);
		Environment.SetEnvironmentVariable("FEEDBACK_SERVER_URL", "http://127.0.0.1:" + port);
	}

	// Runs frames until done holds, at most 5 s of game time (under the game's own 10 s send timeout).
	bool WaitFor(Func<bool> done)
	{
		for (int i = 0; i < 300 && !done(); i++)
		{
			Wait(1 / 60f);
		}
		// The condition is checked once more after the loop, so one that turns true on the last
		// frame still passes; false means the 300 frames (5 s) ran out.
		return done();
	}

	// The store button's largest tilt in degrees over a second of frames.
	float StoreTilt()
	{
		float most = 0;
		for (int i = 0; i < 60; i++)
		{
			Wait(1 / 60f);
			float z = Find("UI/MainMenu/Store").transform.eulerAngles.z;
			// eulerAngles.z comes back in the range 0 to 360, so a tilt of 354 is read as -6 and
			// counts as 6 degrees.
			most = Math.Max(most, Math.Abs(z > 180 ? z - 360 : z));
		}
		return most;
	}

	void Relaunch()
	{
		Scenes.Start(DataPath, false);
		// The 5.5 s wait matches Launch's 2 s plus 3.5 s, but the save already in DataPath is
		// kept, with no tutorial step.
		Wait(5.5f);
	}

	/// <summary>
	/// Because the class names IDisposable again, a Dispose call through the interface reaches this
	/// method rather than Play's. It closes the server and clears the variable before the base
	/// resets the engine and deletes the folder.
	/// </summary>
	public new void Dispose()
	{
		if (server != null)
		{
			server.Close();
		}
		Environment.SetEnvironmentVariable("FEEDBACK_SERVER_URL", null);
		base.Dispose();
	}

	[Fact]
	public void SentFeedbackLandsInTheSheetAndOpeningItInARunPauses()
	{
		Launch();
		StartServer("passcodehere");
		Do("tap UI/MainMenu/Feedback");
		Do("type " + InputPath + " love the black holes");
		Do("tap " + SendPath);
		Assert.True(WaitFor(() => Get<InputField>(InputPath).text == string.Empty));
		// A cleared input field means the send succeeded. The sheet must then hold the typed words
		// with each space stored as '*', followed by one newline.
		Assert.Equal("love*the*black*holes\n", File.ReadAllText(Sheet));
		Assert.True(Get<Button>(SendPath).interactable);

		Do("tap UI/Feedback Screen/Close");
		Do("tap UI/StartButton/Start");
		Wait(4);
		Assert.True(GameManager.sharedInstance.gameRunning);
		Do("tap UI/InGame/Feedback");
		float y = GameManager.sharedInstance.player.transform.position.y;
		Wait(1);
		Assert.True(Find("UI/Feedback Screen").activeInHierarchy);
		Assert.True(Get<Canvas>("UI/PausedScreen").enabled);
		Assert.False(GameManager.sharedInstance.gameRunning);
		// An unchanged ship height across a second of frames shows the run stopped when the
		// feedback screen opened.
		Assert.Equal(y, GameManager.sharedInstance.player.transform.position.y);
	}

	[Fact]
	public void EmptyFeedbackIsNotSent()
	{
		Launch();
		StartServer("passcodehere");
		Do("tap UI/MainMenu/Feedback");
		Do("tap " + SendPath);
		Wait(1);
		Assert.True(Get<Button>(SendPath).interactable);
		Assert.False(Get<Image>("UI/Feedback Screen/LoadingCircle").enabled);
		Assert.False(File.Exists(Sheet));
		// Output would hold the request line for the script path had a send been made.
		Assert.DoesNotContain("GET /macros", Output);
	}

	[Fact]
	public void ARefusedOrFailedSendKeepsTheText()
	{
		Launch();
		// The game sends the passcode that lets the first test's send through, so a server started
		// with a different one refuses the send.
		StartServer("another password");
		Do("tap UI/MainMenu/Feedback");
		Do("type " + InputPath + " keep me");
		Do("tap " + SendPath);
		Assert.True(WaitFor(() => Get<Button>(SendPath).interactable));
		Assert.Contains("-> Incorrect Password", Output);
		Assert.Equal("keep me", Get<InputField>(InputPath).text);
		Assert.False(File.Exists(Sheet));

		// The server stops: its port is closed now.
		server.Close();
		// Set to null so that Dispose does not close the same server a second time.
		server = null;
		Do("tap " + SendPath);
		Assert.True(WaitFor(() => Get<Button>(SendPath).interactable));
		Assert.Equal("keep me", Get<InputField>(InputPath).text);
		// The loading circle stays up after a failed send: the send was tried.
		Assert.True(Get<Image>("UI/Feedback Screen/LoadingCircle").enabled);
	}

	[Fact]
	public void ProgressSurvivesARestart()
	{
		Launch();
		GameManager gm = GameManager.sharedInstance;
		Do("tap UI/MainMenu/Settings");
		Wait(0.5f);
		Do("tap UI/Settings Screen/Sound OnOff Holder");
		Do("tap UI/Settings Screen/Rate");
		Do("answer no");
		gm.AddCoins(250);
		gm.UpdateHighScore(61.5f, 61500);
		gm.UnlockSkin("Ship_3");
		gm.SwapPlayerSkin("Ship_3");
		gm.UnlockShield();
		gm.UnlockInvunerableDash();
		gm.RemoveAds();
		Wait(0.5f);
		Do("quit");
		int before = Output.Length;

		Relaunch();
		gm = GameManager.sharedInstance;
		Assert.Equal(250, gm.collectedCoins);
		Assert.Equal(61.5f, gm.GetHighScore());
		// Ship_1 is unlocked from the start and Ship_3 is at index 2, so only those two slots are
		// true.
		Assert.Equal(new[] { true, false, true, false, false, false }, gm.GetSavedUnlocks());
		Assert.Equal(1, StoreController.sharedInstance.shipsPurchased);
		Assert.Equal("Ship_3", gm.player.transform.GetChild(0).name);
		Assert.True(gm.CheckShieldUnlocked());
		Assert.Equal("Teleport", Get<Text>("UI/InGame/DashSlider/DashAlpha/Button/Label").text);
		Assert.True(gm.CheckAdsRemoved());
		// Only the output written after the relaunch is searched, so a banner line from the first
		// launch cannot fail the check.
		Assert.DoesNotContain("Banner ad", Output.Substring(before));
		// The Sound On/Off tap before the save must come back as muted menu music.
		Assert.True(Get<AudioSource>("SoundManager/MenuMusic").mute);
		Assert.Null(Find("Tutorial"));
		// Best time and a bought ship would prompt for a rating, unless the answer "no" was kept.
		Assert.False(NativeMobileManager.sharedInstance.ShowRateGameOnDeath());
	}

	[Serializable]
	public class Foreign
	{
		/// <summary>
		/// Static, so it is set to 0 at the start of the test; it only rises if a Foreign object
		/// gets deserialized.
		/// </summary>
		public static int built;

		[OnDeserialized]
		void Built(StreamingContext context)
		{
			built++;
		}
	}

	// A refused save leaves the game starting from the first-launch defaults.
	[Fact]
	public void ASaveFileOfAnotherTypeOrCutShortIsRefused()
	{
		Foreign.built = 0;
		string save = Path.Combine(DataPath, "gameData_0.dat");
		using (FileStream file = File.Create(save))
		{
#pragma warning disable SYSLIB0011
			new BinaryFormatter().Serialize(file, new List<Foreign> { new Foreign() });
#pragma warning restore SYSLIB0011
		}
		Relaunch();
		// A count of 0 shows the game refused the foreign save without building a single object
		// from it.
		Assert.Equal(0, Foreign.built);
		Assert.DoesNotContain("Exception", Output);
		Assert.True(GameManager.sharedInstance.dataLoaded);
		Assert.True(Get<Button>("UI/StartButton/Start").interactable);

		// A save cut short, as when the app is killed while writing it.
		GameManager.sharedInstance.AddCoins(30);
		GameManager.sharedInstance.SaveGameData();
		byte[] saved = File.ReadAllBytes(save);
		// The range keeps the first half of the bytes, for example 100 of 200.
		File.WriteAllBytes(save, saved[..(saved.Length / 2)]);
		Relaunch();
		Assert.True(GameManager.sharedInstance.dataLoaded);
		Assert.Equal(0, GameManager.sharedInstance.collectedCoins);
		// Zero stars and the tutorial back mean the cut-short save was dropped in favour of the
		// first-launch defaults.
		Assert.NotNull(Find("Tutorial"));
	}

	[Fact]
	public void FirstLaunchHasOnlyShip1AndTheTutorial()
	{
		Launch(tutorialDone: false);
		GameManager gm = GameManager.sharedInstance;
		Assert.Equal(new[] { true, false, false, false, false, false }, gm.GetSavedUnlocks());
		Assert.Equal("Ship_1", gm.player.transform.GetChild(0).name);
		Assert.False(gm.tutorialCompleted);
		Assert.NotNull(Find("Tutorial"));
		Assert.Equal(0, gm.collectedCoins);
	}

	[Fact]
	public void StoreButtonShakesFromAHundredStarsUntilFiveShipsAreBought()
	{
		Launch();
		GameManager.sharedInstance.AddCoins(99);
		Assert.Equal(0, StoreTilt());
		GameManager.sharedInstance.AddCoins(1);
		// The 100th star starts the shaking; 99 leaves the button still.
		Assert.InRange(StoreTilt(), 5f, 7.5f);

		// Unlocks Ship_2 through Ship_6, five ships in all, which stops the shaking even though
		// the stars stay at 100.
		for (int i = 2; i <= 6; i++)
		{
			GameManager.sharedInstance.UnlockSkin("Ship_" + i);
		}
		GameManager.sharedInstance.SaveGameData();
		Relaunch();
		Assert.Equal(100, GameManager.sharedInstance.collectedCoins);
		Assert.Equal(0, StoreTilt());
	}

	[Fact]
	public void FrameTimeOverlayShowsMsAndFps()
	{
		Launch();
		Assert.True(Get<Canvas>("FrameTime").enabled);
		// At frames of 1/60 s, 1000 / 60 ≈ 16.7 ms.
		Assert.Equal("16.7 ms (60 fps)", Get<Text>("FrameTime/FPS").text);
	}

	[Fact]
	public void SplinePathFliesACurveFromTheOriginToFortyForty()
	{
		Scenes.Start(DataPath, false);
		Assert.True(WaitFor(() => Find("SplinePath") != null));
		Transform path = Find("SplinePath").transform;
		List<Vector3> points = new List<Vector3> { path.position };
		for (int i = 0; i < 60; i++)
		{
			Wait(1 / 60f);
			points.Add(path.position);
		}
		Assert.InRange(Vector3.Distance(points[0], Vector3.zero), 0f, 5f);
		Assert.InRange(Vector3.Distance(points[points.Count - 1], new Vector3(40, 40, 0)), 0f, 4f);
		float bend = 0;
		foreach (Vector3 p in points)
		{
			// Distance from the line y = x. For example, a point at (10, 0) lies 7.07 off it.
			bend = Math.Max(bend, Math.Abs(p.x - p.y) / Mathf.Sqrt(2));
		}
		Assert.True(bend > 5, "off the straight line by " + bend);
		Assert.True(new HashSet<Vector3>(points).Count > 20);
		// The 61 samples end with the last ten equal, so the path has stopped at its end.
		Assert.Equal(points[points.Count - 1], points[points.Count - 10]);
	}

	[Fact]
	public void SettingsDebugCallAdds1000Stars()
	{
		Launch();
		Do("tap UI/MainMenu/Settings");
		Wait(0.5f);
		Do("call UI/Settings Screen SettingsManager.DEBUG");
		Assert.Equal(1000, GameManager.sharedInstance.collectedCoins);
		// The game-over star count must show the new total too.
		Assert.Equal("1000", Get<Text>("UI/GameOverUI/Star/Coins").text);
	}
}
