// The start: plays the Unity player's part. It loads the scenes, then runs frames from typed commands,
// one a line on standard input, and prints the game's Debug lines and the stand-ins' lines as they come.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		// The default save folder sits in the user's home directory, and --data replaces it.
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ship-game");
		bool mobile = false;
		// Unity seeds its generator afresh at each start; --seed N plays a given game again.
		int seed = Environment.TickCount;
		// Flags may come in any order. An unknown word is skipped, and --data or --seed given as
		// the last word, with no value after it, is ignored.
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length)
			{
				data = args[++i];
			}
			else if (args[i] == "--seed" && i + 1 < args.Length)
			{
				seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
			}
			else if (args[i] == "--mobile")
			{
				mobile = true;
			}
		}
		// CreateDirectory does nothing when the folder already exists, so an earlier save is kept
		// and read again.
		Directory.CreateDirectory(data);
		Console.WriteLine("Save folder: " + data + (mobile ? " (phone)" : string.Empty) + ", seed " + seed);
		// This must run before the first command: it resets the engine and loads the loading
		// scene, so Find and Summary have roots to search.
		Scenes.Start(data, mobile, seed);

		string line;
		// ReadLine returns null at the end of input, so a piped script ends the run without a quit
		// command, though the game then gets no quit message.
		while ((line = Console.ReadLine()) != null)
		{
			if (!Execute(line))
			{
				break;
			}
		}
		return 0;
	}

	// Runs one command; false after quit.
	public static bool Execute(string line)
	{
		// Only spaces split words, and runs of spaces collapse into one break.
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Blank lines, and lines whose first word starts with #, are comments in a command script
		// and do nothing.
		if (words.Length == 0 || words[0].StartsWith("#"))
		{
			return true;
		}
		// The words after the command are joined again with one space each, so object names that
		// contain spaces still resolve.
		string rest = string.Join(" ", words.Skip(1));
		try
		{
			switch (words[0])
			{
				case "wait":
					Wait(float.Parse(rest, CultureInfo.InvariantCulture));
					break;
				case "tap":
					Tap(rest);
					break;
				case "press":
				case "release":
					Pointer(rest, words[0] == "press");
					break;
				case "slide":
					Slide(words);
					break;
				case "type":
					TypeText(words);
					break;
				case "key":
					// For example, "key left down" presses the left arrow. Any third word other
					// than down releases the key, and a missing word raises
					// IndexOutOfRangeException, which is caught below.
					Engine.SetKey(ParseKey(words[1]), words[2] == "down");
					break;
				case "answer":
					Answer(rest);
					break;
				case "background":
				case "foreground":
					Engine.SendApplicationPause(words[0] == "background");
					break;
				case "call":
					Call(words);
					break;
				case "show":
					// With no path, show prints the game summary; with a path, it prints the
					// object tree under that object.
					Console.Write(rest.Length == 0 ? Summary() : Show(Resolve(rest), 0));
					break;
				case "quit":
					// The quit message is sent before the loop stops, so scripts can save on the
					// way out.
					Engine.SendApplicationQuit();
					return false;
				default:
					Console.WriteLine("Unknown command: " + words[0]);
					break;
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
		{
			// Only bad input is turned into a message here; any other exception from a handler
			// goes on up to Main.
			Console.WriteLine("Can't read '" + line.Trim() + "': " + e.Message);
		}
		catch (PathException e)
		{
			// PathException already carries a complete message.
			Console.WriteLine(e.Message);
		}
		return true;
	}

	public static void Wait(float seconds)
	{
		// Seconds become a whole number of fixed frames, rounded to the nearest, with a halfway
		// count going to the even neighbour. A wait shorter than half a frame, or a negative one,
		// steps nothing.
		int frames = (int)Math.Round(seconds / Engine.FrameTime);
		for (int i = 0; i < frames; i++)
		{
			Engine.Step();
		}
	}

	/// <summary>
	/// Raised when a typed path names no object; Execute prints only its message.
	/// </summary>
	class PathException : Exception
	{
		public PathException(string message) : base(message) { }
	}

	// A path of object names from a scene root, such as UI/MainMenu/Store.
	public static GameObject Find(string path)
	{
		// The first name picks scene roots, and the rest is looked up below each one as a child
		// path by Transform.Find.
		string[] names = path.Split('/');
		// Several roots can share a name, so each is tried in turn and the first that holds the
		// rest of the path wins.
		foreach (GameObject root in Engine.Roots.Where(r => r.name == names[0]))
		{
			Transform found = names.Length == 1 ? root.transform : root.transform.Find(string.Join("/", names.Skip(1)));
			if (found != null)
			{
				return found.gameObject;
			}
		}
		return null;
	}

	static GameObject Resolve(string path)
	{
		GameObject go = Find(path);
		if (go == null)
		{
			throw new PathException("No object at " + path);
		}
		return go;
	}

	// The longest run of words from the start that names an object, and the words after it.
	static GameObject ResolvePrefix(string[] words, out string[] after)
	{
		// The longest path is tried first, so a name with spaces beats a shorter object that
		// shares its first words. n stops at 2, so at least one word is always left after the
		// path. For example, "call UI/Store Screen StoreController.BackButtonTapped" has four
		// words; n = 3 finds "UI/Store Screen" and leaves the method name.
		for (int n = words.Length - 1; n >= 2; n--)
		{
			GameObject go = Find(string.Join(" ", words.Skip(1).Take(n - 1)));
			if (go != null)
			{
				after = words.Skip(n).ToArray();
				return go;
			}
		}
		// Also reached when the line has fewer than three words.
		throw new PathException("No object at " + string.Join(" ", words.Skip(1)));
	}

	static string PathOf(GameObject go)
	{
		// Builds the slash path from the root down by recursion, in the same form Find accepts.
		return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
	}

	// Why a player can't reach this control, or null when it can be used.
	static string Blocked(GameObject go)
	{
		// activeInHierarchy already covers inactive parents, so the loop below only has to check
		// canvases.
		if (!go.activeInHierarchy)
		{
			return "it is not active";
		}
		// Walks from the control up to its root; any disabled Canvas on the way hides it, a nested
		// one included.
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			Canvas canvas = t.GetComponent<Canvas>();
			if (canvas != null && !canvas.enabled)
			{
				return "its canvas " + t.name + " is hidden";
			}
		}
		return null;
	}

	static void Tap(string path)
	{
		GameObject go = Resolve(path);
		Button button = go.GetComponent<Button>();
		// The checks run in order: not a button, then unreachable, then disabled, then not
		// interactable. Only the first reason found is reported.
		string why = button == null ? "it is not a button" : Blocked(go) ?? (!button.enabled ? "it is disabled" : !button.interactable ? "it is not interactable" : null);
		if (why != null)
		{
			Console.WriteLine("Can't tap " + path + ": " + why);
			return;
		}
		Console.WriteLine("Tapped " + path);
		// The click listeners run inside Guard, so a script's exception is logged and the command
		// loop carries on.
		Guard(button.onClick.Invoke);
	}

	static void Pointer(string path, bool down)
	{
		GameObject go = Resolve(path);
		Action<bool> control;
		// Only objects made by Scenes.Touch are in TouchControls, so plain buttons and sliders are
		// refused here.
		string why = !Scenes.TouchControls.TryGetValue(go, out control) ? "it is not a touch control" : Blocked(go);
		if (why != null)
		{
			Console.WriteLine("Can't " + (down ? "press " : "release ") + path + ": " + why);
			return;
		}
		Console.WriteLine((down ? "Pressed " : "Released ") + path);
		Guard(() => control(down));
	}

	static void Slide(string[] words)
	{
		string[] after;
		GameObject go = ResolvePrefix(words, out after);
		Slider slider = go.GetComponent<Slider>();
		string why = slider == null ? "it is not a slider" : Blocked(go) ?? (!slider.interactable ? "it is not interactable" : null);
		if (why != null)
		{
			Console.WriteLine("Can't slide " + go.name + ": " + why);
			return;
		}
		// after always holds at least one word here, because ResolvePrefix leaves one. The printed
		// value is read back from the slider, not copied from the input.
		slider.value = float.Parse(after[0], CultureInfo.InvariantCulture);
		Console.WriteLine("Slid " + go.name + " to " + slider.value);
	}

	static void TypeText(string[] words)
	{
		string[] after;
		GameObject go = ResolvePrefix(words, out after);
		InputField field = go.GetComponent<InputField>();
		string why = field == null ? "it is not an input field" : Blocked(go);
		if (why != null)
		{
			Console.WriteLine("Can't type into " + go.name + ": " + why);
			return;
		}
		// Everything after the path is joined with single spaces and replaces the field's text
		// instead of being added to it.
		field.text = string.Join(" ", after);
		Console.WriteLine("Typed into " + go.name + ": " + field.text);
	}

	static KeyCode ParseKey(string name)
	{
		// Three short names are mapped by hand. Any other name must be a KeyCode member, matched
		// ignoring case; an unknown one throws ArgumentException, which Execute catches.
		switch (name.ToLowerInvariant())
		{
			case "left":
				return KeyCode.LeftArrow;
			case "right":
				return KeyCode.RightArrow;
			case "back":
				return KeyCode.Escape;
			default:
				return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}
	}

	static void Answer(string answer)
	{
		Dictionary<string, MNDialogResult> answers = new Dictionary<string, MNDialogResult>
		{
			{ "rate", MNDialogResult.RATED }, { "later", MNDialogResult.REMIND }, { "no", MNDialogResult.DECLINED }
		};
		if (!answers.ContainsKey(answer))
		{
			Console.WriteLine("Answer rate, later or no");
		}
		else if (!MobileNativeRateUs.AnswerOpenDialog(answers[answer]))
		{
			Console.WriteLine("No rate dialog is open");
		}
	}

	// A public method of one of the game's own scripts, such as SettingsManager.DEBUG.
	static void Call(string[] words)
	{
		string[] after;
		GameObject go = ResolvePrefix(words, out after);
		string[] target = after.Length > 0 ? after[0].Split('.') : new string[0];
		// Only MonoBehaviours from GameManager's assembly count, so engine and UI components can't
		// be called. The first script with that type name on the object is used.
		Component component = target.Length == 2 ? go.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == target[0]
			&& c.GetType().Assembly == typeof(GameManager).Assembly) : null;
		// Overloads are told apart only by parameter count: the first public instance method with
		// that name and as many parameters as there are remaining words is chosen.
		MethodInfo method = component == null ? null : component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
			.FirstOrDefault(m => m.Name == target[1] && m.GetParameters().Length == after.Length - 1);
		if (method == null)
		{
			Console.WriteLine("No such script method on " + go.name + ": " + (after.Length > 0 ? after[0] : string.Empty));
			return;
		}
		// Each remaining word is converted to its parameter's type with the invariant culture, so
		// a float argument is written "0.5" on any machine.
		object[] args = method.GetParameters().Select((p, i) => Convert.ChangeType(after[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
		Console.WriteLine("Called " + target[0] + "." + target[1]);
		// Invoke wraps a script's exception in TargetInvocationException, which Guard unwraps.
		Guard(() => method.Invoke(component, args));
	}

	// Like Unity, an exception in a script is printed and the game goes on.
	static void Guard(Action action)
	{
		try
		{
			action();
		}
		catch (Exception e)
		{
			// Unwrapping logs the script's own exception instead of the reflection wrapper, as a
			// direct call would.
			Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
		}
	}

	static string FormatNumber(float f)
	{
		// At most two decimals, no trailing zeros and always a dot: 12.345 prints as "12.35" and
		// 3.0 as "3".
		return f.ToString("0.##", CultureInfo.InvariantCulture);
	}

	// A short summary of the game: stars, best time, run timer, player and camera, the screens showing.
	public static string Summary()
	{
		StringBuilder s = new StringBuilder();
		GameManager gm = GameManager.sharedInstance;
		// GameManager does not exist until scene 1 is built, so before that only the loading bar
		// is reported; a bar value of 0.42 prints "Loading 42%".
		if (gm == null)
		{
			GameObject bar = Find("Loading/Slider");
			return "Loading" + (bar != null ? " " + Math.Round(bar.GetComponent<Slider>().value * 100) + "%" : string.Empty) + "\n";
		}
		s.Append("Stars " + gm.collectedCoins + ", best " + FormatNumber(gm.GetHighScore()) + " s");
		// The run timer is added only when InGameUI exists.
		if (InGameUI.sharedInstance != null)
		{
			s.Append(", run " + FormatNumber(InGameUI.sharedInstance.gameTimer) + " s");
		}
		s.Append(", player " + gm.player.transform.position + ", camera " + Camera.main.transform.position + ", time scale " + FormatNumber(Time.timeScale) + "\n");
		List<string> showing = new List<string>();
		// Every canvas under every root is checked, nested ones included. A canvas is listed when
		// it is enabled and Blocked finds nothing, and a CanvasGroup faded below 1 adds its alpha.
		foreach (Canvas canvas in Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Canvas>()))
		{
			if (canvas.enabled && Blocked(canvas.gameObject) == null)
			{
				CanvasGroup group = canvas.GetComponent<CanvasGroup>();
				showing.Add(PathOf(canvas.gameObject) + (group != null && group.alpha < 1 ? " (alpha " + FormatNumber(group.alpha) + ")" : string.Empty));
			}
		}
		s.Append("Showing: " + string.Join(", ", showing) + "\n");
		return s.ToString();
	}

	// The object tree under go, with what a player would see.
	public static string Show(GameObject go, int depth)
	{
		// Each level of depth indents two more spaces.
		StringBuilder s = new StringBuilder(new string(' ', depth * 2) + go.name);
		if (!go.activeSelf)
		{
			s.Append(" [inactive]");
		}
		foreach (Component c in go.GetComponents<Component>())
		{
			string state = Describe(c);
			if (state != null)
			{
				s.Append(" " + state);
			}
		}
		s.Append("\n");
		// The children of an inactive object are not listed, since none of them can show.
		if (go.activeSelf)
		{
			foreach (Transform child in Enumerable.Range(0, go.transform.childCount).Select(go.transform.GetChild).ToArray())
			{
				s.Append(Show(child.gameObject, depth + 1));
			}
		}
		return s.ToString();
	}

	static string Describe(Component c)
	{
		// RectTransform is tested before Transform because it is one, so UI objects print no world
		// position.
		if (c is RectTransform)
		{
			return null;
		}
		if (c is Transform)
		{
			return "at " + c.transform.position;
		}
		if (c is Canvas)
		{
			return (c as Canvas).enabled ? "canvas" : "canvas hidden";
		}
		if (c is CanvasGroup)
		{
			return "alpha " + FormatNumber((c as CanvasGroup).alpha);
		}
		if (c is Text)
		{
			return "\"" + (c as Text).text + "\"" + ((c as Text).color.a < 1 ? " alpha " + FormatNumber((c as Text).color.a) : string.Empty);
		}
		if (c is Image)
		{
			// Enabled images are left out to keep lines short; only hidden ones are noted.
			return (c as Image).enabled ? null : "image hidden";
		}
		if (c is Button)
		{
			Button b = c as Button;
			return !b.enabled ? "button disabled" : b.interactable ? "button" : "button not interactable";
		}
		if (c is Slider)
		{
			return "slider " + FormatNumber((c as Slider).value);
		}
		if (c is InputField)
		{
			return "input \"" + (c as InputField).text + "\"";
		}
		if (c is SpriteRenderer)
		{
			return (c as SpriteRenderer).enabled ? "sprite" : "sprite hidden";
		}
		if (c is AudioSource)
		{
			AudioSource a = c as AudioSource;
			return (a.isPlaying ? "playing" : "silent") + (a.mute ? " muted" : string.Empty);
		}
		if (c is ParticleSystem)
		{
			// A particle system is noted only while it plays, and a collider only when it is off.
			return (c as ParticleSystem).isPlaying ? "particles playing" : null;
		}
		if (c is Collider)
		{
			return (c as Collider).enabled ? null : "collider off";
		}
		return null;
	}
}
