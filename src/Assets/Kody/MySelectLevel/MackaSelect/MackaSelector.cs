/*
 * Grows and shrinks a curling ribbon mesh straight up in mesh space, by the distance to
 * _MoveToPos, driven by the ShowMacka setter. Awake builds a strip of _KonarLiczbaQuadow quads,
 * lays it flat and disables the component. While showing, hiding or active, Update recomputes
 * every vertex: the timer sets how far each section rises and how strongly the strip swings, and a
 * sine of Time.time at the speed chosen by ShowMacka bends it about Z. HIDE switches the component
 * off again.
 */
using UnityEngine;


[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class MackaSelector : MonoBehaviour
{
	public float _KonarSzerokosc = 2.0f;
	public int  _KonarLiczbaQuadow = 6;
	
	/// <summary>
	/// Swing amplitude in degrees eases from the max when hidden to the min once shown; with the
	/// default equal values it never changes.
	/// </summary>
	public float _MaxBounceAmplitude = 2.0f;
	public float _MinBounceAmplitude = 2.0f;

	public float _BounceSpeedShowing = 2.0f;
	public float _BounceSpeedHiding = 20.0f;

	public float _ShowTime = 2.0f;
	public float _HideTime = .2f;
	public AnimationCurve _ShowTimeCurve;

	public AnimationCurve _ShapeCurve;
	
	public GameObject _MoveToPos;	//w ktora pozycje bedzie rosla
	
	private Vector3 m_vMoveDir = new Vector3(0.0f, 0.0f, 1.0f);
	
	private Vector3 m_vStartPos;
	private Transform m_COTransform;
	
	private float m_fTimer;
	private float m_fCurrentAplitude;
	private float m_fDeltaAmplitude;
	private float m_fCurrentHeight;
	
	private float m_fBounceSpeed;
	
	/// <summary>
	/// Defaults to HIDE, the enum's zero value.
	/// </summary>
	private EState m_eState;

	private MeshFilter m_COMeshFilter;
	private Vector3[] m_tVertices;
	private Color[] m_tColor;
	private Vector3[] m_tNormals;
	private int[] m_tTriangles;
	
	private Vector2[] m_tUVs;
	
	private Mesh m_COMesh;
	
	private float m_fQuadHeight = 0.0f;
	
	//wiezel nie zmienia sie w czasie
	private int m_nNumVerticesPerBranch = 0;
	
	
	private enum EState
	{ //kolejnosc w ktorej sprawdzam botton
		HIDE = 0,
		SHOWING = 1,
		ACTIVE = 2,
		HIDING = 3
	}
	
	
	// Use this for initialization
	private void Awake ()
	{
		// Range the amplitude eases over, e.g. max 6 and min 2 give 4.
		m_fDeltaAmplitude = _MaxBounceAmplitude - _MinBounceAmplitude;
		m_fCurrentAplitude = _MaxBounceAmplitude;
		
		m_COTransform = transform;
		
		// Only the distance is kept, split evenly per quad (6 units over 6 quads → 1). Without
		// _MoveToPos the quad height stays 0 and the strip never rises.
		if (_MoveToPos)
		{
			m_vMoveDir = _MoveToPos.transform.position - m_COTransform.position;
			m_fQuadHeight = m_vMoveDir.magnitude / _KonarLiczbaQuadow;
		}
		
		// Two vertices per section, one section more than quads: 6 quads → 14.
		m_nNumVerticesPerBranch = 2 + 2 * _KonarLiczbaQuadow;
		
		m_COMeshFilter = GetComponent<MeshFilter>();
		
		m_COMesh = new Mesh();

		m_tVertices = new Vector3[m_nNumVerticesPerBranch];
		m_tNormals = new Vector3[m_nNumVerticesPerBranch];
		m_tColor = new Color[m_nNumVerticesPerBranch];
		m_tUVs = new Vector2[m_nNumVerticesPerBranch];
		
		int nNumQuads = _KonarLiczbaQuadow;
		
		
		m_tTriangles = new int[nNumQuads * 6];
		
		int nTringleIndex = 0;
		int nVertexIndex = 0;
		
		for(int i = 0; i < _KonarLiczbaQuadow; ++i)
		{
			nTringleIndex = 6 * i;
			nVertexIndex = 2 * i;
			
			// Quad i joins vertices 2i to 2i+3 with two triangles sharing the 2i+1 to 2i+2
			// diagonal.
			m_tTriangles[nTringleIndex] = nVertexIndex + 2;
			m_tTriangles[nTringleIndex + 1] = nVertexIndex + 1;
			m_tTriangles[nTringleIndex + 2] = nVertexIndex;
			
			m_tTriangles[nTringleIndex + 3] = nVertexIndex + 1;
			m_tTriangles[nTringleIndex + 4] = nVertexIndex + 2;
			m_tTriangles[nTringleIndex + 5] = nVertexIndex + 3;
		}
		
		InitUV(0);
		
		m_COMesh.vertices = m_tVertices;
		m_COMesh.normals = m_tNormals;
		m_COMesh.uv = m_tUVs;
		m_COMesh.colors = m_tColor;
		m_COMesh.subMeshCount = 1;
		
		m_COMesh.SetTriangles(m_tTriangles, 0);
		
		m_COMesh.RecalculateBounds();
		
		m_COMeshFilter.mesh = m_COMesh;
		
		// The UpdateVertex call below still lays the strip once, with height 0 and bounce speed 0,
		// so there is no bend: every section sits on the base line, narrowed by _ShapeCurve.
		enabled = false;
	
		UpdateVertex();
	}
	
	public bool ShowMacka
	{
		set
		{
			if (value)
			{
				if (EState.HIDE == m_eState ||
				    EState.HIDING == m_eState)
				{
					m_eState = EState.SHOWING;
					enabled = true;
					m_fBounceSpeed = _BounceSpeedShowing;
					
					// Keeps the fraction done when reversing: a hide timer of 0.1 out of 0.2 s
					// becomes 2 × 0.5 = 1.0 s into a 2 s show.
					m_fTimer = _ShowTime * (m_fTimer / _HideTime);
				}
			}
			else
			{
				if (EState.ACTIVE == m_eState ||
				    EState.SHOWING == m_eState)
				{
					m_eState = EState.HIDING;
					enabled = true;
					m_fBounceSpeed = _BounceSpeedHiding;
					
					// Inverse conversion: 1 s into a 2 s show becomes 0.1 s of a 0.2 s hide.
					m_fTimer = _HideTime * (m_fTimer / _ShowTime);
				}
			}
		}
	}
	
	private void Start ()
	{
		
	}
	
	// Update is called once per frame
	private void Update ()
	{
		// The three moving states all rebuild vertices every frame; the swing keeps going while
		// ACTIVE because UpdateVertex reads Time.time.
		switch(m_eState)
		{
			case EState.HIDE:
			{
				enabled = false;
				break;
			}
			case EState.SHOWING:
			{
				UpdateShowing();
				UpdateVertex();
				break;
			}
			case EState.ACTIVE:
			{
				UpdateVertex();
				break;
			}
			case EState.HIDING:
			{
				UpdateHiding();
				UpdateVertex();
				break;
			}
		}
	}
	
	public void UpdateShowing()
	{
		// Reaching _ShowTime evaluates the curve at 1 in that frame; the final values and ACTIVE
		// follow on the next frame.
		if (m_fTimer < _ShowTime)
		{
			m_fTimer += Time.deltaTime;
			
			if(m_fTimer >= _ShowTime)
			{
				m_fTimer = _ShowTime; 
			}
			
			m_fCurrentHeight = m_fQuadHeight * _ShowTimeCurve.Evaluate (m_fTimer / _ShowTime);
			// Amplitude reads the curve backwards, so with a curve rising from 0 to 1 it eases
			// from max down to min.
			m_fCurrentAplitude = _MinBounceAmplitude + m_fDeltaAmplitude * _ShowTimeCurve.Evaluate (1.0f - m_fTimer / _ShowTime);
		}
		else
		{
			m_fCurrentHeight = m_fQuadHeight;
			m_fCurrentAplitude = _MinBounceAmplitude;
			
			m_eState = EState.ACTIVE;
		}
	}
	
	public void UpdateHiding()
	{
		if (m_fTimer > 0.0f)
		{
			m_fTimer -= Time.deltaTime;
			
			if(m_fTimer <= 0.0f)
			{
				m_fTimer = 0.0f; 
			}
			
			// Timer / _HideTime is the fraction still shown, so height and amplitude retrace the
			// show curve in reverse at hide speed.
			m_fCurrentHeight = m_fQuadHeight * _ShowTimeCurve.Evaluate (m_fTimer / _HideTime);
			m_fCurrentAplitude = _MinBounceAmplitude + m_fDeltaAmplitude * _ShowTimeCurve.Evaluate (1.0f - m_fTimer / _HideTime);
		}
		else
		{
			m_fCurrentHeight = 0.0f;
			// Restoring the max amplitude makes the next show start from full swing, as after
			// Awake.
			m_fCurrentAplitude = _MaxBounceAmplitude;
			
			m_eState = EState.HIDE;
			enabled = false;
		}
	}
	
	private void UpdateVertex()
	{
		Vector3 MaxHeight = new Vector3(0.0f, m_fCurrentHeight, 0.0f);
		
		Vector3 leftVec = Vector3.left * _KonarSzerokosc;
		
		Vector3 p1 = leftVec;
		Vector3 p2 = -leftVec;
		
		// One branch starting at vertex 0, its base pair at ±_KonarSzerokosc on X around the
		// origin, with the turn angle growing 0.2 per section.
		InitGalaz(0, p1, p2, MaxHeight, leftVec, 0, 0.2f);
	}
	
	private void InitUV(int startIndex)
	{
		// v runs from 0 at the base to 4 at the tip, so the texture spans four of its heights
		// along the strip; u is 0 on each pair's first vertex and 1 on its second. E.g. 6 quads:
		// step about 0.667.
		float deltaUV = 4.0f / _KonarLiczbaQuadow;
		
		int index = startIndex;
		
		for(int i = 0; i < _KonarLiczbaQuadow; ++i)
		{
			index = startIndex + i * 2;
			
			m_tUVs[index].y = i * deltaUV;
			m_tUVs[index + 1].x = 1.0f;
			m_tUVs[index + 1].y = m_tUVs[index].y;
			
			m_tUVs[index + 2].y = m_tUVs[index + 1].y + deltaUV;
			m_tUVs[index + 3].x = 1.0f;
			m_tUVs[index + 3].y = m_tUVs[index + 2].y;
		}
	}
	
	/// <summary>
	/// Centres step from each pair's midpoint by nextVect, and widths follow _ShapeCurve at 1 −
	/// (i+1)/n. Both vectors turn about Z after each section by an angle growing by fSpeed per
	/// step, e.g. 5° → 5°, 6°, 7.2°.
	/// </summary>
	void InitGalaz(int nStartIndex, Vector3 p1, Vector3 p2, Vector3 nextVect, Vector3 leftVec, int nGalazIndex, float fSpeed)
	{
		Vector3 middle;
		
		//wyliczam piersza dowiazane aby nie bylo przerw
		float fCurrentRotation = Mathf.Sin(Time.time * m_fBounceSpeed) * m_fCurrentAplitude;

		int nIndex = nStartIndex;
		
		float fT = 0.0f;

		m_tVertices[nIndex] = p1;
		m_tVertices[nIndex + 1] = p2;
		
		for(int i = 0; i < _KonarLiczbaQuadow; ++i)
		{
			nIndex = nStartIndex + i * 2;
			
			fT += 1.0f/_KonarLiczbaQuadow;
			
			middle = (p1 + p2) * 0.5f + nextVect;
			
			m_tVertices[nIndex + 2] = middle + leftVec * _ShapeCurve.Evaluate(1.0f - fT);
			m_tVertices[nIndex + 3] = middle - leftVec * _ShapeCurve.Evaluate(1.0f - fT);

			p1 = m_tVertices[nIndex + 2];
			p2 = m_tVertices[nIndex + 3];
			
			nextVect = Quaternion.Euler(0.0f, 0.0f, fCurrentRotation) * nextVect;
			leftVec = Quaternion.Euler(0.0f, 0.0f, fCurrentRotation) * leftVec;

			fCurrentRotation += (fCurrentRotation * fSpeed);
		}
		
		m_COMesh.vertices = m_tVertices;
		m_COMesh.RecalculateBounds();
	}
}
