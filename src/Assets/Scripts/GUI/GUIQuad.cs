/*
 * Builds a one-quad mesh of size Wymiary at Pozycja, with the anchor point chosen by Zaczepienie,
 * textured with the UV rectangle from UvStart to UvEnd. Build fills the vertex, UV and triangle
 * arrays, creates a Mesh and hands it to the MeshFilter the first time, then replaces the mesh
 * data on each later call.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/GUIQuad")]

public class GUIQuad : MonoBehaviour
{
    public enum eZaczepienie
    {
        LewyGorny,
        PrawyGorny,
        LewyDolny,
        PrawyDolny,
        Center
    }
    ;

    public Vector2 UvStart;
    public Vector2 UvEnd;

    public eZaczepienie Zaczepienie;
    public Vector2 Pozycja;
    public Vector2 Wymiary;
    private Vector3[] newVertices = new Vector3[4];
    private float org_pos;
    private int[] newTriangles;
    private Vector2[] newUVs;
    private Mesh mesh;

    private void Start()
    {
    }

    private void Build()
    {
        newUVs = new Vector2[4];
        newTriangles = new int[6];

        // The quad starts with its top-left corner at the origin and extends right by Wymiary.x
        // and down by Wymiary.y.
        newVertices[0].x = 0;
        newVertices[0].y = 0;
        newVertices[0].z = 0;

        newVertices[1].x = Wymiary.x;
        newVertices[1].y = 0;
        newVertices[1].z = 0;

        newVertices[2].x = Wymiary.x;
        newVertices[2].y = -Wymiary.y;
        newVertices[2].z = 0;

        newVertices[3].x = 0;
        newVertices[3].y = -Wymiary.y;
        newVertices[3].z = 0;

        Vector2 vPozycja = Pozycja;

        // The shifts move the chosen anchor onto Pozycja; with no match, as for LewyGorny, Pozycja
        // is the top-left corner. Center with Wymiary (100, 40) and Pozycja (0, 0) gives a corner
        // at (-50, 20), so the quad spans -50..50 and -20..20.
        if (Zaczepienie == eZaczepienie.Center)
        {
            vPozycja.x -= Wymiary.x / 2f;
            vPozycja.y += Wymiary.y / 2f;
        }

        if (Zaczepienie == eZaczepienie.PrawyGorny)
        {
            vPozycja.x -= Wymiary.x;
        }

        if (Zaczepienie == eZaczepienie.LewyDolny)
        {
            vPozycja.y += Wymiary.y;
        }

        if (Zaczepienie == eZaczepienie.PrawyDolny)
        {
            vPozycja.x -= Wymiary.x;
            vPozycja.y += Wymiary.y;
        }

        // Umieszczanie quadu w okreslonym miejscu
        newVertices[0].x = newVertices[0].x + vPozycja.x;
        newVertices[0].y = newVertices[0].y + vPozycja.y;
        newVertices[1].x = newVertices[1].x + vPozycja.x;
        newVertices[1].y = newVertices[1].y + vPozycja.y;
        newVertices[2].x = newVertices[2].x + vPozycja.x;
        newVertices[2].y = newVertices[2].y + vPozycja.y;
        newVertices[3].x = newVertices[3].x + vPozycja.x;
        newVertices[3].y = newVertices[3].y + vPozycja.y;

        //UV

        // flip y for UV coords.
        newUVs[0].x = UvStart.x;
        // UvStart.y counts from the top of the texture, so UvStart (0, 0) maps vertex 0 to the
        // texture's top-left.
        newUVs[0].y = 1 - UvStart.y;

        newUVs[1].x = UvEnd.x;
        newUVs[1].y = 1 - UvStart.y;

        newUVs[2].x = UvEnd.x;
        newUVs[2].y = 1- UvEnd.y;

        newUVs[3].x = UvStart.x;
        newUVs[3].y = 1 - UvEnd.y;

        // make two triangles with verts
        newTriangles[0] = 0;
        newTriangles[1] = 1;
        newTriangles[2] = 3;

        newTriangles[3] = 1;
        newTriangles[4] = 2;
        newTriangles[5] = 3;

        if (!mesh)
        {
            mesh = new Mesh();
            GetComponent<MeshFilter>().mesh = mesh;
        }

        // Clear comes first so the new arrays can replace whatever the mesh held, and the
        // triangles, which index vertices 0 to 3, are set only after those vertices exist.
        mesh.Clear();
        mesh.vertices = newVertices;
        mesh.uv = newUVs;
        mesh.subMeshCount = 1;

        mesh.SetTriangles(newTriangles, 0);

        mesh.RecalculateBounds();
    }
}
