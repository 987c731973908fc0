// Stand-in for Unity's physics, kept plain: every collider is a world-aligned box; rays, lines and
// spheres test those boxes; rigidbodies fall and rest; a CharacterController slides on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Transform transform => collider?.transform;
	}

	public class Collider : Component
	{
		public bool enabled { get => enabledState; set => enabledState = value; }
		public bool isTrigger;
		internal virtual Vector3 HalfSize => Vector3.zero;
		internal virtual Vector3 Offset => Vector3.zero;

		internal void Box(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.position + transform.rotation * Offset, h = HalfSize;
			min = c - h;
			max = c + h;
		}

		internal bool Usable => !destroyed && enabledState && !gameObject.isPrefab && gameObject.activeInHierarchy;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 HalfSize => size / 2;
		internal override Vector3 Offset => center;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 HalfSize => Vector3.one * radius;
		internal override Vector3 Offset => center;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2;
		internal override Vector3 HalfSize => new Vector3(radius, Math.Max(height / 2, radius), radius);
		internal override Vector3 Offset => center;
	}

	public class MeshCollider : Collider
	{
		/// <summary>The host's: the box that stands for the mesh.</summary>
		public Vector3 size = Vector3.one;
		internal override Vector3 HalfSize => size / 2;
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2;
		[NonSerialized] bool grounded;
		internal override Vector3 HalfSize => new Vector3(radius, Math.Max(height / 2, radius), radius);
		internal override Vector3 Offset => center;
		public bool isGrounded => grounded;

		/// <summary>The horizontal part is dropped where it would run into a solid collider; a
		/// downward part stops on the top of the collider below.</summary>
		public void Move(Vector3 motion)
		{
			Box(out Vector3 min, out Vector3 max);
			Vector3 h = new Vector3(motion.x, 0, motion.z), moved = Vector3.zero;
			if (h.magnitude > 0 && !Physics.Blocked(this, min + h, max + h, min, max)) { moved = h; min += h; }
			grounded = false;
			// Only downward motion is tested, so upward motion passes through a ceiling, which
			// would stop Unity's controller.
			if (motion.y < 0)
			{
				// The rounded bottom stands only on what is under its middle.
				Vector3 c = (min + max) / 2, foot = new Vector3(0.01f, 0, 0.01f);
				float floor = Physics.FloorBelow(this, new Vector3(c.x - foot.x, min.y, c.z - foot.z), new Vector3(c.x + foot.x, max.y, c.z + foot.z));
				if (min.y + motion.y <= floor) { moved.y = floor - min.y; grounded = true; }
				else moved.y = motion.y;
			}
			else moved.y = motion.y;
			transform.position += moved;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;

		/// <summary>
		/// The force counts at once as one 0.02-second step, whatever the step length; Unity
		/// applies it over its next physics step of fixedDeltaTime.
		/// </summary>
		public void AddForce(Vector3 force) => velocity += force * 0.02f / mass;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		const float Eps = 0.001f;

		internal static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Component c in Host.components) if (c is Collider col && col.Usable) list.Add(col);
			return list;
		}

		static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax) =>
			amin.x < bmax.x - Eps && amax.x > bmin.x + Eps && amin.y < bmax.y - Eps && amax.y > bmin.y + Eps && amin.z < bmax.z - Eps && amax.z > bmin.z + Eps;

		internal static bool Overlap(Collider a, Collider b)
		{
			a.Box(out Vector3 amin, out Vector3 amax);
			b.Box(out Vector3 bmin, out Vector3 bmax);
			return Overlap(amin, amax, bmin, bmax);
		}

		static bool Own(Collider self, Collider other)
		{
			for (Transform t = other.transform; t != null; t = t.parent) if (t == self.transform) return true;
			return false;
		}

		/// <summary>Whether a box at the new place runs into a solid collider it did not touch before.</summary>
		internal static bool Blocked(Collider self, Vector3 min, Vector3 max, Vector3 oldMin, Vector3 oldMax)
		{
			foreach (Collider c in Colliders())
			{
				if (c.isTrigger || Own(self, c)) continue;
				c.Box(out Vector3 cmin, out Vector3 cmax);
				if (Overlap(min, max, cmin, cmax) && !Overlap(oldMin, oldMax, cmin, cmax)) return true;
			}
			return false;
		}

		/// <summary>The highest solid top under the box (a top below its middle counts, so a box
		/// that grew into the floor stands on it again), or minus infinity.</summary>
		internal static float FloorBelow(Collider self, Vector3 min, Vector3 max)
		{
			float floor = float.NegativeInfinity;
			foreach (Collider c in Colliders())
			{
				if (c.isTrigger || Own(self, c)) continue;
				c.Box(out Vector3 cmin, out Vector3 cmax);
				if (min.x < cmax.x - Eps && max.x > cmin.x + Eps && min.z < cmax.z - Eps && max.z > cmin.z + Eps && cmax.y <= (min.y + max.y) / 2 && cmax.y > floor)
					floor = cmax.y;
			}
			return floor;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
		{
			hitInfo = default;
			Vector3 d = direction.normalized;
			if (d.magnitude == 0) return false;
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in Colliders())
			{
				if (c.gameObject.layer == 2) continue;
				c.Box(out Vector3 min, out Vector3 max);
				if (Enter(origin, d, min, max, out float t, out Vector3 n) && t <= best)
				{
					best = t;
					found = true;
					hitInfo = new RaycastHit { collider = c, distance = t, point = origin + d * t, normal = n };
				}
			}
			return found;
		}

		public static bool Linecast(Vector3 start, Vector3 end) => Linecast(start, end, out RaycastHit _);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) =>
			Raycast(start, end - start, out hitInfo, (end - start).magnitude);

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders())
			{
				c.Box(out Vector3 min, out Vector3 max);
				Vector3 p = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
				if (Vector3.Distance(p, position) <= radius) found.Add(c);
			}
			return found.ToArray();
		}

		/// <summary>Where a ray from outside the box enters it; a start inside the box is no hit.</summary>
		internal static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tmin, out Vector3 normal)
		{
			tmin = 0;
			normal = Vector3.zero;
			if (o.x > min.x && o.x < max.x && o.y > min.y && o.y < max.y && o.z > min.z && o.z < max.z) return false;
			float tmax = float.PositiveInfinity;
			tmin = float.NegativeInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-9f)
				{
					if (os[i] < mins[i] || os[i] > maxs[i]) return false;
					continue;
				}
				float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
				if (Math.Min(t1, t2) > tmin)
				{
					tmin = Math.Min(t1, t2);
					normal = Vector3.zero;
					float s = ds[i] > 0 ? -1 : 1;
					if (i == 0) normal.x = s; else if (i == 1) normal.y = s; else normal.z = s;
				}
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			return tmin <= tmax && tmin >= 0;
		}

		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Reset() => touching.Clear();

		static Component Body(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				Component b = (Component)t.gameObject.GetComponent<Rigidbody>() ?? t.gameObject.GetComponent<CharacterController>();
				if (b != null) return b;
			}
			return null;
		}

		/// <summary>Moves the rigidbodies, then sends OnTriggerEnter to both sides of each new
		/// overlap, or path crossing, of a trigger with a collider when one of them has a body.</summary>
		internal static void Step(float dt)
		{
			var paths = new Dictionary<Component, (Vector3, Vector3)>();
			foreach (Component comp in Host.components.ToArray())
			{
				if (!(comp is Rigidbody rb) || rb.destroyed || rb.isKinematic || rb.gameObject.isPrefab || !rb.gameObject.activeInHierarchy) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				Vector3 from = rb.transform.position, step = rb.velocity * dt;
				Collider own = rb.GetComponent<Collider>();
				if (own != null && !own.isTrigger && step.y < 0)
				{
					own.Box(out Vector3 min, out Vector3 max);
					float floor = FloorBelow(own, min, max);
					if (min.y + step.y <= floor) { step.y = floor - min.y; rb.velocity = Vector3.zero; }
				}
				// Only the fall onto a floor is checked, so sideways motion passes through
				// colliders that would stop a Unity rigidbody.
				rb.transform.position = from + step;
				paths[rb] = (from, from + step);
			}
			bool Crossed(Component mover, Collider target)
			{
				if (!paths.TryGetValue(mover, out var path) || (path.Item2 - path.Item1).magnitude == 0) return false;
				target.Box(out Vector3 min, out Vector3 max);
				return Enter(path.Item1, path.Item2 - path.Item1, min, max, out float t, out Vector3 _) && t <= 1;
			}
			List<Collider> all = Colliders();
			var bodies = new Dictionary<Collider, Component>();
			foreach (Collider c in all) bodies[c] = Body(c);
			var now = new HashSet<(Collider, Collider)>();
			var enters = new List<(Collider, Collider)>();
			foreach (Collider a in all)
			{
				Component body = bodies[a];
				if (body == null) continue;
				foreach (Collider b in all)
				{
					if (a == b || (!a.isTrigger && !b.isTrigger)) continue;
					Component other = bodies[b];
					if (other == body || (other != null && a.order > b.order)) continue;
					bool overlap = Overlap(a, b);
					bool crossed = !overlap && (Crossed(body, b) || (other != null && Crossed(other, a)));
					if (overlap) now.Add((a, b));
					if ((overlap && !touching.Contains((a, b))) || crossed) enters.Add((a, b));
				}
			}
			touching.Clear();
			touching.UnionWith(now);
			foreach (var (a, b) in enters)
			{
				if (Host.Dying(a.gameObject) || Host.Dying(b.gameObject)) continue;
				// Only OnTriggerEnter is sent; there is no OnTriggerStay, OnTriggerExit or
				// OnCollisionEnter as in Unity.
				Host.Broadcast(a.gameObject, "OnTriggerEnter", b);
				Host.Broadcast(b.gameObject, "OnTriggerEnter", a);
			}
		}
	}
}
