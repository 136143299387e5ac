// Stand-in for Unity's engine: time, input, application, console, resources, scenes, WWW and the
// phone's Android runtime.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime;
		public static float time;
		public static float realtimeSinceStartup;
		public static float fixedDeltaTime = 0.02f;

		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = 0f;
			time = 0f;
			realtimeSinceStartup = 0f;
		}

		internal static void BeginFrame(float realDelta)
		{
			realtimeSinceStartup += realDelta;
			deltaTime = realDelta * timeScale;
			time += deltaTime;
		}
	}

	public enum KeyCode
	{
		LeftArrow,
		RightArrow,
		Escape
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) { return Engine.keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
	}

	public static class Application
	{
		public static string persistentDataPath = ".";
		public static bool isMobilePlatform;
		public static int targetFrameRate = -1;
		public static bool isShowingSplashScreen { get { return false; } }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int sleepTimeout = -2;
	}

	public static class SystemInfo
	{
		public static int maxTextureSize { get { return 4096; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	public static class Resources
	{
		// Prefabs are the ones the host registered under that path.
		public static Object Load(string path) { return Engine.LoadPrefab(path); }
	}

	public enum TextAnchor
	{
		LowerCenter
	}

	public class Texture2D : Object
	{
	}

	public class AsyncOperation
	{
		internal int buildIndex;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation = true;
	}

	// Stands in for the phone's Android runtime: the stand-in device runs Android 11 (SDK 30).
	public class AndroidJavaClass : IDisposable
	{
		public const int DeviceSdkInt = 30;
		readonly string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		public T GetStatic<T>(string fieldName)
		{
			if (className == "android.os.Build$VERSION" && fieldName == "SDK_INT")
			{
				return (T)(object)DeviceSdkInt;
			}
			throw new InvalidOperationException("No static field " + fieldName + " in " + className);
		}

		public void Dispose()
		{
		}
	}

	// A real HTTP GET in the background. The setting FEEDBACK_SERVER_URL (for example
	// http://127.0.0.1:8085) points requests for the feedback script's host at the local server.
	public class WWW
	{
		public const string FeedbackScriptHost = "script.google.com";
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<string> request;

		public WWW(string url)
		{
			Uri uri = new Uri(url);
			string server = Environment.GetEnvironmentVariable("FEEDBACK_SERVER_URL");
			if (uri.Host == FeedbackScriptHost && !string.IsNullOrEmpty(server))
			{
				uri = new Uri(server.TrimEnd('/') + uri.PathAndQuery);
			}
			request = Get(uri);
		}

		static async Task<string> Get(Uri uri)
		{
			HttpResponseMessage response = await client.GetAsync(uri);
			response.EnsureSuccessStatusCode();
			return await response.Content.ReadAsStringAsync();
		}

		// Frames follow the host, not the wall clock, so each poll gives the request a short slice of
		// real time to finish in.
		public bool isDone
		{
			get
			{
				try
				{
					request.Wait(50);
				}
				catch (AggregateException)
				{
				}
				return request.IsCompleted;
			}
		}

		public string error
		{
			get { return request.IsFaulted || request.IsCanceled ? request.Exception?.GetBaseException().Message ?? "cancelled" : null; }
		}

		public string text { get { return request.IsCompletedSuccessfully ? request.Result : string.Empty; } }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(int buildIndex) { Engine.LoadScene(buildIndex); }

		// Progress rises to 0.9, waits for allowSceneActivation, then the scene is built.
		public static AsyncOperation LoadSceneAsync(int buildIndex) { return Engine.LoadSceneAsync(buildIndex); }
	}
}
