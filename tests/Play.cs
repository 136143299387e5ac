// Test helper: a fresh world with a fresh save folder, loaded through the host's scenes and played with
// the host's typed commands, with the console (the game's Debug lines and the stand-ins') captured.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	readonly StringWriter console = new StringWriter();
	readonly TextWriter realConsole = Console.Out;

	protected Play()
	{
		Directory.CreateDirectory(DataPath);
		Console.SetOut(console);
	}

	// Launches the game (as the host does) and waits for the main menu; a finished tutorial is saved
	// first unless the test wants a first launch.
	protected void Launch(bool tutorialDone = true, bool mobile = false)
	{
		Scenes.Start(DataPath, mobile);
		Wait(2);
		if (tutorialDone)
		{
			GameManager.sharedInstance.tutorialCompleted = true;
			GameManager.sharedInstance.SaveGameData();
			Scenes.Start(DataPath, mobile);
			Wait(2);
		}
		Wait(3.5f);
	}

	protected void Do(string command) { Program.Execute(command); }
	protected void Wait(float seconds) { Program.Wait(seconds); }
	protected GameObject Find(string path) { return Program.Find(path); }
	protected T Get<T>(string path) { return Find(path).GetComponent<T>(); }
	protected string Output { get { return console.ToString(); } }

	public void Dispose()
	{
		Console.SetOut(realConsole);
		Engine.Reset();
		Directory.Delete(DataPath, true);
	}
}
