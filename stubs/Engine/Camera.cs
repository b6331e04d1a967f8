// Stand-in for Unity (UnityEngine): Camera, projecting for real between world, viewport and screen points.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		private static readonly List<Camera> s_All = new List<Camera>();
		private float m_fAspect = -1;

		public Camera() { s_All.Add(this); }

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public Rect pixelRect { get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
		public float aspect
		{
			get { if (m_fAspect > 0) return m_fAspect; Rect p = pixelRect; return p.height > 0 ? p.width / p.height : 1f; }
			set { m_fAspect = value; }
		}

		// Half the view's height at view depth z (the y extent that maps to viewport 0..1).
		private float HalfHeight(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 v = Quaternion.Inverse(t.rotation) * (position - t.position);
			float h = HalfHeight(v.z), w = h * aspect;
			return new Vector3(v.x / w * 0.5f + 0.5f, v.y / h * 0.5f + 0.5f, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			float h = HalfHeight(position.z), w = h * aspect;
			Vector3 v = new Vector3((position.x - 0.5f) * 2f * w, (position.y - 0.5f) * 2f * h, position.z);
			return t.position + t.rotation * v;
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect p = pixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return ViewportToWorldPoint(new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z));
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}

		private static List<Camera> Live()
		{
			s_All.RemoveAll(c => !c);
			return s_All.FindAll(c => c.m_GameObject != null && !c.m_GameObject.m_bPrefab && c.m_bEnabled && c.m_GameObject.m_bActive);
		}
		public static Camera main { get { return Live().Find(c => c.m_GameObject.tag == "MainCamera"); } }
		public static Camera mainCamera { get { return main; } }
		public static Camera[] allCameras { get { return Live().OrderBy(c => c.depth).ToArray(); } }
	}
}
