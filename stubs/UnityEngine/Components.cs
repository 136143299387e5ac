// Stand-in for Unity's engine: camera and the rendering-free components, which keep their state.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float aspect = 9f / 16f;

		// The first enabled camera on an active object.
		public static Camera main
		{
			// Unlike Unity, which looks only at cameras tagged MainCamera, this stub checks no
			// tag.
			get
			{
				foreach (Camera camera in Physics.kept.OfType<Camera>())
				{
					if (camera.enabled && !camera.destroyed && camera.gameObject.activeInHierarchy)
					{
						return camera;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Unity projects with the camera's rotation and projection mode, but this stub ignores
		/// rotation and always maps as orthographic.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float height = orthographicSize * 2f;
			return new Vector3((position.x - c.x) / (height * aspect) + 0.5f, (position.y - c.y) / height + 0.5f, position.z - c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float height = orthographicSize * 2f;
			return new Vector3(c.x + (position.x - 0.5f) * height * aspect, c.y + (position.y - 0.5f) * height, c.z + position.z);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// This does nothing here, while Unity's Clear removes the system's particles.
		/// </summary>
		public void Clear() { }
	}

	public struct AnimatorStateInfo
	{
		internal string state;

		public bool IsName(string name) { return state == name; }
	}

	// Play enters a state that lasts a fixed clip time of scaled time, then the empty state again.
	public class Animator : Behaviour
	{
		public const float ClipLength = 0.5f;
		string state;
		float endTime;

		public void Play(string stateName)
		{
			state = stateName;
			endTime = Time.time + ClipLength;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { state = Time.time < endTime ? state : null };
		}
	}

	// Plays a blank clip of fixed real-time length, unless it loops.
	public class AudioSource : Behaviour
	{
		public const float ClipLength = 0.5f;
		public bool loop;
		public bool mute;
		public float volume = 1f;
		bool playing;
		bool paused;
		float endTime;

		public bool isPlaying
		{
			get { return playing && !paused && (loop || Time.realtimeSinceStartup < endTime); }
		}

		public void Play()
		{
			playing = true;
			paused = false;
			endTime = Time.realtimeSinceStartup + ClipLength;
		}

		public void Stop() { playing = false; }
		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }
	}

	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
	}
}
