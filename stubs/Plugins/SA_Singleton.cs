// Stand-in for the Asset Store plug-ins' singleton base classes (SA_Singleton<T> of the common
// library, ISN_Singleton<T> of the iOS plug-in): the first use of Instance puts the component on a
// new GameObject kept across scene loads; a destroyed one is made again.
using UnityEngine;

namespace SA.Common.Pattern
{
	public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		static SA_Singleton()
		{
			PluginStandIns.OnReset(() => _instance = null);
		}

		public static T Instance
		{
			get
			{
				// Unity's null rule: a destroyed component compares equal to null.
				if ((UnityEngine.Object) _instance == null)
				{
					GameObject holder = new GameObject(typeof(T).Name);
					UnityEngine.Object.DontDestroyOnLoad(holder);
					_instance = holder.AddComponent<T>();
				}
				return _instance;
			}
		}

		public static T instance
		{
			get { return Instance; }
		}
	}

	public abstract class ISN_Singleton<T> : SA_Singleton<T> where T : MonoBehaviour
	{
	}
}
