// Stand-in for Unity (UnityEngine): renderers, materials, shaders, textures, meshes, text meshes, GUI textures,
// legacy particles and gizmos. They hold what is set on them and draw nothing; particles are counted and age.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		/// <summary>
		/// An unknown name still gives a new shader here, cached under that name, whereas Unity's
		/// Shader.Find returns null for a shader it does not have.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!s_Shaders.TryGetValue(name, out Shader s) || !s) s_Shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	// Properties by name, as a shader would have them.
	public class Material : Object
	{
		private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		private Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		private Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
		private Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		private Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public Color GetColor(string propertyName) { return m_Colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public Texture GetTexture(string propertyName) { return m_Textures.TryGetValue(propertyName, out Texture t) ? t : null; }
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public Vector2 GetTextureOffset(string propertyName) { return m_Offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
		public Vector2 GetTextureScale(string propertyName) { return m_Scales.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.one; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_Scales[propertyName] = scale; }
	}

	public sealed class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
		private Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
		private Color[] m_Colors = new Color[0];
		private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

		// Arrays go in and out as copies, as in Unity.
		private static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
		public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
		public Bounds bounds { get; set; }

		public int[] triangles
		{
			get { List<int> all = new List<int>(); foreach (int[] t in m_SubMeshes) all.AddRange(t); return all.ToArray(); }
			set { m_SubMeshes = new List<int[]> { Copy(value) }; RecalculateBounds(); }
		}
		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count > Math.Max(value, 1)) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
			}
		}
		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Count) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
			m_SubMeshes[submesh] = Copy(triangles);
			RecalculateBounds();
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0]; m_Colors = new Color[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			bounds = new Bounds();
		}
		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}
		/// <summary>
		/// Does nothing in this stub, whereas Unity reorders the mesh's triangles and vertices for
		/// rendering.
		/// </summary>
		public void Optimize() { }

		internal Mesh Duplicate()
		{
			return new Mesh
			{
				m_Vertices = m_Vertices, m_Normals = m_Normals, m_Uv = m_Uv, m_Uv2 = m_Uv2, m_Colors = m_Colors,
				m_SubMeshes = new List<int[]>(m_SubMeshes), bounds = bounds
			};
		}
	}

	public sealed class MeshFilter : Component
	{
		private Mesh m_Mesh;
		private bool m_bOwned;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_bOwned = false; } }
		// The first read gives this filter its own copy of a shared mesh; a mesh set here is used as it is.
		public Mesh mesh
		{
			get
			{
				if (!m_bOwned && m_Mesh) { Mesh copy = m_Mesh.Duplicate(); copy.name = m_Mesh.name + " Instance"; m_Mesh = copy; }
				if (!m_Mesh) m_Mesh = new Mesh();
				m_bOwned = true;
				return m_Mesh;
			}
			set { m_Mesh = value; m_bOwned = true; }
		}
		internal override void CopyFrom(Component source, Func<object, object> remap) { base.CopyFrom(source, remap); m_bOwned = false; }
	}

	public class Renderer : Component
	{
		private Material[] m_Materials = new Material[0];
		private bool[] m_Owned = new bool[0];

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) sharedMaterials = new[] { value }; else { m_Materials[0] = value; m_Owned[0] = false; } }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_Owned = new bool[m_Materials.Length]; }
		}
		// The first read gives this renderer its own copy of the shared material (which sharedMaterial then returns too).
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0) sharedMaterials = new Material[1];
				return Own(0);
			}
			set { sharedMaterial = value; m_Owned[0] = true; }
		}
		private Material Own(int i)
		{
			if (!m_Owned[i])
			{
				Material src = m_Materials[i];
				m_Materials[i] = src ? new Material(src) { name = src.name + " (Instance)" } : new Material((Shader)null);
				m_Owned[i] = true;
			}
			return m_Materials[i];
		}

		internal virtual Mesh BoundsMesh { get { return Collider.MeshOf(this); } }
		// World box of the mesh's local bounds, or a unit box at the object scaled by it.
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Mesh m = BoundsMesh;
				if (!m) return new Bounds(t.position, Collider.Abs(t.lossyScale));
				Bounds local = m.bounds;
				Vector3 c = local.center, e = local.extents;
				Bounds b = new Bounds(t.TransformPoint(c - e), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
				return b;
			}
		}

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			base.CopyFrom(source, remap);
			m_Materials = (Material[])((Renderer)source).m_Materials.Clone();
			m_Owned = new bool[m_Materials.Length];
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		internal override Mesh BoundsMesh { get { return sharedMesh; } }
	}

	public sealed class LineRenderer : Renderer
	{
		private List<Vector3> m_Positions = new List<Vector3>();
		internal float m_fStartWidth = 1f, m_fEndWidth = 1f;
		public void SetVertexCount(int count)
		{
			while (m_Positions.Count > count) m_Positions.RemoveAt(m_Positions.Count - 1);
			while (m_Positions.Count < count) m_Positions.Add(Vector3.zero);
		}
		public void SetPosition(int index, Vector3 position)
		{
			// An index past the end lengthens the line here, filling the gap with zero points,
			// whereas Unity reports an out-of-bounds index and does not grow the line.
			if (index >= m_Positions.Count) SetVertexCount(index + 1);
			m_Positions[index] = position;
		}
		public void SetWidth(float start, float end) { m_fStartWidth = start; m_fEndWidth = end; }
		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			base.CopyFrom(source, remap);
			m_Positions = new List<Vector3>(((LineRenderer)source).m_Positions);
		}
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public class GUIElement : Behaviour { }

	public sealed class GUITexture : GUIElement
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }
		public Texture texture { get; set; }
	}

	//---------------------------- legacy particles
	public sealed class ParticleEmitter : Component
	{
		private static readonly List<ParticleEmitter> s_All = new List<ParticleEmitter>();
		private static readonly System.Random s_Random = new System.Random(1);
		private List<float> m_Energies = new List<float>();
		private float m_fPending;
		internal bool m_bEmitted;

		public ParticleEmitter() { s_All.Add(this); }

		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;
		public float minEnergy { get; set; } = 3f;
		public float maxEnergy { get; set; } = 3f;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;

		private float Between(float a, float b) { return a + (float)s_Random.NextDouble() * (b - a); }
		public void Emit() { Emit((int)Math.Round(Between(minEmission, maxEmission))); }
		public void Emit(int count) { for (int i = 0; i < count; i++) Add(Between(minEnergy, maxEnergy)); }
		/// <summary>
		/// Only the energy is kept, so the particle is counted and ages; position, velocity, size
		/// and colour are ignored here, whereas Unity's emitted particle uses all of them.
		/// </summary>
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { Add(energy); }
		private void Add(float energy) { if (energy > 0) { m_Energies.Add(energy); m_bEmitted = true; } }

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			base.CopyFrom(source, remap);
			m_Energies = new List<float>();
			m_fPending = 0;
			m_bEmitted = false;
		}

		// Called once a frame with the scaled delta time: particles lose energy and die; `emit` makes new ones
		// (minEmission..maxEmission a second); a ParticleAnimator with autodestruct ends its object once all died.
		internal static void StepAll(float dt)
		{
			s_All.RemoveAll(e => !e);
			foreach (ParticleEmitter e in s_All.ToArray())
			{
				if (!e || !e.enabled || e.m_GameObject == null || !e.m_GameObject.m_bActive || e.m_GameObject.m_bPrefab) continue;
				for (int i = e.m_Energies.Count - 1; i >= 0; i--)
					if ((e.m_Energies[i] -= dt) <= 0) e.m_Energies.RemoveAt(i);
				if (e.emit)
				{
					e.m_fPending += e.Between(e.minEmission, e.maxEmission) * dt;
					int n = (int)e.m_fPending;
					e.m_fPending -= n;
					e.Emit(n);
				}
				ParticleAnimator anim = e.GetComponent<ParticleAnimator>();
				if (anim && anim.autodestruct && e.m_bEmitted && e.m_Energies.Count == 0) Object.Destroy(e.m_GameObject);
			}
		}
	}

	public sealed class ParticleAnimator : Component
	{
		public bool autodestruct { get; set; }
	}

	// Nothing is drawn in the editor's scene view here.
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
