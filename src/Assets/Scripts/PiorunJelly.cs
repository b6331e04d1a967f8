/*
 * Draws a procedural mesh along a spline that shows for a random time. Enabling it lays control
 * points on a straight line from PunktA to PunktB, each with a random horizontal drift direction.
 * Each Update feeds the points to Spine, samples SectionsNumber cross-sections to rewrite the
 * vertices, then drifts the inner points. When the timer runs out it disables itself and hides the
 * renderer.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter))]
public class PiorunJelly : MonoBehaviour
{
	public Transform PunktA;

	public Vector3 PunktB;

	public int Resolution = 1;

	public float Grubosc = 1f;

	public int IloscZgiec = 4;

	public float RandomTimeMin = 0.2f;

	public float RandomTimeMax = 0.6f;

	public float RandomMoveSpeed = 1f;

	public int SectionsNumber = 10;

	private int vertices_needed;

	private int vertices_no;

	private int triangles_no;

	private int active_sections_no;

	private Vector3[] vertices;

	private Vector3[] normals;

	private Vector2[] UVs;

	private int[] triangles;

	private Mesh mesh;

	private MeshFilter mesh_filter_component;

	private float spine_step;

	public AnimationCurve Radius;

	private bool updateUV = true;

	private bool updateTriangles = true;

	public FastRNS Spine;

	private Vector3[] Ctrls;

	private float timer;

	[HideInInspector]
	public int ID;

	private int prev_palec_no;

	private Vector3[] bujaki;

	[HideInInspector]
	public MeshRenderer m_COMeshRenderer;

	public bool Enable
	{
		get
		{
			return base.enabled;
		}
		set
		{
			base.enabled = value;
			if (value)
			{
				this.Losuj();
				this.timer = UnityEngine.Random.Range(this.RandomTimeMin, this.RandomTimeMax);
			}
			else
			{
				this.m_COMeshRenderer.enabled = false;
			}
		}
	}

	private void Awake()
	{
		// A minimum of 3 keeps the divisor IloscZgiec - 1 in Losuj nonzero, and gives Update's
		// inner loop, which runs from 1 until it equals IloscZgiec - 1, an end it can reach.
		this.IloscZgiec = Mathf.Clamp(this.IloscZgiec, 3, 1000);
		this.m_COMeshRenderer = base.GetComponent<MeshRenderer>();
		// With the transform detached and set to identity, the world positions taken from PunktA
		// and PunktB can be written directly as local mesh vertices.
		base.transform.parent = null;
		base.transform.position = Vector3.zero;
		base.transform.rotation = Quaternion.identity;
		base.transform.localScale = Vector3.one;
		this.Ctrls = new Vector3[this.IloscZgiec];
		this.bujaki = new Vector3[this.IloscZgiec];
		for (int i = 0; i != this.IloscZgiec; i++)
		{
			this.bujaki[i] = new Vector3(0f, 0f, 0f);
		}
		// Sized for SectionsNumber+1 rings of Resolution+1 vertices, though only SectionsNumber
		// rings are written. With 10 sections and Resolution 1, that is 22 slots, 20 used, and 54
		// triangle indices.
		this.vertices_needed = (this.SectionsNumber + 1) * (this.Resolution + 1);
		this.vertices = new Vector3[this.vertices_needed];
		this.UVs = new Vector2[this.vertices_needed];
		this.triangles = new int[(this.SectionsNumber - 1) * this.Resolution * 2 * 3];
		this.mesh = new Mesh();
		this.buildTriangles();
	}

	private void Start()
	{
		this.mesh_filter_component = (MeshFilter)base.GetComponent(typeof(MeshFilter));
		this.mesh_filter_component.mesh = this.mesh;
		this.Spine.Init(this.IloscZgiec);
		this.Enable = false;
	}

	private void Losuj()
	{
		for (int i = 0; i != this.IloscZgiec; i++)
		{
			// Point i sits at fraction i/(IloscZgiec-1), so the first is on PunktA and the last on
			// PunktB; bujaki gets a random unit-sphere direction with y set to zero.
			this.Ctrls[i] = Vector3.Lerp(this.PunktA.position, this.PunktB, (float)i / (float)(this.IloscZgiec - 1));
			this.bujaki[i] = UnityEngine.Random.onUnitSphere * 1f;
			this.bujaki[i].y = 0f;
		}
	}

	private void Update()
	{
		this.timer -= Time.deltaTime;
		if (this.timer > 0f)
		{
			// Pinned to PunktA each frame. The last point never drifts, and inner points drift
			// more the higher their index, scaled by i/IloscZgiec.
			this.Ctrls[0] = this.PunktA.position;
			this.AnimateAndDraw();
			for (int i = 1; i != this.IloscZgiec - 1; i++)
			{
				this.Ctrls[i] += this.bujaki[i] * this.RandomMoveSpeed * 0.03f * ((float)i / (float)this.IloscZgiec);
			}
		}
		else
		{
			this.Enable = false;
		}
		// The renderer turns on only after this frame's draw, so the first visible frame already
		// has the new shape.
		if (this.Enable && !this.m_COMeshRenderer.enabled)
		{
			this.m_COMeshRenderer.enabled = true;
		}
	}

	private void AnimateAndDraw()
	{
		for (int i = 0; i != this.IloscZgiec; i++)
		{
			this.Spine.moveNode(i, this.Ctrls[i]);
		}
		this.Spine.BuildSpline();
		this.BuildBranch();
	}

	public void BuildBranch()
	{
		this.GenerateSections();
		this.mesh.vertices = this.vertices;
		// UVs and triangles never change, so each is sent once; addSection fills UVs only while
		// updateUV is still true.
		if (this.updateUV)
		{
			this.updateUV = false;
			this.mesh.uv = this.UVs;
		}
		if (this.updateTriangles)
		{
			this.updateTriangles = false;
			this.mesh.SetTriangles(this.triangles, 0);
		}
	}

	public float GetRadiusAtPoint(float unit_pos)
	{
		return this.Radius.Evaluate(unit_pos);
	}

	public Vector3 GetDirAtPoint(float unit_pos)
	{
		Vector3 position = this.Spine.GetPosition(unit_pos);
		Vector3 position2 = this.Spine.GetPosition(unit_pos + 0.05f);
		Vector3 vector = (position2 - position).normalized;
		Vector3 vector2 = vector;
		// Turns the tangent 30 to 60 degrees about world Z, then twists it about the tangent by
		// (unit_pos*5 ± 0.4)*450 degrees.
		vector2 = Quaternion.AngleAxis(50f + UnityEngine.Random.Range(-20f, 10f), Vector3.forward) * vector2;
		vector2 = Quaternion.AngleAxis((unit_pos * 5f + UnityEngine.Random.Range(-0.4f, 0.4f)) * 450f, vector) * vector2;
		return vector2;
	}

	private void GenerateSections()
	{
		float num = 0f;
		this.vertices_no = 0;
		this.triangles_no = 0;
		// Takes SectionsNumber samples spaced 1/(SectionsNumber-1) apart; with 10 sections they
		// run 0, 1/9, up to 1. The first slope looks ahead with z zeroed, and later slopes look
		// back to the previous sample.
		this.spine_step = 1f / (float)(this.SectionsNumber - 1);
		Vector3 vector = this.Spine.GetPosition(num);
		Vector3 position = this.Spine.GetPosition(num + this.spine_step);
		float radius = this.Radius.Evaluate(num);
		Vector3 slope = position - vector;
		slope.z = 0f;
		slope.Normalize();
		this.addSection(vector, slope, radius, num);
		for (int i = 0; i != this.SectionsNumber - 1; i++)
		{
			num += this.spine_step;
			position = this.Spine.GetPosition(num);
			radius = this.Radius.Evaluate(num);
			slope = position - vector;
			slope.Normalize();
			this.addSection(position, slope, radius, num);
			vector = position;
		}
	}

	private void addSection(Vector3 position, Vector3 slope, float radius, float unit_pos)
	{
		Vector3 vertex = default(Vector3);
		Vector2 uv = default(Vector2);
		Quaternion rotation = new Quaternion();
		// With Resolution above 1, builds a ring of Resolution+1 vertices turned so its up axis
		// follows the slope; the last vertex repeats the first's position with u = 1. Otherwise,
		// two sideways XZ offsets form a flat ribbon with u = 0 and 1.
		if (this.Resolution > 1)
		{
			rotation.SetFromToRotation(Vector3.up, slope);
			for (int i = 0; i != this.Resolution + 1; i++)
			{
				float num = i;
				num /= (float)this.Resolution;
				vertex.x = Mathf.Cos(num * Mathf.PI * 2f) * radius * this.Grubosc;
				vertex.y = 0f;
				vertex.z = Mathf.Sin(num * Mathf.PI * 2f) * radius * this.Grubosc;
				vertex = rotation * vertex;
				vertex += position;
				this.vertices[this.vertices_no] = vertex;
				if (this.updateUV)
				{
					uv.x = num * 1f;
					uv.y = unit_pos;
					this.UVs[this.vertices_no] = uv;
				}
				this.vertices_no++;
			}
		}
		else
		{
			slope.y = 0f;
			vertex.x = -slope.z * radius * this.Grubosc;
			vertex.y = 0f;
			vertex.z = slope.x * radius * this.Grubosc;
			vertex += position;
			this.vertices[this.vertices_no] = vertex;
			if (this.updateUV)
			{
				uv.x = 0f;
				uv.y = unit_pos;
				this.UVs[this.vertices_no] = uv;
			}
			this.vertices_no++;
			vertex.x = slope.z * radius * this.Grubosc;
			vertex.y = 0f;
			vertex.z = -slope.x * radius * this.Grubosc;
			vertex += position;
			this.vertices[this.vertices_no] = vertex;
			if (this.updateUV)
			{
				uv.x = 1f;
				uv.y = unit_pos;
				this.UVs[this.vertices_no] = uv;
			}
			this.vertices_no++;
		}
	}

	/// <summary>
	/// Joins each ring to the next with two triangles per edge. With Resolution 4, edge j gives
	/// (next j, this j+1, this j) and (this j+1, next j, next j+1), where the next ring starts 5
	/// vertices on. With Resolution 1, the same formulas advance by 2.
	/// </summary>
	private void buildTriangles()
	{
		int num = 0;
		if (this.Resolution > 1)
		{
			for (int i = 0; i != this.SectionsNumber - 1; i++)
			{
				for (int j = 0; j != this.Resolution; j++)
				{
					int num2 = j;
					int num3 = (j + 1) % (this.Resolution + 1);
					int num4 = num3 + this.Resolution;
					this.triangles[this.triangles_no++] = num + num4;
					this.triangles[this.triangles_no++] = num + num3;
					this.triangles[this.triangles_no++] = num + num2;
					num2 = (j + 1) % (this.Resolution + 1);
					num3 = num2 + this.Resolution;
					num4 = num3 + 1;
					this.triangles[this.triangles_no++] = num + num2;
					this.triangles[this.triangles_no++] = num + num3;
					this.triangles[this.triangles_no++] = num + num4;
				}
				num += this.Resolution + 1;
			}
		}
		else
		{
			for (int k = 0; k != this.SectionsNumber - 1; k++)
			{
				int num2 = 0;
				int num3 = 1 % (this.Resolution + 1);
				int num4 = num3 + this.Resolution;
				this.triangles[this.triangles_no++] = num + num4;
				this.triangles[this.triangles_no++] = num + num3;
				this.triangles[this.triangles_no++] = num + num2;
				num2 = 1 % (this.Resolution + 1);
				num3 = num2 + this.Resolution;
				num4 = num3 + 1;
				this.triangles[this.triangles_no++] = num + num2;
				this.triangles[this.triangles_no++] = num + num3;
				this.triangles[this.triangles_no++] = num + num4;
				num += this.Resolution + 1;
			}
		}
	}
}
