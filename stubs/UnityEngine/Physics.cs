// Stand-in for Unity's physics, plain: rigidbodies move by their velocity each fixed step and colliders
// act as triggers in the x-y plane of this 2D game (z is left out of the overlap test). The one solid
// contact: a box that is not a trigger holds a body's round collider that is not a trigger out of it
// sideways (the walls at the edges of the view).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		Vector3 currentVelocity;
		Vector3 force;
		bool sleeping;
		public Vector3 angularVelocity;

		public Vector3 velocity
		{
			get { return currentVelocity; }
			set
			{
				currentVelocity = value;
				sleeping = false;
			}
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		// A force acts at the next physics step.
		public void AddForce(Vector3 f)
		{
			force = force + f;
			sleeping = false;
		}

		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		// Holds the body still until a velocity or a force is set again.
		public void Sleep()
		{
			sleeping = true;
			currentVelocity = Vector3.zero;
			angularVelocity = Vector3.zero;
			force = Vector3.zero;
		}

		internal void StopSideways()
		{
			currentVelocity.x = 0;
		}

		internal void Simulate(float dt)
		{
			if (sleeping)
			{
				return;
			}
			currentVelocity = currentVelocity + force * dt;
			force = Vector3.zero;
			transform.position = transform.position + currentVelocity * dt;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger = true;

		// The nearest rigidbody on this object or above it.
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		internal Vector2 WorldCenter { get { return transform.position; } }

		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal Vector2 HalfSize
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
			}
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
	}

	public static class Physics
	{
		internal static List<Component> kept = new List<Component>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Reset()
		{
			kept = new List<Component>();
			touching = new HashSet<(Collider, Collider)>();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in kept.OfType<Collider>())
			{
				if (c.Live && Overlap(c, position, radius))
				{
					found.Add(c);
				}
			}
			return found.ToArray();
		}

		static float Radius(Collider c)
		{
			Vector3 s = c.transform.lossyScale;
			float scale = Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			SphereCollider sphere = c as SphereCollider;
			CapsuleCollider capsule = c as CapsuleCollider;
			return (sphere != null ? sphere.radius : capsule.radius) * scale;
		}

		static bool Overlap(Collider c, Vector2 point, float radius)
		{
			Vector2 centre = c.WorldCenter;
			BoxCollider box = c as BoxCollider;
			if (box == null)
			{
				float r = Radius(c) + radius;
				return Vector2.Distance(centre, point) < r;
			}
			Vector2 half = box.HalfSize;
			float dx = Math.Max(Math.Abs(point.x - centre.x) - half.x, 0f);
			float dy = Math.Max(Math.Abs(point.y - centre.y) - half.y, 0f);
			return dx * dx + dy * dy < radius * radius || (dx == 0 && dy == 0);
		}

		static bool Overlap(Collider a, Collider b)
		{
			BoxCollider boxA = a as BoxCollider;
			BoxCollider boxB = b as BoxCollider;
			if (boxA != null && boxB != null)
			{
				Vector2 ca = a.WorldCenter;
				Vector2 cb = b.WorldCenter;
				Vector2 ha = boxA.HalfSize;
				Vector2 hb = boxB.HalfSize;
				return Math.Abs(ca.x - cb.x) < ha.x + hb.x && Math.Abs(ca.y - cb.y) < ha.y + hb.y;
			}
			if (boxA != null)
			{
				return Overlap(a, b.WorldCenter, Radius(b));
			}
			return Overlap(b, a.WorldCenter, Radius(a));
		}

		// Moves the bodies, then sends OnTriggerEnter once to each new overlapping pair and
		// OnTriggerStay after, to both colliders' objects and their rigidbodies' objects. A pair needs a
		// rigidbody, and colliders of one rigidbody don't meet.
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody body in kept.OfType<Rigidbody>().ToArray())
			{
				if (body.gameObject.activeInHierarchy)
				{
					body.Simulate(dt);
				}
			}

			Collider[] live = kept.OfType<Collider>().Where(c => c.Live).ToArray();
			Rigidbody[] bodies = Array.ConvertAll(live, c => c.attachedRigidbody);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> pairs = new List<(Collider, Collider)>();
			for (int i = 0; i < live.Length; i++)
			{
				for (int j = i + 1; j < live.Length; j++)
				{
					if ((bodies[i] != null || bodies[j] != null) && bodies[i] != bodies[j] && Overlap(live[i], live[j]))
					{
						now.Add((live[i], live[j]));
						pairs.Add((live[i], live[j]));
					}
				}
			}
			pairs.RemoveAll(Block);
			HashSet<(Collider, Collider)> before = touching;
			touching = now;
			foreach ((Collider a, Collider b) in pairs)
			{
				if (!a.Live || !b.Live)
				{
					continue;
				}
				string message = before.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
				Send(a, b, message);
				if (a.Live && b.Live)
				{
					Send(b, a, message);
				}
			}
			kept.RemoveAll(c => c.destroyed);
		}

		static bool Block((Collider, Collider) pair)
		{
			BoxCollider box = (pair.Item1 as BoxCollider) ?? (pair.Item2 as BoxCollider);
			Collider round = pair.Item1 == box ? pair.Item2 : pair.Item1;
			if (box == null || round is BoxCollider || box.isTrigger || round.isTrigger || round.attachedRigidbody == null)
			{
				return false;
			}
			float side = round.WorldCenter.x < box.WorldCenter.x ? -1f : 1f;
			float x = box.WorldCenter.x + side * (box.HalfSize.x + Radius(round));
			Rigidbody body = round.attachedRigidbody;
			body.transform.position = body.transform.position + new Vector3(x - round.WorldCenter.x, 0, 0);
			body.StopSideways();
			return true;
		}

		static void Send(Collider self, Collider other, string message)
		{
			self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject)
			{
				body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
