/*
 * Builds a flat ribbon mesh of stacked quads and bends it every frame. Awake sizes the vertex
 * arrays, writes the triangle indices and UVs once, and hands the mesh to the MeshFilter. Update
 * then calls InitGalaz, which rebuilds only the vertex positions: it walks up from a base pair,
 * narrows each row by _AnimationCurve and turns each step by a time-driven angle. Awake must run
 * before Update, because InitGalaz writes into the arrays and mesh that Awake creates.
 */
using UnityEngine;

[RequireComponent (typeof(MeshFilter))]
[RequireComponent (typeof(MeshRenderer))]
public class Macka : MonoBehaviour {

	public float 					_KonarSzerokosc = 2.0f;
	public float 					_KonarWysokosc = 4.0f;//jeden twist
	public int 						_KonarLiczbaQuadow = 6; //na jeden twist
	
	public AnimationCurve 			_AnimationCurve;
	
	
	private MeshFilter				m_COMeshFilter;	
	private Vector3[]				m_tVertices;
	private Color[]					m_tColor;
	private Vector3[]				m_tNormals;
	private int[]					m_tTriangles;
	private Vector2[]				m_tUVs;
	private Mesh					m_COMesh;


	private float 					m_fQuadHeight; //wysokosc jednego quada
	private int						m_nNumVerticesPerBranch;
	
	
	void Awake()
	{
		// With the defaults, 4 / 6 gives about 0.667 per quad.
		m_fQuadHeight = _KonarWysokosc/_KonarLiczbaQuadow;
		// Two base vertices plus one left/right pair per quad, so 6 quads give 14 vertices. Even
		// indices are the left vertices and odd indices the right.
		m_nNumVerticesPerBranch = 2 + 2*_KonarLiczbaQuadow;
		
	    m_COMeshFilter = GetComponent<MeshFilter>();
	    m_COMesh = new Mesh();
		
		m_tVertices = new Vector3[ m_nNumVerticesPerBranch ];
		m_tNormals = new Vector3[ m_nNumVerticesPerBranch ];
		m_tColor = new Color[ m_nNumVerticesPerBranch ];
		m_tUVs = new Vector2[ m_nNumVerticesPerBranch ];

		int nNumTrngs = _KonarLiczbaQuadow*1;
		// Each quad is two triangles of three indices, so 6 quads give 36 indices.
		m_tTriangles = new int[ nNumTrngs * 6 ];
		
		int nTrngIndex = 0;
		int nPoint = 0;

//		  2 ---- 3 -- 4
//		  |      |    |
//       1------0----5
		
		for (int a=0; a<_KonarLiczbaQuadow; ++a)
		{
			// Quad a joins vertex pair a (indices 2a, 2a+1) to pair a+1 (indices 2a+2, 2a+3).
			nTrngIndex = 6 * a;
			nPoint = 2 * a;
			m_tTriangles[nTrngIndex+ 0] = nPoint + 2;
			m_tTriangles[nTrngIndex+ 1] = nPoint + 1;
			m_tTriangles[nTrngIndex+ 2] = nPoint ;

			m_tTriangles[nTrngIndex+ 3] = nPoint + 1;
			m_tTriangles[nTrngIndex+ 4] = nPoint + 2;
			m_tTriangles[nTrngIndex+ 5] = nPoint + 3;		
		}
		
		
		InitUV( 0 );
		
		
		// Vertices are assigned before SetTriangles because Unity rejects triangle indices beyond
		// the vertex count. All positions are still zero until the first Update, and normals and
		// colours stay zeroed.
		m_COMesh.vertices = m_tVertices;
		m_COMesh.normals = m_tNormals;
		m_COMesh.uv = m_tUVs;
		m_COMesh.colors = m_tColor;
		m_COMesh.subMeshCount = 1;
		m_COMesh.SetTriangles( m_tTriangles, 0 );
		
		
		m_COMesh.RecalculateBounds();
		m_COMeshFilter.mesh = m_COMesh;
	}
	
	void Start () 
	{
                 
	}
	
	// Update is called once per frame
	void Update () 
	{
		Vector3 nextQuadVect = new Vector3(0.0f, m_fQuadHeight, 0.0f );
		Vector3 quadLeftVec = Vector3.left * _KonarSzerokosc;
		Vector3 startingLeft = quadLeftVec;
		Vector3 startingRight = -quadLeftVec;
		
		// The base pair sits at x = -2 and x = 2 with the default width. Each following row rises
		// by one quad height and turns a further 20% more than the row before.
		InitGalaz( 0, startingLeft, startingRight, nextQuadVect, quadLeftVec, 0, 0.2f );
	}
	
	
	void InitUV( int startIndex )
	{
		//wysokosc jednego chwyta 
		float v = 4.0f / _KonarLiczbaQuadow;
		
		int nPoint = startIndex;
		for (int a=0; a<_KonarLiczbaQuadow; ++a)
		{
			nPoint = startIndex + a * 2;
			// Left vertices keep U = 0 and right vertices get U = 1. Iteration a+1 rewrites row
			// a+1 with the same V that iteration a gave it.
			m_tUVs[nPoint].y = a * v;
			m_tUVs[nPoint+1].x = 1.0f;
			m_tUVs[nPoint+1].y = m_tUVs[nPoint].y;
			m_tUVs[nPoint+2].y = m_tUVs[nPoint+1].y + v;			
			m_tUVs[nPoint+3].x = 1.0f;
			m_tUVs[nPoint+3].y = m_tUVs[nPoint+2].y;
		}
	}
	
	

	
	void InitGalaz( int nStartIndex, Vector3 p1, Vector3 p2, Vector3 nextVect, Vector3 leftVec, int nGalazIndex, float fSpeed )
	{
	  // Swings between -45 and 45 degrees over time.
	  float rotAngle = Mathf.Sin( Time.time ) * 45.0f;
		
	  int nIndex = nStartIndex;	
		
	  Vector3 vNewP1;
	  
	  float t = 0.0f;
		
	  m_tVertices[nIndex] = p1;
	  m_tVertices[nIndex+1] = p2;
		
		
		//przesuwanie sie kolejnych quadow
		for (int i=0; i<_KonarLiczbaQuadow; ++i)
		{			
			nIndex = nStartIndex + i * 2;
			// t runs 1/N … 1, so rows sample the curve from (N-1)/N down to 0 at the top. The base
			// pair is not scaled.
			t += 1.0f / _KonarLiczbaQuadow;		
			
			//przesuwanie sie quadow do gory 		
			vNewP1 = (p1 + p2) * 0.5f + nextVect;
							
			//przesuwanie quadow w prawo i lewo (filetki)
			m_tVertices[nIndex+2] = vNewP1 +  leftVec * _AnimationCurve.Evaluate( 1.0f-t );				
			m_tVertices[nIndex+3] = vNewP1 -  leftVec * _AnimationCurve.Evaluate( 1.0f-t );

			
			p1 = m_tVertices[nIndex + 2];
			p2 = m_tVertices[nIndex + 3];				
			
			//przesuwanie galezi (rotacja)
			nextVect = Quaternion.Euler( 0.0f, 0.0f, rotAngle ) * nextVect ;			
			leftVec = Quaternion.Euler(0.0f, 0.0f, rotAngle ) * leftVec;
			
			// The angle grows by a factor of (1 + fSpeed) per row: for example 45, 54, 64.8 with
			// 0.2.
			rotAngle += rotAngle * fSpeed;
		}

		m_COMesh.vertices = m_tVertices;	
		// Bounds follow the bent shape so that culling stays correct.
		m_COMesh.RecalculateBounds();
	}
}
