/*
 * Draws many textured quads as one dynamic mesh, rebuilt each frame from the calls made during
 * that frame. Awake builds fixed-size vertex, UV, colour and triangle pools for SpritesNumber + 10
 * quads, works out each sprite's four atlas UVs and an anchored unit quad in the XZ plane, and
 * registers the static instance. Callers add quads through drawSprite or a DrawSprite variant;
 * each writes four vertices at the current queue slot and advances queue_sprite_id. LateUpdate
 * then parks unused slots far away, uploads the arrays to the mesh and resets the queue for the
 * next frame.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[AddComponentMenu("Scripts/Managers/BulletsSpriteManager")]

public class BulletsSpriteManager : MonoBehaviour
{
    [System.Serializable]
    public class Sprite
    {
        public Vector2 UvStart = new Vector2(0.0f, 0.0f);
        public Vector2 UvSize = new Vector2(0.0f, 0.0f);
        private Vector2[] baseUVs;

        public void Init()
        {
            baseUVs = new Vector2[4];
            // V is flipped. For example, UvStart (0.25, 0) with UvSize (0.25, 0.5) gives corners
            // (0.25,1), (0.5,1), (0.5,0.5) and (0.25,0.5), in the same order as baseVertices.
            baseUVs[0] = new Vector2(UvStart.x, 1 - UvStart.y);
            baseUVs[1] = new Vector2(UvStart.x + UvSize.x, 1 - UvStart.y);
            baseUVs[2] = new Vector2(UvStart.x + UvSize.x, 1 - (UvStart.y + UvSize.y));
            baseUVs[3] = new Vector2(UvStart.x, 1 - (UvStart.y + UvSize.y));
        }

        public Vector2 GetUV(int index)
        {
            return baseUVs[index];
        }
    }

    /// <summary>
    /// Callers must queue at most SpritesNumber + 10 quads per frame, which is the size of every
    /// pool array.
    /// </summary>
    public int SpritesNumber = 1;

    public enum eZaczepienie
    {
        LewyGorny,
        PrawyGorny,
        LewyDolny,
        PrawyDolny,
        Center
    }

    public eZaczepienie Zaczepienie;
    public Sprite[] sprajty;
    
    private Vector3[] baseVertices;
    private Vector3[] newVertices;
    private Vector3[] newNormals;
    private Color[] newColors;
    private int[] newTriangles;
    private Vector2[] newUVs;
    private Mesh mesh;
    private float org_pos;

    private int queue_sprite_id = 0;

    public static BulletsSpriteManager instance;


    private Quaternion rotation = new Quaternion();

    /// <summary>
    /// Parking spot for unused quads, 115 units along x.
    /// </summary>
    private Vector3 m_vCleanPos = new Vector3(115.0f,0.0f,0.0f);
    private int MaxSpriteUsed;
    /// <summary>
    /// Number of slots written in the last frame; clearQueue uses it to park slots left over from
    /// that frame.
    /// </summary>
    private int m_nLastNumQueue;

    // Use this for initialization
    void Awake()
    {
        queue_sprite_id = 0;
        Build();

        if (instance != null)
            Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
        instance = this;
    }

    private void Build()
    {
        for (int i = 0; i != sprajty.Length; ++i)
        {
            Sprite s = sprajty[i];
            s.Init();
        }
        Vector2 size = new Vector2(1.0f, 1.0f);

        baseVertices = new Vector3[4];
        // tworze pool na bufory wszystkich sprajtow
        int num = SpritesNumber + 10;
        newVertices = new Vector3[4 * num];
        newNormals = new Vector3[4 * num]; ;
        newColors = new Color[4 * num];
        newUVs = new Vector2[4 * num];
        newTriangles = new int[2 * num * 3];
        // napieramy wierzcholki sprajtow czyli punkty zerowe

        baseVertices[0] = new Vector3(0.0f, 0.0f, 0.0f);
        baseVertices[1] = new Vector3(size.x, 0.0f, 0.0f);
        baseVertices[2] = new Vector3(size.x, 0.0f, -size.y);
        baseVertices[3] = new Vector3(0.0f, 0.0f, -size.y);

        Vector2 zaczepienie = new Vector2(0.0f, 0.0f);
        // Shifts the quad so the chosen anchor sits at the origin. Center moves it by (-0.5,
        // +0.5), giving x from -0.5 to 0.5 and z from 0.5 to -0.5. LewyGorny, the default, leaves
        // the corner at the origin.
        switch (Zaczepienie)
        {
            case eZaczepienie.Center:
                zaczepienie.x -= size.x / 2.0f;
                zaczepienie.y += size.y / 2.0f;

                break;
            case eZaczepienie.PrawyGorny:
                zaczepienie.x -= size.x;
                break;
            case eZaczepienie.LewyDolny:
                zaczepienie.y += size.y;
                break;
            case eZaczepienie.PrawyDolny:
                zaczepienie.x -= size.x;
                zaczepienie.y += size.y;
                break;
        }

        baseVertices[0].x += zaczepienie.x;
        baseVertices[0].z += zaczepienie.y;

        baseVertices[1].x += zaczepienie.x;
        baseVertices[1].z += zaczepienie.y;

        baseVertices[2].x += zaczepienie.x;
        baseVertices[2].z += zaczepienie.y;

        baseVertices[3].x += zaczepienie.x;
        baseVertices[3].z += zaczepienie.y;

        createTriangles();
        // mesh chujni
        if (!mesh)
        {
            mesh = new Mesh();
            GetComponent<MeshFilter>().mesh = mesh;
        }
        // czyscimy mesh chujni
        mesh.Clear();
        // wrzucamy wyliczone punkty pola
        mesh.vertices = newVertices;
        mesh.normals = newNormals;
        mesh.uv = newUVs;
        mesh.colors = newColors;
        // przydzielamy wyliczone trojkaty
        mesh.subMeshCount = 1;
        mesh.SetTriangles(newTriangles, 0);
        mesh.RecalculateBounds();

        // Przesuwamy na dupe
        for (int i = 0; i < newVertices.Length; ++i)
        {
            newVertices[i] = m_vCleanPos;
        }
    }

    // aktualizjemy wszystkie punkty sprajtowe
    void LateUpdate()
    {
        clearQueue();
    }
    // funkcja konczy narysowanie calego ekranu i rysuje go
    public void clearQueue()
    {
        if (queue_sprite_id > MaxSpriteUsed)
        {
            MaxSpriteUsed = queue_sprite_id;
        }

        // Each parking call also advances queue_sprite_id, so after the loop m_nLastNumQueue
        // becomes the larger of this frame's count and the previous one. For example, 5 quads
        // followed by 3 parks slots 3 and 4 and keeps the count at 5.
        for (int i = queue_sprite_id; i < m_nLastNumQueue; ++i)
        {
            DrawSpriteT(m_vCleanPos, 1.0f, 0);
        }

        // Only positions, UVs and colours change per frame; triangles and normals stay as Build
        // set them.
        mesh.vertices = newVertices;
        mesh.uv = newUVs;
        mesh.colors = newColors;

        m_nLastNumQueue = queue_sprite_id;
        queue_sprite_id = 0;
    }

    // rysuje pojedynczy sprajt
    public void drawSprite(Vector3 pos, float size, float angle, float blend, int id)
    {
        // Skips quads with no size or no alpha, then picks the variant that does only the
        // transforms needed.
        if (size > 0.0f && blend > 0.0f)
        {
            // A size of exactly 1 counts as no scale, and an angle of exactly 0 counts as no
            // rotation.
            if (size != 1.0f && angle != 0.0f)
            {
                DrawSpriteTRS(pos, angle, size, blend, id);
            }
            else if (size != 1.0f)
            {
                DrawSpriteTS(pos, size, blend, id);
            }
            else if (angle != 0.0f)
            {
                DrawSpriteTR(pos, angle, blend, id);
            }
            else
            {
                DrawSpriteT(pos, blend, id);
            }
        }
    }

    // rysuje pojedynczy sprajt
    // pozycje, przezroczystosc, id
    public void DrawSpriteT(Vector3 pos, float blend, int id)
    {
        Sprite s = sprajty[id];
        int index = queue_sprite_id * 4;

        for (int i = 0; i != 4; ++i)
        {
            newVertices[index] = baseVertices[i] + pos;
            // Only alpha is written; the other colour channels keep whatever values are already in
            // the array.
            newColors[index].a = blend;
            newUVs[index] = s.GetUV(i);
            ++index;
        }

        ++queue_sprite_id;
    }

    // rysuje pojedynczy sprajt
    // position, angle, blend
    public void DrawSpriteTR(Vector3 pos, float angle, float blend, int id)
    {
        Sprite s = sprajty[id];
        int index = queue_sprite_id * 4;

        // Rotation is in degrees about world up, around the anchor point, and happens before the
        // offset to pos.
        rotation = Quaternion.AngleAxis(angle, Vector3.up);
        for (int i = 0; i != 4; ++i)
        {
            newVertices[index] = (rotation * baseVertices[i]) + pos;
            newColors[index].a = blend;
            newUVs[index] = s.GetUV(i);
            ++index;
        }

        ++queue_sprite_id;
    }

    // rysuje pojedynczy sprajt
    // position, blend, size
    public void DrawSpriteTS(Vector3 pos, float size, float blend, int id)
    {
        Sprite s = sprajty[id];
        int index = queue_sprite_id * 4;

        for (int i = 0; i != 4; ++i)
        {
            newVertices[index] = (baseVertices[i] * size) + pos;
            newColors[index].a = blend;
            newUVs[index] = s.GetUV(i);
            ++index;
        }
        ++queue_sprite_id;
    }
    public void DrawSpriteTRS(Vector3 pos, float angle, float size, float blend, int id)
    {
        Sprite s = sprajty[id];
        int index = queue_sprite_id * 4;

        rotation = Quaternion.AngleAxis(angle, Vector3.up);
        for (int i = 0; i != 4; ++i)
        {
            // Rotation and scale apply to the anchored base quad, so both pivot on the anchor.
            newVertices[index] = (rotation * baseVertices[i] * size) + pos;
            newColors[index].a = blend;
            newUVs[index] = s.GetUV(i);
            ++index;
        }

        ++queue_sprite_id;
    }

    // pozycja vector,katRotacji float,rozmiar ptr,przezroczystosc float,mapaUV int
    public void DrawSpriteTRS(Vector3 pos, float angle, ref Vector3 size, float blend, int id)
    {
        Sprite s = sprajty[id];
        int index = queue_sprite_id * 4;

        rotation = Quaternion.AngleAxis(angle, Vector3.up);
        for (int i = 0; i != 4; ++i)
        {
            // Per-axis scale: the x and z of size stretch the quad separately before rotation, and
            // size.y is not used.
            newVertices[index]      = baseVertices[i];
            newVertices[index].x    = newVertices[index].x * size.x;
            newVertices[index].z    = newVertices[index].z * size.z;
            newVertices[index]      = rotation * newVertices[index] + pos;
            newColors[index].a = blend;
            newUVs[index] = s.GetUV(i);
            ++index;


        }

        ++queue_sprite_id;
    }

    // funkcja tworzy malucie trojkaty na chujni
    private void createTriangles()
    {
        int i = 0, j = 0;
        for (int f = 0; f != SpritesNumber + 10; ++f)
        {
            // The two triangles of each quad share the diagonal from corner 1 to corner 3,
            // matching the four-vertex order of every slot.
            newTriangles[i++] = j;
            newTriangles[i++] = j + 1;
            newTriangles[i++] = j + 3;

            newTriangles[i++] = j + 1;
            newTriangles[i++] = j + 2;
            newTriangles[i++] = j + 3;

            j += 4;
        }
    }


    void OnDrawGizmos()
    {
    }
}
