using UnityEngine;
using System.Collections.Generic;

// The range of a Tower (a flat disc on the ground, child of the tower). Shown while the tower is dragged or selected,
// flashed after building/upgrading. Once the weapon is loaded (ReadyToShoot) and a monster the tower can hit is in range,
// it fires the tower (Tower.Shoot).
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[AddComponentMenu("Scripts/Tower/TowerRange")]
public class TowerRange : MonoBehaviour
{
	private enum EState
	{
		HIDE,
		VISIBLE,		// shown until hidden (dragging, selected tower)
		FADE_IN,
		SHOW,			// shown for _TimeShow, then fades out
		FADE_OUT
	}

	public int _NumSegments = 32;
	public float _TimeFade = 0.3f;
	public float _TimeShow = 1.0f;

	private EState m_eState = EState.HIDE;
	private float m_fRange = 0.0f;
	private float m_fTimer = 0.0f;
	private bool m_bReadyToShoot = false;
	private bool m_bDropped = false;
	private Color m_Color = Color.white;
	private Tower m_COTower;
	private Transform m_COTransform;
	private MeshRenderer m_COMeshRenderer;
	private Material m_COMaterial;
	private Mesh m_COMesh;

	public float Range
	{
		get { return m_fRange; }
	}

	public Vector3 Position
	{
		get { return m_COTransform.position; }
	}

	public float Srednica
	{
		set
		{
			m_fRange = value * 0.5f;
			BuildMesh();
		}
	}

	public bool Visible
	{
		set
		{
			m_eState = value ? EState.VISIBLE : EState.HIDE;
			SetAlpha(1.0f);
			m_COMeshRenderer.enabled = value;
		}
	}

	public bool IsSelected
	{
		get { return m_eState == EState.VISIBLE; }
	}

	public bool ReadyToShoot
	{
		set { m_bReadyToShoot = value; }
	}

	//----------------------------
	void Awake()
	{
		m_COTransform = transform;
		m_COMeshRenderer = GetComponent<MeshRenderer>();
		for (Transform t = m_COTransform.parent; t != null && !m_COTower; t = t.parent)
		{
			m_COTower = t.GetComponent<Tower>();
		}
		LogicManager.EventLogicUpdate += LogicUpdate;
	}
	//----------------------------
	void OnDestroy()
	{
		LogicManager.EventLogicUpdate -= LogicUpdate;
		if (m_COMesh)
		{
			Destroy(m_COMaterial);
			Destroy(m_COMesh);
		}
	}
	//----------------------------
	// logic ticks also drive the fades: the range of a general is disabled (it doesn't shoot) but still flashes
	void LogicUpdate()
	{
		UpdateFade(LogicManager.deltaTime);
		if (m_bReadyToShoot && m_bDropped && enabled && gameObject.active && m_COTower
			&& m_COTower.TowerState == Tower.ETowerState.TOWER_ACTIVE && m_COTower.CanShoot
			&& Level.instance.StageState == Level.EGameState.MODE_NORMAL
			&& MonsterManager.instance.IstMonsterInRange(Position, m_fRange, m_COTower))
		{
			m_COTower.Shoot();
		}
	}
	//----------------------------
	private void UpdateFade(float fDeltaTime)
	{
		switch (m_eState)
		{
			case EState.FADE_IN:
				m_fTimer += fDeltaTime;
				SetAlpha(m_fTimer / _TimeFade);
				if (m_fTimer >= _TimeFade)
				{
					m_fTimer = 0.0f;
					m_eState = EState.SHOW;
				}
				break;
			case EState.SHOW:
				m_fTimer += fDeltaTime;
				if (m_fTimer >= _TimeShow)
				{
					m_fTimer = 0.0f;
					m_eState = EState.FADE_OUT;
				}
				break;
			case EState.FADE_OUT:
				m_fTimer += fDeltaTime;
				SetAlpha(1.0f - m_fTimer / _TimeFade);
				if (m_fTimer >= _TimeFade)
				{
					Visible = false;
				}
				break;
		}
	}
	//----------------------------
	public void InitMesh()
	{
		m_COMesh = new Mesh();
		GetComponent<MeshFilter>().mesh = m_COMesh;
		m_COMaterial = m_COMeshRenderer.material;
		m_Color = m_COMaterial.GetColor("_Color");
		BuildMesh();
	}
	//----------------------------
	public void InitRange(float fSrednica)
	{
		Srednica = fSrednica;
	}
	//----------------------------
	// shown after the tower is placed (or loaded), then fades out
	public void OnClick()
	{
		m_eState = EState.SHOW;
		m_fTimer = 0.0f;
		SetAlpha(1.0f);
		m_COMeshRenderer.enabled = true;
	}
	//----------------------------
	// flash of the (changed) range
	public void FadeInOut()
	{
		if (m_eState != EState.FADE_OUT)
		{
			SetAlpha(0.0f);
		}
		m_fTimer = m_Color.a * _TimeFade;
		m_eState = EState.FADE_IN;
		m_COMeshRenderer.enabled = true;
	}
	//----------------------------
	// the tower stands on its place: from now on it may shoot
	public void EvOnDropTower()
	{
		m_bDropped = true;
	}
	//----------------------------
	// monsters the tower can hit, in range, the one furthest along its path first
	public void GetMonstersInRange(ref List<MonsterManager.CMonsterDistPair> array)
	{
		MonsterManager.instance.GetMonstersInRangeSorted(ref array, Position, m_fRange, m_COTower);
	}
	//----------------------------
	private void SetAlpha(float fAlpha)
	{
		m_Color.a = Mathf.Clamp01(fAlpha);
		if (m_COMaterial)
		{
			m_COMaterial.SetColor("_Color", m_Color);
		}
	}
	//----------------------------
	// disc of radius m_fRange in the XZ plane
	private void BuildMesh()
	{
		if (!m_COMesh)
		{
			return;
		}
		Vector3[] tVertices = new Vector3[_NumSegments + 1];
		Vector3[] tNormals = new Vector3[_NumSegments + 1];
		Vector2[] tUVs = new Vector2[_NumSegments + 1];
		int[] tTriangles = new int[_NumSegments * 3];
		tUVs[0] = new Vector2(0.5f, 0.5f);
		tNormals[0] = Vector3.up;
		for (int i = 0; i < _NumSegments; ++i)
		{
			float fAngle = i * Mathf.PI * 2.0f / _NumSegments;
			Vector2 vDir = new Vector2(Mathf.Sin(fAngle), Mathf.Cos(fAngle));
			tVertices[i + 1] = new Vector3(vDir.x * m_fRange, 0.0f, vDir.y * m_fRange);
			tNormals[i + 1] = Vector3.up;
			tUVs[i + 1] = new Vector2(0.5f + vDir.x * 0.5f, 0.5f + vDir.y * 0.5f);
			tTriangles[i * 3] = 0;
			tTriangles[i * 3 + 1] = i + 1;
			tTriangles[i * 3 + 2] = (i + 1) % _NumSegments + 1;
		}
		m_COMesh.Clear();
		m_COMesh.vertices = tVertices;
		m_COMesh.normals = tNormals;
		m_COMesh.uv = tUVs;
		m_COMesh.triangles = tTriangles;
		m_COMesh.RecalculateBounds();
	}
}
