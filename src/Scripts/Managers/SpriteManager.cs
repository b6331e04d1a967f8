/*
 * Batches many flat quads lying in the XZ plane into a single mesh, so they are drawn together.
 * Callers request sprites during the frame through drawSprite or the DrawSprite* methods, which
 * only fill an entry from a preallocated SpriteData pool. In LateUpdate the requests are sorted by
 * pos.y and written in that order into four-vertex slots of the vertex, color and UV buffers.
 * Slots used earlier but not this frame are then parked at m_vCleanPos, and the buffers are pushed
 * to the mesh. The mesh holds SpritesNumber + 10 quads whose triangles are built once in Awake,
 * and further requests in a frame are dropped.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Managers/SpriteManager")]

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SpriteManager : MonoBehaviour {
    
    /// <summary>
    /// Highest slot count filled in any single frame, raised in clearQueue before the parking pass.
    /// </summary>
    private int MaxSpriteUsed;

    /// <summary>
    /// Selects which point of the unit quad lands on the sprite position; Build turns it into an
    /// offset of baseVertices.
    /// </summary>
    public enum eZaczepienie {
        LewyGorny = 0,
        PrawyGorny = 1,
        LewyDolny = 2,
        PrawyDolny = 3,
        Center = 4
    }

    public eZaczepienie Zaczepienie;
    
    /// <summary>
    /// Atlas regions, indexed by the id passed to every draw call; clearQueue uses index 0 for
    /// parked slots, so the array must not be empty.
    /// </summary>
    public Sprite[] sprajty;

    /// <summary>
    /// Anchored unit quad that every sprite copies, then rotates, scales and moves.
    /// </summary>
    private Vector3[] baseVertices;
    /// <summary>
    /// CPU copies of the mesh data, four entries per quad slot; newTriangles holds six indices per
    /// slot.
    /// </summary>
    private Vector3[] newVertices;
    private Vector3[] newNormals;
    private Color[] newColors;
    private int[] newTriangles;
    private Vector2[] newUVs;
    private Mesh mesh;
	
    /// <summary>
    /// Capacity is this value plus 10 quads; the same sum sizes m_SpritesData, the buffers and the
    /// createTriangles loop, all set once in Awake.
    /// </summary>
    public int SpritesNumber = 1;
    private float org_pos;

    /// <summary>
    /// Next quad slot to write this frame; clearQueue resets it to 0.
    /// </summary>
    private int queue_sprite_id = 0;


    [System.Serializable]
    public class Sprite {
        /// <summary>
        /// Null until Init runs from Build.
        /// </summary>
        private Vector2[] baseUVs;
        public Vector2 UvStart = new Vector2(0, 0);
        public Vector2 UvSize = new Vector2(0, 0);
        
        /// <summary>
        /// Flips y so UvStart/UvSize can be given from the top-left, e.g. UvStart (0.25, 0.5) and
        /// UvSize (0.25, 0.25) give corners (0.25, 0.5), (0.5, 0.5), (0.5, 0.25), (0.25, 0.25), in
        /// the same order as baseVertices.
        /// </summary>
        public void Init() {
            baseUVs = new Vector2[4];
            baseUVs[0] = new Vector2(UvStart.x, 1-UvStart.y);
            baseUVs[1] = new Vector2(UvStart.x + UvSize.x, 1 - UvStart.y);
            baseUVs[2] = new Vector2(UvStart.x + UvSize.x, 1 - (UvStart.y + UvSize.y));
            baseUVs[3] = new Vector2(UvStart.x, 1 - (UvStart.y + UvSize.y));
        }
        
        public Vector2 GetUV(int index) {
            return baseUVs[index];
        }

        public Vector2[] GetAllUV()
        {
            // Returns the stored array itself, so writes by a caller change this sprite's UVs.
            return baseUVs;
        }
    }
    
    void Awake() {
        // Preallocating the request entries means recording a draw allocates nothing per frame;
        // this length also caps requests per frame.
        m_SpritesData = new SpriteData[SpritesNumber + 10];
        for (int i = 0; i < m_SpritesData.Length; i++)
        {
            m_SpritesData[i] = new SpriteData();
        }
        queue_sprite_id = 0;

        // Build must run here, before any LateUpdate, because clearQueue and the DrawSprite*1
        // methods index the buffers and the mesh it creates.
        Build();

		//instance
		if(instance != null)
			Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
		
		instance = this;
    }
	
	private void Build() {
        for (int i = 0; i != sprajty.Length; i++) {
            Sprite s = sprajty[i];
            s.Init();
        }
        
        // Every sprite is one world unit across before scaling.
        Vector2 skala = new Vector2(1f, 1f);
        baseVertices = new Vector3[4];
		int maxSpritesNumber = SpritesNumber + 10;
        newVertices = new Vector3[4 * maxSpritesNumber];
        newNormals = new Vector3[4 * maxSpritesNumber];
        newColors = new Color[4 * maxSpritesNumber];
        newUVs = new Vector2[4 * maxSpritesNumber];
		newTriangles = new int[2 * maxSpritesNumber * 3];

        // Corner 0 sits at the origin, and the quad extends toward +x and -z.
        baseVertices[0] = new Vector3(0, 0, 0);
        baseVertices[1] = new Vector3(skala.x, 0, 0);
        baseVertices[2] = new Vector3(skala.x, 0, -skala.y);
        baseVertices[3] = new Vector3(0, 0, -skala.y);
        
        Vector2 startGridPos = new Vector2(0, 0);
        // Example: Center gives startGridPos (-0.5, 0.5), so x runs from -0.5 to 0.5 and z from
        // 0.5 to -0.5, centered on pos; LewyGorny keeps no offset.
        if (Zaczepienie == eZaczepienie.Center) {
            startGridPos.x -= skala.x / 2;
            startGridPos.y += skala.y / 2;
        } else {
            if (Zaczepienie == eZaczepienie.PrawyGorny)
                startGridPos.x -= skala.x;
            else if (Zaczepienie == eZaczepienie.LewyDolny)
                startGridPos.y += skala.y;
            else if (Zaczepienie == eZaczepienie.PrawyDolny) {
                startGridPos.x -= skala.x;
                startGridPos.y += skala.y;
            }

        }

        // The y of startGridPos is applied to z, because the quad lies in XZ.
        baseVertices[0].x += startGridPos.x;
        baseVertices[0].z += startGridPos.y;
        baseVertices[1].x += startGridPos.x;
        baseVertices[1].z += startGridPos.y;
        baseVertices[2].x += startGridPos.x;
        baseVertices[2].z += startGridPos.y;
        baseVertices[3].x += startGridPos.x;
        baseVertices[3].z += startGridPos.y;
        
        createTriangles();
		
		// The mesh is created once and kept; later Build calls clear and refill the same one.
		if(!mesh) {
			mesh = new Mesh();
			GetComponent<MeshFilter>().mesh = mesh;
		}
        mesh.Clear();
        mesh.vertices = newVertices;
        mesh.normals = newNormals;
        mesh.uv = newUVs;
        mesh.colors = newColors;
        
        mesh.subMeshCount = 1;
        
        // Triangles are set only here; clearQueue re-uploads just vertices, UVs and colors.
        mesh.SetTriangles(newTriangles, 0);
        
        mesh.RecalculateBounds();

        // Parks every slot in the CPU buffer after the upload, so slots never filled sit at
        // m_vCleanPos when clearQueue first sends the vertices.
        for (int i = 0; i < newVertices.Length; i++ )
        {
            newVertices[i] = m_vCleanPos;
        }
	}

    /// <summary>
    /// Filling slots must come before clearQueue, which parks the leftovers and uploads the
    /// buffers.
    /// </summary>
    void LateUpdate()
    {
        DrawAllSprites();

        clearQueue();
    }

    private void DrawAllSprites()
    {
        // List.Sort is not stable, so sprites with equal y may swap slots from one frame to the
        // next.
        m_vDataToSort.Sort(CompareSpriteData);
        foreach(SpriteData pSpriteData in m_vDataToSort)
        {
            switch (pSpriteData.m_eDrawType)
            {
                case SpriteData.EDrawType.Type_T:
                    DrawSpriteT1(pSpriteData.m_vPos, pSpriteData.m_fBlend, pSpriteData.m_nId);
                    break;
                case SpriteData.EDrawType.Type_TR:
                    DrawSpriteTR1(pSpriteData.m_vPos, pSpriteData.m_fAngle, pSpriteData.m_fBlend, pSpriteData.m_nId);
                    break;
                case SpriteData.EDrawType.Type_TS:
                    DrawSpriteTS1(pSpriteData.m_vPos, pSpriteData.m_fSize, pSpriteData.m_fBlend, pSpriteData.m_nId);
                    break;
                case SpriteData.EDrawType.Type_TRS:
                    DrawSpriteTRS1(pSpriteData.m_vPos, pSpriteData.m_fAngle, pSpriteData.m_fSize, pSpriteData.m_fBlend, pSpriteData.m_nId);
                    break;
                case SpriteData.EDrawType.Type_TSS:
                    DrawSpriteTSS1(pSpriteData.m_vPos, pSpriteData.m_fSize, pSpriteData.m_fSize2, pSpriteData.m_fBlend, pSpriteData.m_nId);
                    break;
            }
        }
        // Clearing the list keeps the pooled SpriteData objects in m_SpritesData for reuse next
        // frame.
        m_vDataToSort.Clear();
    }

    public void clearQueue()
    {
        if (queue_sprite_id > MaxSpriteUsed)
        {
            MaxSpriteUsed = queue_sprite_id;
        }

        // Each DrawSpriteT1 call advances queue_sprite_id, so after this loop it equals
        // m_nLastNumQueue whenever that was larger. Example: 12 slots last frame and 9 now parks
        // slots 9 to 11, and 12 is stored again, so every later frame re-parks up to the highest
        // count reached.
        for (int i = queue_sprite_id; i < m_nLastNumQueue; ++i)
        {
            // Parked quads get full alpha and sprite 0's UVs, at m_vCleanPos.
            DrawSpriteT1(m_vCleanPos, 1.0f, 0);
        }

        mesh.vertices = newVertices;
        mesh.uv = newUVs;
        mesh.colors = newColors;

        m_nLastNumQueue = queue_sprite_id;
        queue_sprite_id = 0;
    }

    public Vector2[] GetUV(int nSpriteID)
    {
        return sprajty[nSpriteID].GetAllUV();
    }
	
	/// <summary>
	/// Sizes or blends of zero or less draw nothing; otherwise the request is routed to the
	/// cheapest recording method by exact float tests, e.g. size 1 with angle 30 goes to
	/// DrawSpriteTR. TSS is never chosen here.
	/// </summary>
	public void drawSprite(Vector3 pos, float size, float angle, float blend, int id) {
        if (size <= 0 || blend <= 0) return;
        if (size != 1.0f && angle != 0) {
            DrawSpriteTRS(pos, angle, size, blend, id);
        } else if (size != 1.0f) {
            DrawSpriteTS(pos, size, blend, id);
        } else if (angle != 0) {
            DrawSpriteTR(pos, angle, blend, id);
        } else {
            DrawSpriteT(pos, blend, id);
        }
	}

    /// <summary>
    /// Uses the pool entry at the current request count; once the count reaches the pool length,
    /// requests are dropped silently. Fields this draw type does not set keep values from earlier
    /// frames, but they are not read for it.
    /// </summary>
    public void DrawSpriteT(Vector3 pos, float blend, int id)
    {
        if (m_vDataToSort.Count < m_SpritesData.Length)
        {
            m_SpritesData[m_vDataToSort.Count].m_eDrawType = SpriteData.EDrawType.Type_T;
            m_SpritesData[m_vDataToSort.Count].m_vPos = pos;
            m_SpritesData[m_vDataToSort.Count].m_fBlend = blend;
            m_SpritesData[m_vDataToSort.Count].m_nId = id;
            m_vDataToSort.Add(m_SpritesData[m_vDataToSort.Count]);
        }
    }

    /// <summary>
    /// Writes straight into the next slot; a direct call skips sorting and the pool cap.
    /// </summary>
    public void DrawSpriteT1(Vector3 pos, float blend, int id) {
        Sprite s = sprajty[id];
        int poc = queue_sprite_id * 4;
        for (int i = 0; i != 4; i++) {
            newVertices[poc] = baseVertices[i] + pos;
            // Only alpha is ever written; the RGB parts of newColors stay at their default of 0
            // throughout this class.
            newColors[poc].a = blend;
            newUVs[poc] = s.GetUV(i);
            poc++;
        }
        queue_sprite_id += 1;
    }
	
    public void DrawSpriteTR(Vector3 pos, float angle, float blend, int id) {
        if (m_vDataToSort.Count < m_SpritesData.Length)
        {
            m_SpritesData[m_vDataToSort.Count].m_eDrawType = SpriteData.EDrawType.Type_TR;
            m_SpritesData[m_vDataToSort.Count].m_vPos = pos;
            m_SpritesData[m_vDataToSort.Count].m_fAngle = angle;
            m_SpritesData[m_vDataToSort.Count].m_fBlend = blend;
            m_SpritesData[m_vDataToSort.Count].m_nId = id;
            m_vDataToSort.Add(m_SpritesData[m_vDataToSort.Count]);
        }
    }

    private Quaternion rotation = new Quaternion();
    public void DrawSpriteTR1(Vector3 pos, float angle, float blend, int id) {
		
		Sprite s = sprajty[id];
		
        int poc = queue_sprite_id * 4;
        // Angle is in degrees about world up, applied before pos is added, so the quad turns
        // around its anchor point; with Center it spins in place.
        rotation = Quaternion.AngleAxis(angle, Vector3.up);
        for (int i = 0; i != 4; i++) {
            newVertices[poc] = rotation * baseVertices[i] + pos;
            newColors[poc].a = blend;
            newUVs[poc] = s.GetUV(i);

            poc++;
        }
        queue_sprite_id += 1;
	}


    public void DrawSpriteTS(Vector3 pos, float size, float blend, int id) {
        if (m_vDataToSort.Count < m_SpritesData.Length)
        {
            m_SpritesData[m_vDataToSort.Count].m_eDrawType = SpriteData.EDrawType.Type_TS;
            m_SpritesData[m_vDataToSort.Count].m_vPos = pos;
            m_SpritesData[m_vDataToSort.Count].m_fSize = size;
            m_SpritesData[m_vDataToSort.Count].m_fBlend = blend;
            m_SpritesData[m_vDataToSort.Count].m_nId = id;
            m_vDataToSort.Add(m_SpritesData[m_vDataToSort.Count]);
        }
    }

    public void DrawSpriteTS1(Vector3 pos, float size, float blend, int id) {
        Sprite s = sprajty[id];
        int poc = queue_sprite_id * 4;
        for (int i = 0; i != 4; i++) {
            // Scaling is relative to the anchor: size 2 with LewyGorny keeps corner 0 at pos and
            // grows toward +x and -z.
            newVertices[poc] = baseVertices[i] * size + pos;
            newColors[poc].a = blend;
            newUVs[poc] = s.GetUV(i);
            poc++;
        }
        queue_sprite_id += 1;
    }


    public void DrawSpriteTSS(Vector3 pos, float sizeX, float sizeZ, float blend, int id) {
        if (m_vDataToSort.Count < m_SpritesData.Length)
        {
            m_SpritesData[m_vDataToSort.Count].m_eDrawType = SpriteData.EDrawType.Type_TSS;
            m_SpritesData[m_vDataToSort.Count].m_vPos = pos;
            m_SpritesData[m_vDataToSort.Count].m_fSize = sizeX;
            m_SpritesData[m_vDataToSort.Count].m_fSize2 = sizeZ;
            m_SpritesData[m_vDataToSort.Count].m_fBlend = blend;
            m_SpritesData[m_vDataToSort.Count].m_nId = id;
            m_vDataToSort.Add(m_SpritesData[m_vDataToSort.Count]);
        }
    }

    /// <summary>
    /// Scales x and z independently and moves y without scaling; with Center, sizeX 2 and sizeZ 0.5
    /// give x from -1 to 1 and z from 0.25 to -0.25.
    /// </summary>
    public void DrawSpriteTSS1(Vector3 pos, float sizeX, float sizeZ, float blend, int id) {
        Sprite s = sprajty[id];
        int poc = queue_sprite_id * 4;

        for (int i = 0; i != 4; i++) {
            newVertices[poc] = baseVertices[i];
            newVertices[poc].x = newVertices[poc].x * sizeX + pos.x;
            newVertices[poc].y += pos.y;
            newVertices[poc].z = newVertices[poc].z * sizeZ + pos.z;
            newColors[poc].a = blend;
            newUVs[poc] = s.GetUV(i);
            poc++;
        }
        queue_sprite_id++;
    }

    public void DrawSpriteTRS(Vector3 pos, float angle, float size, float blend, int id) {
        if (m_vDataToSort.Count < m_SpritesData.Length)
        {
            m_SpritesData[m_vDataToSort.Count].m_eDrawType = SpriteData.EDrawType.Type_TRS;
            m_SpritesData[m_vDataToSort.Count].m_vPos = pos;
            m_SpritesData[m_vDataToSort.Count].m_fAngle = angle;
            m_SpritesData[m_vDataToSort.Count].m_fSize = size;
            m_SpritesData[m_vDataToSort.Count].m_fBlend = blend;
            m_SpritesData[m_vDataToSort.Count].m_nId = id;
            m_vDataToSort.Add(m_SpritesData[m_vDataToSort.Count]);
        }
    }

    public void DrawSpriteTRS1(Vector3 pos, float angle, float size, float blend, int id) {
        Sprite s = sprajty[id];
        int poc = queue_sprite_id * 4;
        rotation = Quaternion.AngleAxis(angle, Vector3.up);
        for (int i = 0; i != 4; i++) {
            // Rotation is applied first and the uniform size second, so the anchor stays at pos.
            newVertices[poc] = rotation * baseVertices[i] * size + pos;
            newColors[poc].a = blend;
            newUVs[poc] = s.GetUV(i);

            poc++;
        }
        queue_sprite_id += 1;
    }
	
    /// <summary>
    /// Each quad gets triangles (0,1,3) and (1,2,3), split along the corner 1 to 3 diagonal; the
    /// second quad, for example, uses 4,5,7 and 5,6,7.
    /// </summary>
    private void createTriangles() {
        int poc = 0;
        int poc2 = 0;

        for (int i = 0; i != SpritesNumber + 10; i++)
        {
            newTriangles[poc] = poc2;
            newTriangles[poc + 1] = poc2 + 1;
            newTriangles[poc + 2] = poc2 + 3;
            //          2. Triangle
            newTriangles[poc + 3] = poc2 + 1;
            newTriangles[poc + 4] = poc2 + 2;
            newTriangles[poc + 5] = poc2 + 3;

            poc += 6;
            poc2 += 4;
        }

    }

    void OnDrawGizmos() {
    }

    /// <summary>
    /// Position given to quad slots that hold no sprite this frame.
    /// </summary>
    private Vector3 m_vCleanPos = new Vector3(115f, 0, 0);
    /// <summary>
    /// Number of slots clearQueue re-parks each frame.
    /// </summary>
    private int m_nLastNumQueue = 0;

    /// <summary>
    /// One recorded draw request; only the fields its draw type uses are meaningful.
    /// </summary>
    public class SpriteData
    {
        public enum EDrawType
        {
            Type_T,
            Type_TR,
            Type_TS,
            Type_TSS,
            Type_TRS
        }

        public Vector3 m_vPos;
        public float m_fSize;
        public float m_fSize2;
        public float m_fAngle;
        public float m_fBlend;
        public int m_nId;
        public EDrawType m_eDrawType;
    }

    public static SpriteManager instance;
    List<SpriteData> m_vDataToSort = new List<SpriteData>();
    /// <summary>
    /// Fixed pool of request entries, reused every frame and indexed by the request count.
    /// </summary>
    SpriteData[] m_SpritesData;

    /// <summary>
    /// Orders requests by ascending y, so sprites with larger y take later quad slots.
    /// </summary>
    int CompareSpriteData(SpriteData x, SpriteData y)
    {
        if (x.m_vPos.y < y.m_vPos.y)
            return -1;
        else if (x.m_vPos.y > y.m_vPos.y)
            return 1;
        return 0;
    }
}
