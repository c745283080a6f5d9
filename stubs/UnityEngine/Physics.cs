// Stand-in for Unity's physics queries: colliders are shapes on their transforms (2D: world polygons; 3D: world boxes),
// Physics2D/Physics answer point and ray tests over the enabled colliders of active objects. Rigidbody2D only spins by
// its own angular velocity and drag (no gravity, no collision response).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;
		internal abstract Vector2[] LocalShape();
		internal Vector2[] WorldShape()
		{
			Vector2[] s = LocalShape() ?? new Vector2[0]; var w = new Vector2[s.Length];
			for (int i = 0; i < s.Length; i++) w[i] = transform.TransformPoint(s[i] + offset);
			return w;
		}
		internal bool Live { get { return this != null && enabled && gameObject.activeInHierarchy; } }
		public Bounds bounds
		{
			get
			{
				Vector2[] w = WorldShape(); float z = transform.position.z;
				if (w.Length == 0) return new Bounds(new Vector3(transform.position.x, transform.position.y, z), Vector3.zero);
				var b = new Bounds(new Vector3(w[0].x, w[0].y, z), Vector3.zero);
				foreach (Vector2 p in w) b.Encapsulate(new Vector3(p.x, p.y, z));
				return b;
			}
		}
		public bool OverlapPoint(Vector2 p) { return Geo.Inside(WorldShape(), p); }
		/// <summary>
		/// This tests the colliders' current world shapes, while Unity reports the contacts found
		/// by the last physics step. Here two colliders with no Rigidbody2D on either side can also
		/// touch, which Unity never reports.
		/// </summary>
		public bool IsTouching(Collider2D other) { return other != null && Live && other.Live && Geo.Touch(WorldShape(), other.WorldShape()); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Vector2[] LocalShape()
		{
			float x = size.x / 2, y = size.y / 2;
			return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		// Unity traces the sprite's outline when none is given; here it is the sprite's rectangle.
		public Vector2[] points;
		internal override Vector2[] LocalShape()
		{
			if (points != null && points.Length > 0) return points;
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			if (sr == null || sr.sprite == null) return new Vector2[0];
			Bounds b = sr.sprite.bounds; Vector3 a = b.min, c = b.max;
			return new[] { new Vector2(a.x, a.y), new Vector2(c.x, a.y), new Vector2(c.x, c.y), new Vector2(a.x, c.y) };
		}
	}


	public class Rigidbody2D : Component
	{
		static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		public float angularVelocity, mass = 1f, angularDrag = 0.05f, gravityScale = 1f;
		/// <summary>
		/// This stub takes 0.5 · mass · r², where r is the largest half-extent of any collider in
		/// the children and is never below 0.5. Unity instead derives inertia from the colliders'
		/// actual shapes and mass distribution.
		/// </summary>
		public float inertia
		{
			get
			{
				float r = 0.5f;
				foreach (Collider2D c in GetComponentsInChildren<Collider2D>()) { Vector3 e = c.bounds.extents; r = Math.Max(r, Math.Max(e.x, e.y)); }
				return 0.5f * mass * r * r;
			}
		}
		public float rotation { get { return transform.rotation.eulerAngles.z; } set { transform.rotation = Quaternion.Euler(0, 0, value); } }
		public Rigidbody2D()
		{
			Engine.FrameStarted -= StepAll; Engine.FrameStarted += StepAll; Engine.ResetHooks -= Clear; Engine.ResetHooks += Clear;
			lock (bodies) bodies.Add(this);
		}
		static void Clear() { lock (bodies) bodies.Clear(); }
		public void AddTorque(float t) { angularVelocity += t / inertia * Mathf.Rad2Deg * Time.deltaTime; }
		static void StepAll()
		{
			Rigidbody2D[] all; lock (bodies) { bodies.RemoveAll(b => (object)b == null || b == null); all = bodies.ToArray(); }
			float dt = Time.deltaTime;
			foreach (Rigidbody2D b in all)
			{
				if (!b.m_GameObject.m_Live || !b.gameObject.activeInHierarchy || dt <= 0) continue;
				b.angularVelocity *= 1f / (1f + dt * b.angularDrag);
				if (Math.Abs(b.angularVelocity) < 2f) b.angularVelocity = 0;       // sleep threshold as Unity's default
				if (b.angularVelocity != 0) b.rotation = b.rotation + b.angularVelocity * dt;
			}
		}
	}

	public struct RaycastHit2D
	{
		public float distance;
		public Collider2D collider;
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~4;

		internal static IEnumerable<Collider2D> Live(int mask, float minDepth, float maxDepth)
		{
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!c.Live || (mask & (1 << c.gameObject.layer)) == 0) continue;
				float z = c.transform.position.z;
				if (z >= minDepth && z <= maxDepth) yield return c;
			}
		}
		public static Collider2D[] OverlapPointAll(Vector2 p, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			return Live(layerMask, minDepth, maxDepth).Where(c => c.OverlapPoint(p)).OrderBy(c => c.transform.position.z).ToArray();
		}
 
		public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D[] all = GetRayIntersectionAll(ray, distance, layerMask); return all.Length > 0 ? all[0] : default(RaycastHit2D);
		}
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Live(layerMask, float.NegativeInfinity, float.PositiveInfinity))
			{
				float z = c.transform.position.z, t = 0;
				if (Math.Abs(ray.direction.z) > 1e-6f) t = (z - ray.origin.z) / ray.direction.z;
				else if (Math.Abs(ray.origin.z - z) > 1e-4f) continue;
				if (t < 0 || t > distance) continue;
				Vector3 p = ray.GetPoint(t);
				if (c.OverlapPoint(p)) hits.Add(new RaycastHit2D { collider = c, distance = t });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}

	static class Geo
	{
		public static bool Inside(Vector2[] poly, Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
				if ((poly[i].y > p.y) != (poly[j].y > p.y) && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x) inside = !inside;
			return inside;
		}
		static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }
		static bool Segments(Vector2 p, Vector2 p2, Vector2 q, Vector2 q2)
		{
			Vector2 r = p2 - p, s = q2 - q; float d = Cross(r, s);
			if (Math.Abs(d) < 1e-9f) return false;
			float t = Cross(q - p, s) / d, u = Cross(q - p, r) / d;
			return t >= 0 && t <= 1 && u >= 0 && u <= 1;
		}
		public static bool Touch(Vector2[] a, Vector2[] b)
		{
			if (a.Length == 0 || b.Length == 0) return false;
			for (int i = 0; i < a.Length; i++)
				for (int j = 0; j < b.Length; j++)
					if (Segments(a[i], a[(i + 1) % a.Length], b[j], b[(j + 1) % b.Length])) return true;
			return Inside(a, b[0]) || Inside(b, a[0]);
		}
	}

	// 3D
	public struct RaycastHit
	{
		public float distance;
		public Collider collider;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal abstract Bounds LocalBounds();
		public Bounds bounds
		{
			get
			{
				Bounds l = LocalBounds(); Vector3 a = l.min, c = l.max;
				var b = new Bounds(transform.TransformPoint(a), Vector3.zero);
				for (int i = 1; i < 8; i++) b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? a.x : c.x, (i & 2) == 0 ? a.y : c.y, (i & 4) == 0 ? a.z : c.z)));
				return b;
			}
		}
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			float t; hit = default(RaycastHit);
			// This tests the world axis-aligned box around the collider, so a rotated BoxCollider
			// is hit anywhere in its enclosing box. Unity tests the rotated box itself.
			if (!bounds.IntersectRay(ray, out t) || t > maxDistance) return false;
			hit = new RaycastHit { distance = t, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Bounds LocalBounds() { return new Bounds(center, size); }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				RaycastHit h;
				if (c == null || !c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Raycast(ray, out h, maxDistance)) hits.Add(h);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask); hit = all.Length > 0 ? all[0] : default(RaycastHit); return all.Length > 0;
		}
	}
}
