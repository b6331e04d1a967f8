/*
 * Builds and animates a flat ribbon mesh laid along the path in _Path, grown and shrunk through
 * the ShowMacka property. Start caches the path's child positions, allocates a strip of
 * _KonarLiczbaQuadow quads and disables the component, so Update runs only after ShowMacka is set.
 * While showing or active, Update bobs every other path child vertically and then rebuilds the
 * strip's vertices from the path. Progress along the path shows only through the main texture
 * offset, and hiding moves that offset back until the component switches itself off again.
 */
using System;

using UnityEngine;

using System.Collections.Generic;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Macka2Selector : MonoBehaviour
{
	/// <summary>
	/// Half the ribbon width: each cross-section puts one vertex this far to either side of the
	/// path, so the strip is twice as wide.
	/// </summary>
	public float _KonarSzerokosc = 2.0f;
	/// <summary>
	/// Sets the vertex count (2 + 2 per quad), the path step between sections and the UV step; zero
	/// leaves only the base pair and no triangles.
	/// </summary>
	public int  _KonarLiczbaQuadow = 6;
	
	/// <summary>
	/// Distance the bobbing path children move above and below their cached start positions.
	/// </summary>
	public float _BounceAmplitude = .075f;

	public float _BounceSpeedShowing = 2.0f;
	public float _BounceSpeedHiding = 20.0f;

	/// <summary>
	/// ShowMacka rescales the timer between these two durations, so reversing midway keeps the same
	/// fraction of progress.
	/// </summary>
	public float _ShowTime = 2.0f;
	public float _HideTime = .2f;
	/// <summary>
	/// Maps the elapsed fraction to a path position; hiding evaluates it too, so the same curve is
	/// replayed backwards at hide speed.
	/// </summary>
	public AnimationCurve _ShowTimeCurve;

	public AnimationCurve _ShapeCurve;
	
	public RNS _Path;
	
	/// <summary>
	/// Path parameter step between cross-sections, 1 / _KonarLiczbaQuadow, e.g. 6 quads give about
	/// 0.167.
	/// </summary>
	private float m_fDeltaSpline = 1.0f;
	private Vector3 m_vStartPos;
	private Transform m_COTransform;
	
	/// <summary>
	/// Counts up toward _ShowTime while showing and down to 0 while hiding; its scale depends on
	/// the direction.
	/// </summary>
	private float m_fTimer = 0.0f;
	private float m_fCurrentAplitude = 0.0f;
	private float m_fDeltaAmplitude = 0.0f;
	private float m_fCurrentHeight = 0.0f;
	
	private float m_fBounceSpeed = 0.0f;
	
	/// <summary>
	/// Starts hidden, matching the component being disabled at the end of Start.
	/// </summary>
	private EState m_eState = EState.HIDE;

	/// <summary>
	/// Bob offsets are added to these cached world positions rather than to the current ones, so
	/// the motion never drifts.
	/// </summary>
	private List<Vector3> m_vPathPos = new List<Vector3>();
	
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
	
	private int m_nActiveQuad;
	private float m_fCurrentSplinePos;
	private Vector3 m_vCurrentPos;
	private Vector3 m_vLineWidth;
	/// <summary>
	/// Advances only in frames that call UpdateWaving, so the wave pauses while hidden or hiding.
	/// </summary>
	private float m_fSinTimer;
	
	private enum EState
	{ //kolejnosc w ktorej sprawdzam botton
		HIDE = 0,
		SHOWING = 1,
		ACTIVE = 2,
		HIDING = 3
	}
	
	
	// Use this for initialization
	private void Start()
	{
		for (int i = 0; i < _Path.transform.childCount; ++i)
		{
			m_vPathPos.Add(_Path.transform.GetChild(i).position);
		}
		
		// Phase step per child: 8π spread over the children gives four full sine cycles along the
		// path, e.g. 16 children → π/2 per child.
		m_fDeltaAmplitude = 8.0f * Mathf.PI / _Path.transform.childCount;
		
		m_vLineWidth = new Vector3(0.0f, _KonarSzerokosc, 0.0f);
		
		m_vStartPos = _Path.GetPosition(0.0f);
		
		m_fDeltaSpline = 1.0f / _KonarLiczbaQuadow;
		
		m_COTransform = transform;
		
		m_fQuadHeight = _Path.MaxDistance / _KonarLiczbaQuadow;
		
		// Two vertices per section and one section more than there are quads, e.g. 6 quads → 14
		// vertices.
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
			
			// Quad i joins sections i and i+1 (vertices 2i to 2i+3) with triangles (2i+2, 2i+1,
			// 2i) and (2i+1, 2i+2, 2i+3); e.g. quad 1 uses vertices 2 to 5.
			m_tTriangles[nTringleIndex] = nVertexIndex + 2;
			m_tTriangles[nTringleIndex + 1] = nVertexIndex + 1;
			m_tTriangles[nTringleIndex + 2] = nVertexIndex;
			
			m_tTriangles[nTringleIndex + 3] = nVertexIndex + 1;
			m_tTriangles[nTringleIndex + 4] = nVertexIndex + 2;
			m_tTriangles[nTringleIndex + 5] = nVertexIndex + 3;
		}
		
		InitUV(0);
		
		// The vertex array is still all zero here; UpdateVertex2 at the end of Start fills it.
		m_COMesh.vertices = m_tVertices;
		m_COMesh.normals = m_tNormals;
		m_COMesh.uv = m_tUVs;
		m_COMesh.colors = m_tColor;
		m_COMesh.subMeshCount = 1;
		
		m_COMesh.SetTriangles(m_tTriangles, 0);
		
		m_COMesh.RecalculateBounds();
		
		m_COMeshFilter.mesh = m_COMesh;
		
		// The two direct calls below still run once, laying the strip along the path with texture
		// offset −1 (path position 0) before it is first shown.
		enabled = false;
	
		UpdateVertex2();
		UpdateOffset();
	}
	
	public bool ShowMacka
	{
		get
		{
			if (EState.HIDE == m_eState ||
			    EState.HIDING == m_eState)
				return false;
			
			return true;
		}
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
					
					// Converts hide progress into show progress: a hide timer of 0.1 out of 0.2 s
					// becomes 2 × 0.1 / 0.2 = 1.0 s of a 2 s show. From HIDE the timer is 0, so
					// showing starts from the beginning.
					m_fTimer = _ShowTime * (m_fTimer / _HideTime);
				}
			}
			else
			{
				// Requests repeating the current direction are ignored, so the timer is only
				// rescaled on a real change.
				if (EState.ACTIVE == m_eState ||
				    EState.SHOWING == m_eState)
				{
					m_eState = EState.HIDING;
					enabled = true;
					m_fBounceSpeed = _BounceSpeedHiding;
					
					// Inverse conversion: 1.5 s into a 2 s show becomes 0.2 × 1.5 / 2 = 0.15 s,
					// and hiding counts down from there.
					m_fTimer = _HideTime * (m_fTimer / _ShowTime);
				}
			}
		}
	}
	
	// Update is called once per frame
	private void Update ()
	{
		// Only SHOWING and ACTIVE rebuild vertices; while hiding, the ribbon keeps its last shape
		// and only the texture offset slides back.
		switch(m_eState)
		{
			case EState.HIDE:
			{
				enabled = false;
				break;
			}
			case EState.SHOWING:
			{
				UpdateWaving();
				UpdateShowing();
				UpdateVertex2();
				UpdateOffset();
				
				break;
			}
			case EState.ACTIVE:
			{
				// The position stays at 1 here, so the offset left by the last showing frame
				// remains correct and is not reapplied.
				UpdateWaving();
				UpdateVertex2();
				break;
			}
			case EState.HIDING:
			{
				UpdateHiding();
				UpdateOffset();
				break;
			}
		}
	}
	
	public void UpdateShowing()
	{
		m_fTimer += Time.deltaTime;
		
		if (m_fTimer < _ShowTime)
		{
			// Position comes from the curve rather than straight from time, so a curve value at 1
			// other than 1 jumps to 1.0 in the frame that reaches _ShowTime.
			m_fCurrentSplinePos = _ShowTimeCurve.Evaluate(m_fTimer / _ShowTime);
			m_vCurrentPos = _Path.GetPosition(m_fCurrentSplinePos);
		}
		else
		{
			// Clamping keeps the ShowMacka conversion within 0.._HideTime when hiding starts from
			// ACTIVE.
			m_fTimer = _ShowTime;
			m_fCurrentSplinePos = 1.0f;
			m_vCurrentPos = _Path.GetPosition(m_fCurrentSplinePos);
			
			m_eState = EState.ACTIVE;
		}
		
		// Quad the position falls in, e.g. position 0.6 with 6 quads → 3.6 → quad 3; at 1.0 it
		// equals the quad count.
		m_nActiveQuad = (int)(m_fCurrentSplinePos / m_fDeltaSpline);
	}
	
	public void UpdateHiding()
	{
		// ShowMacka rescaled the timer onto 0.._HideTime, so timer / _HideTime runs the show curve
		// back from the current fraction to 0.
		if (m_fTimer > 0.0f)
		{
			m_fTimer -= Time.deltaTime;
			
			if(m_fTimer <= 0.0f)
			{
				// The last counting frame evaluates the curve at exactly 0; the switch to HIDE
				// happens on the following frame.
				m_fTimer = 0.0f; 
			}
			
			m_fCurrentSplinePos = _ShowTimeCurve.Evaluate (m_fTimer / _HideTime);
			m_vCurrentPos = _Path.GetPosition(m_fCurrentSplinePos);
		}
		else
		{
			m_fCurrentSplinePos = 0.0f;
			m_vCurrentPos = _Path.GetPosition(m_fCurrentSplinePos);
			
			m_eState = EState.HIDE;
			enabled = false;
		}
		
		m_nActiveQuad = (int)(m_fCurrentSplinePos / m_fDeltaSpline);
		
	}
	private void UpdateWaving()
	{
		m_fSinTimer += Time.deltaTime;
		
		// Steps back from the last child by two and stops above index 0, so child 0 never moves: 7
		// children → 6, 4, 2; 8 children → 7, 5, 3, 1.
		for (int i = _Path.transform.childCount-1; i >= 1; i -= 2)
		{
			_Path.transform.GetChild(i).transform.position = m_vPathPos[i] + Vector3.up * Mathf.Sin(m_fSinTimer + m_fDeltaAmplitude * i) * _BounceAmplitude;
		}
		
		// Runs after the children move and before UpdateVertex2 samples the path in the same
		// frame.
		_Path.Init();
	}
	
	private void InitUV(int startIndex)
	{
		float deltaUV = 1.0f / _KonarLiczbaQuadow;
		
		int index = startIndex;
		
		// Pair k ends with u = 1 − k/n on both vertices, v = 0 on the first and 1 on the second;
		// each iteration also writes the next pair, which the following one overwrites with equal
		// values. E.g. 6 quads: pair 3 gets u = 0.5.
		for(int i = 0; i < _KonarLiczbaQuadow; ++i)
		{
			index = startIndex + i * 2;
			
			m_tUVs[index].x = 1.0f - i * deltaUV;
			m_tUVs[index + 1].y = 1.0f;
			m_tUVs[index + 1].x = m_tUVs[index].x;
			
			m_tUVs[index + 2].x = m_tUVs[index + 1].x - deltaUV;
			m_tUVs[index + 3].y = 1.0f;
			m_tUVs[index + 3].x = m_tUVs[index + 2].x;
		}
	}
	
	private void UpdateOffset()
	{
		// Pair k samples u = position − k/n, so the texture's u = 0 edge sits at the section the
		// position has reached (position 0.5, 6 quads → pair 3); at position 1 the texture is
		// unshifted.
		gameObject.renderer.material.SetTextureOffset ("_MainTex", new Vector2(-1.0f + m_fCurrentSplinePos , 0.0f));
		
	}
	
	private void UpdateVertex2()
	{
		Vector3 v;
		Vector3 vPos;
		Vector3 vCross;
		
		// Vertices are world path points minus only the object's world position; the transform's
		// rotation and scale still apply when rendering.
		Vector3 vPlatformPos = m_COTransform.position;
		
		int nIndex = 0;
		int nVeterticesActiveIndex = nIndex;
		
		v = _Path.GetPosition(0.0f);
		
		// Tangent at the base by a forward difference of 0.001; crossing it with world forward
		// gives a sideways direction in the XY plane, normalized and scaled to the half-width.
		vPos = _Path.GetPosition(0.0f + 0.001f) - v;
		vCross = Vector3.Cross(vPos, Vector3.forward);
		vCross.Normalize();
		
		m_vLineWidth = vCross * _KonarSzerokosc;
		
		m_tVertices[nVeterticesActiveIndex] = _Path.GetPosition(0.0f) - m_vLineWidth - vPlatformPos;
		m_tVertices[nVeterticesActiveIndex + 1] = _Path.GetPosition(0.0f) + m_vLineWidth - vPlatformPos;
		
		// Section i+1 sits at parameter (i+1)/n, e.g. 1/6, 2/6 … 1 for 6 quads, and fills slots
		// 2i+2 and 2i+3.
		for(int i = 0; i < _KonarLiczbaQuadow; ++i)
		{
			nVeterticesActiveIndex = nIndex + i * 2;
			
			//worldPos
			v = _Path.GetPosition(m_fDeltaSpline * (i + 1));
			// A backward difference here keeps the last section's samples at parameter 1 and 0.999
			// instead of past 1.
			vPos = v - _Path.GetPosition(m_fDeltaSpline * (i + 1) - 0.001f);
			vCross = Vector3.Cross(vPos, Vector3.forward);
			vCross.Normalize();
			
			m_vLineWidth = vCross * _KonarSzerokosc;
			
			//localpos
			v -= vPlatformPos;
			
			m_tVertices[nVeterticesActiveIndex + 2] = v - m_vLineWidth;
			m_tVertices[nVeterticesActiveIndex + 3] = v + m_vLineWidth;
		}
		
		m_COMesh.vertices = m_tVertices;
		m_COMesh.RecalculateBounds();
	
	}
	
	/// <summary>
	/// Collapses every section onto the path start, each pair spread by the width vector from the
	/// latest UpdateVertex2 section; it writes only the array, not the mesh.
	/// </summary>
	public void RestartPos()
	{
		int nIndex = 0;
		int nVeterticesActiveIndex = nIndex;
		
		Vector3 v2 = m_vStartPos + m_vLineWidth;
		Vector3 v1 = m_vStartPos - m_vLineWidth;
		
		m_tVertices[nVeterticesActiveIndex + 0] = v1;
		m_tVertices[nVeterticesActiveIndex + 1] = v2;
		
		for(int i = 0; i < _KonarLiczbaQuadow; ++i)
		{
			nVeterticesActiveIndex = nIndex + i * 2;
			
			m_tVertices[nVeterticesActiveIndex + 2] = v1;
			m_tVertices[nVeterticesActiveIndex + 3] = v2;
		}
	}
	
	private void UpdateVertex()
	{
		Vector3 MaxHeight = new Vector3(0.0f, m_fCurrentHeight, 0.0f);
		
		Vector3 leftVec = Vector3.left * _KonarSzerokosc;
		
		Vector3 p1 = leftVec;
		Vector3 p2 = -leftVec;
		
		InitGalaz(0, p1, p2, MaxHeight, leftVec, 0, 0.2f);
	}
	
	/// <summary>
	/// Each centre is the previous pair's midpoint plus nextVect, and the half-width is leftVec
	/// scaled by _ShapeCurve at 1 − (i+1)/n, so the last section uses the curve at 0. After every
	/// section both vectors turn about Z by the current angle, which grows by fSpeed per step: 10°
	/// with 0.2 gives 10°, 12°, 14.4°, adding up to a curl.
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
	}
}
