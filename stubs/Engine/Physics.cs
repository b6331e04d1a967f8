// Stand-in for Unity (UnityEngine): rays, colliders, rigidbodies, raycasts and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 m_vOrigin, m_vDirection;
		public Ray(Vector3 origin, Vector3 direction) { m_vOrigin = origin; m_vDirection = direction.normalized; }
		public Vector3 origin { get { return m_vOrigin; } set { m_vOrigin = value; } }
		public Vector3 direction { get { return m_vDirection; } set { m_vDirection = value.normalized; } }
		public Vector3 GetPoint(float distance) { return m_vOrigin + m_vDirection * distance; }
		public override string ToString() { return "Origin: " + m_vOrigin + ", Dir: " + m_vDirection; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
	}

	public abstract class Collider : Component
	{
		internal static readonly List<Collider> s_All = new List<Collider>();

		public Collider() { s_All.Add(this); }

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r) return r;
				}
				return null;
			}
		}
		// World-space box; colliders of other shapes use the renderer's bounds (or a unit box scaled by the transform).
		public virtual Bounds bounds
		{
			get
			{
				Renderer r = GetComponent<Renderer>();
				return r ? r.bounds : new Bounds(transform.position, Abs(transform.lossyScale));
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = default(RaycastHit);
			return IsLive && Cast(ray, distance, out hitInfo);
		}

		internal bool IsLive { get { return this && enabled && m_GameObject != null && m_GameObject.m_bActive && !m_GameObject.m_bPrefab; } }
		internal static List<Collider> Live()
		{
			s_All.RemoveAll(c => !c);
			return s_All.FindAll(c => c.IsLive);
		}

		// A ray that starts inside a collider doesn't hit it (as in Unity).
		internal virtual bool Cast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			Bounds b = bounds;
			return BoxCast(ray.origin, ray.direction, b.min, b.max, ray, maxDistance, n => n, out hit);
		}

		// Slab test of origin + t*dir against [lo, hi]; t is the distance along the (world, normalized) ray.
		internal bool BoxCast(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, Ray ray, float maxDistance, Func<Vector3, Vector3> toWorldNormal, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmin < 0 || tmin > maxDistance) return false;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0 ? -1f : 1f;
			hit = new RaycastHit { collider = this, distance = tmin, point = ray.GetPoint(tmin), normal = toWorldNormal(n).normalized };
			return true;
		}

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
		internal static Mesh MeshOf(Component c) { MeshFilter f = c.GetComponent<MeshFilter>(); return f ? f.sharedMesh : null; }

		// As Unity does when the collider is added, an unset sphere or box fits the object's mesh.
		private bool m_bSized;
		internal void Fit()
		{
			if (m_bSized) return;
			m_bSized = true;
			Mesh m = MeshOf(this);
			if (m) FitTo(m.bounds);
		}
		internal abstract void FitTo(Bounds b);
	}

	public sealed class SphereCollider : Collider
	{
		private Vector3 m_vCenter;
		private float m_fRadius = 0.5f;

		internal override void FitTo(Bounds b) { m_vCenter = b.center; m_fRadius = Math.Max(b.extents.x, Math.Max(b.extents.y, b.extents.z)); }
		public Vector3 center { get { Fit(); return m_vCenter; } set { Fit(); m_vCenter = value; } }
		public float radius { get { Fit(); return m_fRadius; } set { Fit(); m_fRadius = value; } }

		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal float WorldRadius { get { Vector3 s = Abs(transform.lossyScale); return radius * Math.Max(s.x, Math.Max(s.y, s.z)); } }
		public override Bounds bounds { get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f); } }

		internal override bool Cast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			Vector3 c = WorldCenter, oc = ray.origin - c;
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
			if (q < 0) return false;
			float disc = b * b - q;
			if (disc < 0) return false;
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0 || t > maxDistance) return false;
			Vector3 p = ray.GetPoint(t);
			hit = new RaycastHit { collider = this, distance = t, point = p, normal = (p - c).normalized };
			return true;
		}
	}

	public sealed class BoxCollider : Collider
	{
		private Vector3 m_vCenter;
		private Vector3 m_vSize = Vector3.one;

		internal override void FitTo(Bounds b) { m_vCenter = b.center; m_vSize = b.size; }
		public Vector3 center { get { Fit(); return m_vCenter; } set { Fit(); m_vCenter = value; } }
		public Vector3 size { get { Fit(); return m_vSize; } set { Fit(); m_vSize = value; } }

		// The world box around the (possibly rotated) box.
		public override Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 h = size * 0.5f, c = center;
				Bounds b = new Bounds(t.TransformPoint(c - h), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
				return b;
			}
		}

		// Exact for rotated and scaled boxes: the ray is cast in the box's local space.
		internal override bool Cast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 h = Abs(size) * 0.5f, s = t.lossyScale;
			Quaternion rot = t.rotation;
			return BoxCast(o, d, center - h, center + h, ray, maxDistance,
				n => rot * new Vector3(s.x != 0 ? n.x / s.x : 0, s.y != 0 ? n.y / s.y : 0, s.z != 0 ? n.z / s.z : 0), out hit);
		}
	}

	public sealed class Rigidbody : Component
	{
		internal static readonly List<Rigidbody> s_All = new List<Rigidbody>();

		public Rigidbody() { s_All.Add(this); }

		public Vector3 angularVelocity { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool isKinematic { get; set; }
		/// <summary>
		/// useGravity is only stored: this stub moves no body at all, and StepAll below only turns
		/// free bodies, whereas Unity makes a non-kinematic body with useGravity fall and move by
		/// its velocity.
		/// </summary>
		public bool useGravity { get; set; } = true;

		// Called once a frame: each free body on an active object turns by its angular velocity and is slowed by
		// its angular drag; below Unity's sleep threshold (0.14 rad/s) it comes to rest.
		internal static void StepAll(float dt)
		{
			s_All.RemoveAll(r => !r);
			foreach (Rigidbody r in s_All)
			{
				if (r.isKinematic || !r.m_GameObject.m_bActive || r.m_GameObject.m_bPrefab) continue;
				Vector3 w = r.angularVelocity;
				if (w.magnitude < 0.14f) { r.angularVelocity = Vector3.zero; continue; }
				r.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * r.transform.rotation;
				r.angularVelocity = w * Math.Max(0f, 1f - r.angularDrag * dt);
			}
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}
		// Against enabled colliders (triggers too, as in Unity 3) on active objects; nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Collider.Live())
				if (((1 << c.m_GameObject.layer) & layerMask) != 0 && c.Cast(ray, distance, out RaycastHit h)) hits.Add(h);
			return hits.OrderBy(h => h.distance).ToArray();
		}

		//---------------------------- triggers
		private struct Pair : IEquatable<Pair>
		{
			public Collider a, b;
			public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
			public override bool Equals(object o) { return o is Pair p && Equals(p); }
			public override int GetHashCode() { return a.GetInstanceID() * 31 + b.GetInstanceID(); }
		}
		private static HashSet<Pair> s_Touching = new HashSet<Pair>();

		private sealed class Shape
		{
			public Collider c;
			public Rigidbody body;
			public Vector3 lo, hi, center;
			public float radius = -1;
		}

		// Called once a frame: OnTriggerEnter/Stay/Exit(Collider other) for overlapping pairs where one is a trigger
		// and one has a Rigidbody (on itself or a parent). Pairs ended by destroying or deactivating get no Exit.
		internal static void StepTriggers()
		{
			List<Shape> shapes = new List<Shape>();
			foreach (Collider c in Collider.Live())
			{
				Shape s = new Shape { c = c, body = c.attachedRigidbody };
				if (c is SphereCollider sc) { s.center = sc.WorldCenter; s.radius = sc.WorldRadius; }
				Bounds b = c.bounds;
				s.lo = b.min; s.hi = b.max;
				shapes.Add(s);
			}
			HashSet<Pair> now = new HashSet<Pair>();
			for (int i = 0; i < shapes.Count; i++)
				for (int j = i + 1; j < shapes.Count; j++)
				{
					Shape p = shapes[i], q = shapes[j];
					if (!p.c.isTrigger && !q.c.isTrigger) continue;
					if (p.body == null && q.body == null) continue;
					if (p.body != null && ReferenceEquals(p.body, q.body)) continue;
					if (ReferenceEquals(p.c.m_GameObject, q.c.m_GameObject)) continue;
					if (Overlap(p, q)) now.Add(new Pair { a = p.c, b = q.c });
				}
			HashSet<Pair> before = s_Touching;
			s_Touching = now;
			foreach (Pair pair in now) Send(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (Pair pair in before)
				if (!now.Contains(pair) && pair.a.IsLive && pair.b.IsLive) Send(pair, "OnTriggerExit");
		}

		private static void Send(Pair pair, string message)
		{
			if (pair.a && pair.b) pair.a.m_GameObject.SendMessage(message, pair.b, SendMessageOptions.DontRequireReceiver);
			if (pair.a && pair.b) pair.b.m_GameObject.SendMessage(message, pair.a, SendMessageOptions.DontRequireReceiver);
		}

		private static bool Overlap(Shape p, Shape q)
		{
			if (p.radius >= 0 && q.radius >= 0)
			{
				float r = p.radius + q.radius;
				return (p.center - q.center).sqrMagnitude < r * r;
			}
			if (p.radius >= 0 || q.radius >= 0)
			{
				Shape s = p.radius >= 0 ? p : q, box = p.radius >= 0 ? q : p;
				Vector3 closest = Vector3.Max(box.lo, Vector3.Min(box.hi, s.center));
				return (closest - s.center).sqrMagnitude < s.radius * s.radius;
			}
			// Two non-sphere colliders are compared only by their world-axis boxes, so a rotated
			// box counts as touching wherever its enclosing box does; Unity tests the real shapes.
			return p.lo.x <= q.hi.x && p.hi.x >= q.lo.x && p.lo.y <= q.hi.y && p.hi.y >= q.lo.y && p.lo.z <= q.hi.z && p.hi.z >= q.lo.z;
		}
	}
}
