using UnityEngine;

/// <summary>
/// Builds two quads from the origin down by Wymiary.y: a full-width background, and a foreground
/// Wymiary.x * Value wide drawn over it.
/// </summary>
[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
[AddComponentMenu ("Scripts/GUI/MyProgressBar")]
public class MyProgressBar : MonoBehaviour {
	
	const int m_nNumVertices = 8;
	
	public Vector2 Wymiary = new Vector2();
	
	public float Value = 1.0f;
	
	private Vector3[] newVertices;
    private Vector3[] newNormals;
    private int[] newTriangles;
	
    // UV
    private Vector2[] newUVs;
	
	private Mesh mesh;
	
	private float org_pos = 0.0f;
	
	
	private Vector2 UvStart = new Vector2();
	private Vector2 UvEnd = new Vector2();
	
	private float m_fPrevValue;
	
	void Awake()
	{
		m_fPrevValue = Value;
		
		//start uvs of the top
		UvStart.x = 0.0f;
		UvStart.y = 0.5f;
		
		//end uvs of the top
		UvEnd.x = 1.0f;
		UvEnd.y = 1.0f;
		
		Build();
	}
	
	void Update()
	{
		// Exact float comparison, so any change at all rebuilds the mesh.
		if(Value != m_fPrevValue)
		{
			m_fPrevValue = Value;
			Build();	
		}
	}
	
	void Build()
	{
		// The clamp writes back into Value after m_fPrevValue was taken, so an out-of-range Value
		// such as 1.5 causes one extra rebuild on the next frame.
		Value = Mathf.Clamp(Value, 0.0f, 1.0f);
		
		//Bogin VERTICES
		newVertices = new Vector3[m_nNumVertices];
		newNormals = new Vector3[m_nNumVertices];
		newUVs = new Vector2[m_nNumVertices];
		// 12 indices: two quads of two triangles, three indices each.
		newTriangles = new int[m_nNumVertices+ 4];
		
		// Vertex 1 
		newVertices[0] = new Vector3( 0.0f, 0.0f, 0.0f );
		// Vertex 2
		newVertices[1] = new Vector3( Wymiary.x, 0.0f, 0.0f );
		// Vertex 3
		newVertices[2] = new Vector3(Wymiary.x, -Wymiary.y, 0.0f);
		// Vertex 4
		newVertices[3] = new Vector3(0.0f, -Wymiary.y, 0.0f);
		
		// Vertex 1 
		newVertices[4] = new Vector3( 0.0f, 0.0f, 0.0f );
		// Vertex 2
		newVertices[5] = new Vector3( Wymiary.x*Value, 0.0f, 0.0f );
		// Vertex 3
		newVertices[6] = new Vector3(Wymiary.x*Value, -Wymiary.y, 0.0f);
		// Vertex 4
		newVertices[7] = new Vector3(0.0f, -Wymiary.y, 0.0f);
		
		// END VERTICES
		
		// BEGIN UVS
		
		// I will map all vertices to create a front face with the texture.
		// This is the front face ( from its perspective )
		// Simple as it gets sir.
		
		// Create 4 new Vector2's holding UV coordinates. One for every vertex.
		newUVs[0] = new Vector2(0.0f, 1.0f);
		newUVs[1] = new Vector2(1.0f, 1.0f);
		// The background samples the upper half of the texture (v 0.5 to 1).
		newUVs[2] = new Vector2(1.0f, 0.5f);
		newUVs[3] = new Vector2(0.0f, 0.5f);
		
		// Create 4 new Vector2's holding UV coordinates. One for every vertex.
		newUVs[4] = new Vector2(UvStart.x, 1.0f-UvStart.y);
		newUVs[5] = new Vector2(UvEnd.x, 1.0f-UvStart.y);
		newUVs[6] = new Vector2(UvEnd.x, 1.0f-UvEnd.y);
		newUVs[7] = new Vector2(UvStart.x, 1.0f-UvEnd.y);
		
		// END UVS
		
		//Begin TRIANGLES
		
		// Our triangles.
		// Triangle 1
		newTriangles[0] = 0;
		newTriangles[1] = 1;
		newTriangles[2] = 3;
		
		// Triangle 2
		newTriangles[3] = 1;
		newTriangles[4] = 2;
		newTriangles[5] = 3;
		
		// Triangle 1
		newTriangles[6] = 4;
		newTriangles[7] = 5;
		newTriangles[8] = 7;
		
		// Triangle 2
		newTriangles[9]  = 5;
		newTriangles[10] = 6;
		newTriangles[11] = 7;
		
		//END TRIANGLES
		
		if(!mesh)
		{
			// What is a mesh exactly? It's just a list of vertices and triangles. That's it.
			// Every mesh has to have a list of vertices ( newVertices ) and triangles ( newTriangles ).
			mesh = new Mesh();
			// Set mesh variable to a new empty mesh.
			GetComponent<MeshFilter>().mesh = mesh;
			//and give us a reference to it in the MeshFilter component.
		}
			
		// Reset current mesh.
		mesh.Clear();

		// Declare properties of our quad here.
		mesh.vertices  = newVertices;
		// Every normal is left at zero.
		mesh.normals   = newNormals;
		mesh.uv        = newUVs;
		mesh.subMeshCount = 1;

		// set the triangles for our mesh to our list of triangles, which is 
		// properly winded ( in our case clockwise ). This is important because if lighting 
		// is on and triangles are not properly winded it wont get lit correctly.
		mesh.SetTriangles(newTriangles,0);
			
		mesh.RecalculateBounds();
	}
	
	void OnDrawGizmos()
	{
		// Rebuilds on every gizmo redraw, so size and Value edits show in the editor without
		// playing.
		Build();	
	}
}
