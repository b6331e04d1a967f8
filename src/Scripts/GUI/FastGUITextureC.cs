/*
 * Builds a one-quad mesh from inspector fields, so a GUI sprite can be placed, sized, given a
 * texture region and tinted. Build allocates the vertex, normal, colour, UV and index arrays and
 * creates the mesh once, giving it to the MeshFilter. It then fills positions through UpdateSize
 * and UVs through UpdateUVs. Those two methods and UpdateColor write into the arrays and mesh that
 * Build made, so Build must run first; Awake calls it, and OnDrawGizmos rebuilds the quad in the
 * editor when not playing.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/FastGUITextureC")]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class FastGUITextureC : MonoBehaviour
{
	public enum eZaczepienie
	{
		LewyGorny,PrawyGorny,LewyDolny,PrawyDolny,Center,
	}
	
	public Vector2 UvStart= new Vector2();
	public Vector2 UvEnd= new Vector2();
	public eZaczepienie Zaczepienie;
	
	public Vector2 Pozycja = new Vector2();
	public Vector2 Wymiary = new Vector2();
	
	Vector3[] newVertices;
	Color[] newColor;
	Vector3[] newNormals;
	int[] newTriangles;
	Vector2[] newUVs;
	
	Mesh mesh;
	
	float org_pos;
	
	void Awake()
	{
		Build();
	}
	
	public void Build()
	{		
		newVertices = new Vector3[4];
		newNormals = new Vector3[4];
		newColor = new Color[] 
		{new Color(1,1,1,1), new Color(1,1,1,1), new Color(1,1,1,1)
		    , new Color(1,1,1,1)};
		
		newUVs = new Vector2[4];
		// The two triangles 0-1-3 and 1-2-3 together cover the quad. Its corners run from the
		// top-left to the right, then down, then back left.
		newTriangles = new int[6];
		
		newTriangles[0] = 0;
		newTriangles[1] = 1;
		newTriangles[2] = 3;
		
		newTriangles[3] = 1;
		newTriangles[4] = 2;
		newTriangles[5] = 3;

		if(!mesh)
    	{
		    mesh = new Mesh();
		   	GetComponent<MeshFilter>().mesh = mesh;
		}
		
		// Clear drops the previous mesh data so that a rebuild assigns its arrays to an empty
		// mesh.
		mesh.Clear();

		UpdateSize();

		mesh.normals = newNormals;
		mesh.colors = newColor;

		UpdateUVs();
		
		// Set up game object with mesh;
		mesh.subMeshCount =1;
		mesh.SetTriangles(newTriangles, 0);
		
		mesh.RecalculateBounds();
	}

	public void UpdateUVs()
	{
		// V is flipped, so UvStart and UvEnd count from the top of the texture. For example,
		// UvStart.y 0.5 and UvEnd.y 0.6875 become v 0.5 and 0.3125.
		newUVs[0] = new Vector2(UvStart.x, 1-UvStart.y);
		newUVs[1] = new Vector2(UvEnd.x, 1-UvStart.y);
		newUVs[2] = new Vector2(UvEnd.x, 1-UvEnd.y);
		newUVs[3] = new Vector2(UvStart.x, 1-UvEnd.y);
		
		mesh.uv = newUVs;
	}
	
	public void UpdateSize()
	{
		// The quad extends right by Wymiary.x and down by Wymiary.y from its first corner. With no
		// shift, Pozycja is therefore its top-left corner.
		newVertices[0] = new Vector3(0,0,0);
		newVertices[1] = new Vector3(Wymiary.x,0,0);
		newVertices[2] = new Vector3(Wymiary.x,-Wymiary.y,0);
		newVertices[3] = new Vector3(0,-Wymiary.y,0);
		
		Vector2 off = Pozycja;
		// Each case shifts the quad so that Pozycja lands on the chosen anchor, and LewyGorny has
		// no case, so it adds no shift. For Center with Wymiary (100,40) at Pozycja (0,0), the
		// offset is (-50,20) and the corners span (-50,20) to (50,-20).
		switch(Zaczepienie)
		{
			case eZaczepienie.Center	: off.x-= Wymiary.x/2; off.y+= Wymiary.y/2; break;
			case eZaczepienie.PrawyGorny	: off.x-= Wymiary.x; break;
			case eZaczepienie.LewyDolny	: off.y+= Wymiary.y; break;
			case eZaczepienie.PrawyDolny	: off.x-= Wymiary.x; off.y+= Wymiary.y; break;
		}
		
		newVertices[0].x+= off.x;
		newVertices[0].y+= off.y;
		
		newVertices[1].x+= off.x;
		newVertices[1].y+= off.y;
		
		newVertices[2].x+= off.x;
		newVertices[2].y+= off.y;
		
		newVertices[3].x+= off.x;
		newVertices[3].y+= off.y;
         
		mesh.vertices = newVertices;
	}
	
	public void UpdateColor(Color coColor)
	{
		// All four corners get the same colour, so the tint is flat across the quad.
		for(int iI = 0; iI < 4; ++iI)
		{
			newColor[iI] = coColor;
		}
		mesh.colors = newColor;
	}

	void OnDrawGizmos()
	{
		if(!Application.isPlaying)
		{
			Build();
		}
	}
}
