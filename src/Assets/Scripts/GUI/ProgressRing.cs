/*
 * Update rebuilds the pie mesh only when Percent has changed since the last Build. Build fills a
 * fan of triangles that all share a centre vertex.
 */
using UnityEngine;

// A round progress indicator in the GUI plane: a pie of the ring texture, clockwise from 12 o'clock, Percent of the full turn.
// The mesh is rebuilt while the script is enabled.
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[AddComponentMenu("Scripts/GUI/ProgressRing")]
public class ProgressRing : MonoBehaviour
{
	public float _Radius = 16.0f;
	public int _NumSegments = 32;

	private float m_fPercent = 0.0f;
	private float m_fBuiltPercent = -1.0f;
	private Mesh m_COMesh;

	public float Percent
	{
		set { m_fPercent = Mathf.Clamp01(value); }
	}

	//----------------------------
	void Awake()
	{
		m_COMesh = new Mesh();
		GetComponent<MeshFilter>().mesh = m_COMesh;
		Build();
	}
	//----------------------------
	void Update()
	{
		if (m_fPercent != m_fBuiltPercent)
		{
			Build();
		}
	}
	//----------------------------
	void OnDestroy()
	{
		Destroy(m_COMesh);
	}
	//----------------------------
	private void Build()
	{
		m_fBuiltPercent = m_fPercent;
		// Segments are rounded up so a partial one is drawn. _NumSegments 32 with Percent 0.3
		// gives 9.6, so 10 segments, 12 vertices and 30 triangle indices. At 0 the mesh has no
		// triangles.
		int nSegments = Mathf.CeilToInt(_NumSegments * m_fPercent);
		Vector3[] tVertices = new Vector3[nSegments + 2];
		Vector2[] tUVs = new Vector2[nSegments + 2];
		int[] tTriangles = new int[nSegments * 3];
		tUVs[0] = new Vector2(0.5f, 0.5f);
		for (int i = 0; i <= nSegments; ++i)
		{
			// The last edge is clamped to the exact percent angle: at 0.3 the tenth edge sits at
			// 0.6π, not at 10·2π/32.
			float fAngle = Mathf.Min(i * Mathf.PI * 2.0f / _NumSegments, m_fPercent * Mathf.PI * 2.0f);
			// Sine for x and cosine for y put angle 0 at the top and turn towards +x.
			Vector2 vDir = new Vector2(Mathf.Sin(fAngle), Mathf.Cos(fAngle));
			tVertices[i + 1] = new Vector3(vDir.x * _Radius, vDir.y * _Radius, 0.0f);
			// UVs map the unit circle onto the texture square around its centre.
			tUVs[i + 1] = new Vector2(0.5f + vDir.x * 0.5f, 0.5f + vDir.y * 0.5f);
			if (i < nSegments)
			{
				tTriangles[i * 3] = 0;
				tTriangles[i * 3 + 1] = i + 1;
				tTriangles[i * 3 + 2] = i + 2;
			}
		}
		m_COMesh.Clear();
		m_COMesh.vertices = tVertices;
		m_COMesh.uv = tUVs;
		m_COMesh.triangles = tTriangles;
		m_COMesh.RecalculateBounds();
	}
}
