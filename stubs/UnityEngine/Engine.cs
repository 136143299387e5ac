// Stand-in for Unity's player loop: the world of objects, Awake, Update, FixedUpdate, coroutines,
// Destroy, scene and prefab loading, input and application messages. The host steps it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;

		static List<GameObject> objects = new List<GameObject>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Object> destroyQueue = new List<Object>();
		static List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static int loadDepth;
		static float fixedTimeLeft;
		static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static Dictionary<string, PrefabAsset> prefabs = new Dictionary<string, PrefabAsset>();
		static AsyncOperation sceneLoad;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		static int FrameCount;

		// An empty world: no objects, scenes or prefabs, time at zero, no keys held.
		public static void Reset(int seed = 0)
		{
			foreach (GameObject go in objects.ToArray())
			{
				MarkDestroyed(go);
			}
			objects = new List<GameObject>();
			behaviours = new List<MonoBehaviour>();
			coroutines = new List<Coroutine>();
			destroyQueue = new List<Object>();
			pendingAwake = new List<MonoBehaviour>();
			loadDepth = 0;
			fixedTimeLeft = 0;
			scenes = new Dictionary<int, Action>();
			prefabs = new Dictionary<string, PrefabAsset>();
			sceneLoad = null;
			keysHeld.Clear();
			keysDown.Clear();
			Physics.Reset();
			Time.Reset();
			Random.generator = new System.Random(seed);
			FrameCount = 0;
		}

		public static void RegisterScene(int buildIndex, Action build) { scenes[buildIndex] = build; }

		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabs[path] = new PrefabAsset { name = path, build = build }; }

		public static IEnumerable<GameObject> Roots
		{
			get { return objects.Where(go => go.transform.parentTransform == null).ToArray(); }
		}

		internal static IEnumerable<GameObject> AllObjects() { return objects.ToArray(); }

		internal static Object LoadPrefab(string path)
		{
			PrefabAsset prefab;
			return prefabs.TryGetValue(path, out prefab) ? prefab : null;
		}

		// Builds a prefab as a load: the Awakes wait until the whole copy is built.
		internal static Object Instantiate(Object original)
		{
			PrefabAsset prefab = original as PrefabAsset;
			// Unity's Instantiate clones any Object, such as a scene GameObject or a component.
			// This stub accepts only assets from RegisterPrefab and throws for anything else.
			if (prefab == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null or not a prefab.");
			}
			BeginLoad();
			GameObject go = prefab.build();
			EndLoad();
			return go;
		}

		static void BeginLoad() { loadDepth++; }

		static void EndLoad()
		{
			if (--loadDepth > 0)
			{
				return;
			}
			List<MonoBehaviour> waiting = pendingAwake;
			pendingAwake = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in waiting)
			{
				if (!mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy)
				{
					Awake(mb);
				}
			}
		}

		/// <summary>
		/// Unity's SceneManager.LoadScene finishes on the next frame. This stub destroys the old
		/// roots and builds the new scene at once, inside the call.
		/// </summary>
		internal static void LoadScene(int buildIndex)
		{
			Action build;
			if (!scenes.TryGetValue(buildIndex, out build))
			{
				throw new ArgumentException("Scene with build index " + buildIndex + " is not registered.");
			}
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parentTransform == null && !go.keptOnLoad)
				{
					DestroyNow(go);
				}
			}
			BeginLoad();
			build();
			EndLoad();
		}

		internal static AsyncOperation LoadSceneAsync(int buildIndex)
		{
			sceneLoad = new AsyncOperation { buildIndex = buildIndex };
			return sceneLoad;
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Added(Component c)
		{
			// Colliders, rigidbodies and cameras are kept in lists of their own, which the physics step
			// and Camera.main read every frame.
			if (c is Collider || c is Rigidbody || c is Camera)
			{
				Physics.kept.Add(c);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				return;
			}
			behaviours.Add(mb);
			if (loadDepth > 0)
			{
				pendingAwake.Add(mb);
			}
			else if (c.gameObject.activeInHierarchy)
			{
				Awake(mb);
			}
		}

		// An object that becomes active wakes the components that have not woken yet.
		internal static void Activated(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.awoken && !mb.destroyed)
				{
					if (loadDepth > 0)
					{
						if (!pendingAwake.Contains(mb))
						{
							pendingAwake.Add(mb);
						}
					}
					else
					{
						Awake(mb);
					}
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				Activated(child.gameObject);
			}
		}

		// Coroutines stop when their object is no longer active.
		internal static void Deactivated()
		{
			foreach (Coroutine co in coroutines)
			{
				if (!co.done && !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
				}
			}
		}

		static void Awake(MonoBehaviour mb)
		{
			mb.awoken = true;
			MethodInfo awake = FindMethod(mb.GetType(), "Awake");
			if (awake != null)
			{
				Invoke(mb, awake, null);
			}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, name), out found))
			{
				return found;
			}
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			}
			methods[(type, name)] = found;
			return found;
		}

		// Like Unity, an exception in a script is logged and the frame goes on.
		internal static void Invoke(object target, MethodInfo method, object[] args)
		{
			if (args != null && method.GetParameters().Length == 1 && args[0] == null && method.GetParameters()[0].ParameterType.IsValueType)
			{
				args = new object[] { Activator.CreateInstance(method.GetParameters()[0].ParameterType) };
			}
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { routine = routine, owner = owner, startFrame = FrameCount };
			coroutines.Add(co);
			Resume(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
			{
				if (co.owner == (object)owner)
				{
					co.done = true;
				}
			}
		}

		static void Resume(Coroutine co)
		{
			while (!co.done)
			{
				if (co.waitingFor != null)
				{
					if (!co.waitingFor.done)
					{
						return;
					}
					co.waitingFor = null;
				}
				bool more;
				try
				{
					more = co.routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				if (!more)
				{
					co.done = true;
					return;
				}
				// Only a yielded Coroutine is waited on. Any other yielded value, null or not,
				// just waits one frame here, whereas Unity honours yield instructions such as
				// WaitForSeconds.
				co.waitingFor = co.routine.Current as Coroutine;
				if (co.waitingFor == null)
				{
					return;
				}
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			if (obj != null && !destroyQueue.Contains(obj))
			{
				destroyQueue.Add(obj);
			}
		}

		/// <summary>
		/// Unity calls OnDestroy on the destroyed scripts. Nothing is called here: the objects are
		/// only flagged destroyed and unlinked from their parent or object.
		/// </summary>
		static void DestroyNow(Object obj)
		{
			if (obj == null)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.transform.parentTransform != null)
				{
					go.transform.parentTransform.children.Remove(go.transform);
				}
				MarkDestroyed(go);
			}
			else
			{
				Component c = (Component)obj;
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			Deactivated();
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			objects.Remove(go);
			foreach (Component c in go.components)
			{
				c.destroyed = true;
			}
			foreach (Transform child in go.transform.children)
			{
				MarkDestroyed(child.gameObject);
			}
		}

		public static void SetKey(KeyCode key, bool down)
		{
			if (down && keysHeld.Add(key))
			{
				keysDown.Add(key);
			}
			else if (!down)
			{
				keysHeld.Remove(key);
			}
		}

		public static void SendApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }

		public static void SendApplicationQuit() { Broadcast("OnApplicationQuit", null); }

		static void Broadcast(string message, object value)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				MethodInfo method = FindMethod(mb.GetType(), message);
				if (method != null && mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy)
				{
					Invoke(mb, method, method.GetParameters().Length == 0 ? null : new object[] { value });
				}
			}
		}

		static void Run(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.awoken && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
				{
					MethodInfo method = FindMethod(mb.GetType(), message);
					if (method != null && method.GetParameters().Length == 0)
					{
						Invoke(mb, method, null);
					}
				}
			}
		}

		// One frame of 1/60 s of real time: scene loading, fixed steps with physics, Update,
		// coroutines, then the objects destroyed during the frame go.
		public static void Step()
		{
			FrameCount++;
			StepSceneLoad();

			Time.BeginFrame(FrameTime);
			fixedTimeLeft += Time.deltaTime;
			while (fixedTimeLeft >= Time.fixedDeltaTime - 1E-06f)
			{
				fixedTimeLeft -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Run("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}
			Time.deltaTime = FrameTime * Time.timeScale;

			// Step runs FixedUpdate and Update only, while Unity also calls Start before a
			// script's first Update and LateUpdate after Update.
			Run("Update");

			foreach (Coroutine co in coroutines.ToArray())
			{
				if (!co.done && co.startFrame != FrameCount)
				{
					Resume(co);
				}
			}
			coroutines.RemoveAll(co => co.done);

			foreach (Object obj in destroyQueue.ToArray())
			{
				DestroyNow(obj);
			}
			destroyQueue.Clear();
			behaviours.RemoveAll(mb => mb.destroyed);
			keysDown.Clear();
		}

		static void StepSceneLoad()
		{
			if (sceneLoad == null)
			{
				return;
			}
			AsyncOperation op = sceneLoad;
			// Progress rises by a fixed 0.03 per frame and reaches 0.9 after 30 frames, instead of
			// following real loading as in Unity. As in Unity, it holds at 0.9 until
			// allowSceneActivation is true.
			if (op.progress < 0.9f)
			{
				op.progress = Math.Min(0.9f, op.progress + 0.03f);
			}
			else if (op.allowSceneActivation)
			{
				sceneLoad = null;
				LoadScene(op.buildIndex);
				op.progress = 1f;
				op.isDone = true;
			}
		}

		sealed class PrefabAsset : Object
		{
			internal Func<GameObject> build;
		}
	}
}
