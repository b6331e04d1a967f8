/*
 * Builds a cubic Hermite spline through this object's children, in child order, using their world
 * positions. It can return points by fraction of path length, interpolate an angle and an
 * orthographic size with the same fraction, draw the path as a gizmo, or generate a flat strip
 * mesh along it. Init rebuilds everything from the children and is called from Awake, OnDrawGizmos
 * and Generate, so edits to the children are picked up on each of those calls. Chords, then
 * tangents, then per-segment matrices must be computed in that order.
 */
using UnityEngine;

public class RNSData
{
    public Vector3 position;
    public Vector3 velocity;
    public float distance;
    public Matrix4x4 matrix;
};
[AddComponentMenu("Util/RNS")]
public class RNS : MonoBehaviour
{
    /// <summary>
    /// Selects the gizmo colour in OnDrawGizmos; GOLD is the only one built from explicit
    /// components.
    /// </summary>
    public enum DrawColor
    {
        WHITE,
        BLACK,
        RED,
        GREEN,
        BLUE,
        CYAN,
        MAGENTA,
        YELLOW,
        GOLD
    };

    float m_fTestPosition;
    public bool _DrawPath = true;
    /// <summary>
    /// The angle and orthographic-size pairs play no part in the path; GetAngle and GetOrtographic
    /// blend them by the same time value.
    /// </summary>
    public float StartAngle;
    public float EndAngle;
    public float _StartOrthographicSize;
    public float _EndOrthographicSize;
    private float maxDistance;
    private int nodeCount;
    private RNSData[] m_Nodes = new RNSData[0];
    public float MaxDistance
    {
        get { return maxDistance; }
    }
    private Matrix4x4 hermite;
    public DrawColor m_drawColor;

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Builds the Hermite coefficients on every call. The overload below reads the matrix cached by
    /// CalcMatrixNode instead.
    /// </summary>
    private Vector3 GetPositionOnCubic(Vector3 startPos, Vector3 startVel, Vector3 endPos, Vector3 endVel, float time)
    {

        Matrix4x4 m = new Matrix4x4();
        m.SetRow(0, startPos);
        m.SetRow(1, endPos);
        m.SetRow(2, startVel);
        m.SetRow(3, endVel);
        m = hermite * m;
        Vector4 ht = new Vector4(time * time * time, time * time, time, 1);

        return (Vector3)(m.transpose * ht);
    }

    private Vector3 GetPositionOnCubic(RNSData node, float time)
    {        
        Vector4 ht = new Vector4(time * time * time, time * time, time, 1);

        return (Vector3)(node.matrix * ht);
    }

    /// <summary>
    /// Tangents at both ends are scaled by the current segment's chord, and the matrix is stored on
    /// the current node; the last node never gets one.
    /// </summary>
    private void CalcMatrixNode(RNSData currNode, RNSData nextNode)
    {
        Vector3 p1 = currNode.velocity * currNode.distance;
        Vector3 p2 = nextNode.velocity * currNode.distance;

        currNode.matrix = new Matrix4x4();
        currNode.matrix.SetRow(0, currNode.position);
        currNode.matrix.SetRow(1, nextNode.position);
        currNode.matrix.SetRow(2, p1);
        currNode.matrix.SetRow(3, p2);
        currNode.matrix = (hermite * currNode.matrix).transpose;
    }

    public void Init()
    {
        hermite.SetRow(0, new Vector4(2, -2, 1, 1));
        hermite.SetRow(1, new Vector4(-3, 3, -2, -1));
        hermite.SetRow(2, new Vector4(0, 0, 1, 0));
        hermite.SetRow(3, new Vector4(1, 0, 0, 0));
        // The array is resized to the child count on every call, and AddNode fills it in child
        // order.
        m_Nodes = new RNSData[transform.childCount];

        nodeCount = 0;
        for (int i = 0; i < transform.GetChildCount(); ++i)
        {
            Transform t = transform.GetChild(i);
            AddNode(t.position);
        }
        // With fewer than two nodes there are no segments, so tangents and matrices are skipped.
        if (nodeCount > 1)
        {
            BuildSpline();
            // Must run after BuildSpline, because each matrix reads the tangents it sets.
            for (int i = 0; i < m_Nodes.Length - 1; ++i )
            {
                CalcMatrixNode(m_Nodes[i], m_Nodes[i + 1]);
            }
        }
    }

    private void AddNode(Vector3 pos)
    {
        RNSData data = new RNSData();

        if (nodeCount == 0)
        {
            maxDistance = 0;
        }
        else
        {
            // The chord is stored on the previous node and added to the running total, so after
            // the last child maxDistance is the summed chord length.
            m_Nodes[nodeCount - 1].distance = (m_Nodes[nodeCount - 1].position - pos).magnitude;
            maxDistance += m_Nodes[nodeCount - 1].distance;
        }
        data.position = pos;        
        m_Nodes[nodeCount] = data;
        ++nodeCount;
    }

    private void BuildSpline()
    {
        Vector3 p0, p1;
        for (int i = 1; i < nodeCount - 1; ++i)
        {
            p0 = m_Nodes[i + 1].position - m_Nodes[i].position;
            p1 = m_Nodes[i-1].position - m_Nodes[i].position;
            p0.Normalize();
            p1.Normalize();
            // Interior tangent: unit direction to the next node minus unit direction to the
            // previous one, normalised. End tangents are then derived from these.
            m_Nodes[i].velocity = p0 - p1;
            m_Nodes[i].velocity.Normalize();
        }
        m_Nodes[0].velocity = GetStartVelocity(0);
        m_Nodes[nodeCount - 1].velocity = GetEndVelocity(nodeCount-1);
    }

    public Vector3 GetPosition(float time)
    {
        if (time >= 1.0f)
            return m_Nodes[m_Nodes.Length - 1].position;
        else if (time <= 0)
            return m_Nodes[0].position;

        // Example: chords 4 and 6 and time 0.5 give distance 5; segment 0 is passed (sum 4, i =
        // 1), and localTime = 1 / 6 on segment 1.
        float distance = time * maxDistance;
        float distanceSum = 0;
        int i = 0;

        while (distanceSum + m_Nodes[i].distance < distance && i < m_Nodes.Length)
        {            
            distanceSum += m_Nodes[i].distance;
            ++i;
        }
        // Clamps to the last segment, since the final node has no matrix.
        if (i >= m_Nodes.Length - 1)
        {
            i = m_Nodes.Length - 2;
        }

        float localTime = distance-distanceSum;
        localTime /= m_Nodes[i].distance;
        return GetPositionOnCubic(m_Nodes[i], localTime);
    }

    public float GetAngle(float time)
    {
        // Mathf.Lerp clamps time to 0–1, so values outside that range give the end values.
        return Mathf.Lerp(StartAngle, EndAngle, time);
    }

    public float GetOrtographic(float time)
    {
        return Mathf.Lerp(_StartOrthographicSize, _EndOrthographicSize, time);
    }

    private Vector3 GetStartVelocity(int index)
    {
        Vector3 temp = 3.0f * (m_Nodes[index + 1].position - m_Nodes[index].position) / m_Nodes[index].distance;
        return 0.5f * (temp - m_Nodes[index + 1].velocity);
    }

    private Vector3 GetEndVelocity(int index)
    {
        Vector3 temp = 3.0f * (m_Nodes[index].position - m_Nodes[index - 1].position)/ m_Nodes[index-1].distance;
        return 0.5f * (temp - m_Nodes[index - 1].velocity);
    }

    void OnDrawGizmos()
    {
        // Re-running Init on every gizmo draw lets moved children show their new path at once in
        // the editor.
        Init();
        if (_DrawPath)
        {
            switch (m_drawColor)
            {
                case DrawColor.WHITE:
                    Gizmos.color = Color.white;
                    break;
                case DrawColor.BLACK:
                    Gizmos.color = Color.black;
                    break;
                case DrawColor.RED:
                    Gizmos.color = Color.red;
                    break;
                case DrawColor.GREEN:
                    Gizmos.color = Color.green;
                    break;
                case DrawColor.BLUE:
                    Gizmos.color = Color.blue;
                    break;
                case DrawColor.CYAN:
                    Gizmos.color = Color.cyan;
                    break;
                case DrawColor.MAGENTA:
                    Gizmos.color = Color.magenta;
                    break;
                case DrawColor.YELLOW:
                    Gizmos.color = Color.yellow;
                    break;
                case DrawColor.GOLD:
                    Gizmos.color = new Color(1.0f, 0.84f, 0f);
                    break;

            }

                Vector3 p,p0;
                float t = 0.0f;

                // Samples the curve about every 0.01 of time, starting just past 0, and draws
                // straight lines between samples, then a last line to the exact end.
                if (nodeCount > 1)
                {
                    p = GetPosition(0);
                    t += 0.0001f;
                    while (t < 1.0f)
                    {
                        p0 = GetPosition(t);
                        Gizmos.DrawLine(p, p0);
                        t += 0.01f;
                        p = p0;
                    }
                    p0 = GetPosition(1.0f);
                    Gizmos.DrawLine(p, p0);
                }
                Transform t0;
                for (int i = 0; i < transform.childCount; ++i)
                {
                    t0 = transform.GetChild(i);
                    // Marks each child's position with a small sphere, even when there are too few
                    // nodes to draw a path.
                    Gizmos.DrawSphere(t0.position, 0.05f);
                }
        }
    }

    public Mesh Generate(float fWidth, float fLenght, int nDotsAfter, Rect rLineUV, Rect rDotUV)
    {
        Init();
        if (m_Nodes.Length < 2)
            return null;

        // One quad is made per whole fLenght of chord length. Example: maxDistance 10 and fLenght
        // 3 give 3 quads, each spanning a time step of 1/3.
        int line_count = (int)(maxDistance / fLenght);
        int vertex_count = line_count * 4;
        int index_count = vertex_count * 6;

        Vector3[] vertices = new Vector3[vertex_count];
        Vector2[] uv_maps = new Vector2[vertex_count];
        int[] indices = new int[index_count];

        // Cross-section of width fWidth along local X, centred on the path point, which is rotated
        // to face each quad's direction.
        Vector3[] def_points = new Vector3[2];
        def_points[0] = new Vector3(-fWidth / 2, 0, 0);
        def_points[1] = new Vector3(fWidth / 2, 0, 0);

        Vector2[] line_uvs = new Vector2[4];
        line_uvs[0].x = rLineUV.xMin;
        line_uvs[0].y = rLineUV.yMin;
        line_uvs[1].x = rLineUV.xMax;
        line_uvs[1].y = rLineUV.yMin;
        line_uvs[2].x = rLineUV.xMin;
        line_uvs[2].y = rLineUV.yMax;
        line_uvs[3].x = rLineUV.xMax;
        line_uvs[3].y = rLineUV.yMax;

        Vector2[] dot_uvs = new Vector2[4];
        dot_uvs[0].x = rDotUV.xMin;
        dot_uvs[0].y = rDotUV.yMin;
        dot_uvs[1].x = rDotUV.xMax;
        dot_uvs[1].y = rDotUV.yMin;
        dot_uvs[2].x = rDotUV.xMin;
        dot_uvs[2].y = rDotUV.yMax;
        dot_uvs[3].x = rDotUV.xMax;
        dot_uvs[3].y = rDotUV.yMax;

        Vector3 start_pos, mid_pos, dir, pos;
        Quaternion q;
        float time = 0.0f;
        float step = 1.0f / line_count;
        int index = 0;
        int index_uv = 0;

        // Positions are taken relative to this object's position, so the mesh lines up when drawn
        // at this transform.
        start_pos = GetPosition(0) - transform.position;
        time += step;
        for (int i = 0; i < line_count; ++i)
        {
            // Guards against the summed steps creeping just past 1.
            if (time > 1.0f)
                time = 1.0f;

            mid_pos = GetPosition(time) - transform.position;
            dir = mid_pos;
            dir -= start_pos;
            
            // Vector3.Angle is unsigned, so the sign of the cross product's Y picks which way to
            // turn. Rotation is only about world up, so the strip's width always lies in the
            // horizontal plane.
            if (Vector3.Cross(dir, Vector3.forward).y > 0)
                q = Quaternion.AngleAxis(-Vector3.Angle(dir, Vector3.forward), Vector3.up);
            else
                q = Quaternion.AngleAxis(Vector3.Angle(dir, Vector3.forward), Vector3.up);
                
            // The first quad builds its back edge at the start point; later quads copy the
            // previous quad's front edge. The edges meet in position but keep separate vertices,
            // so each quad can have its own UVs.
            if (i == 0)
            {                
                vertices[0] = (Vector3)(q * def_points[0]) + start_pos;
                vertices[1] = (Vector3)(q *  def_points[1]) + start_pos;
            }
            else
            {
                vertices[index] = vertices[index - 2];
                vertices[index + 1] = vertices[index - 1];
            }

            index += 2;
            for (int j = 0; j < def_points.Length; ++j)
            {
                pos = (Vector3)(q * def_points[j]) + mid_pos;
                vertices[index] = pos;
                ++index;
            }

            // Quads 0, n, 2n and so on get the dot UVs when nDotsAfter is n; 0 means lines only.
            // Example: with 3, quads 0, 3 and 6 are dots.
            Vector2[] def_uv = (nDotsAfter != 0 && (i % nDotsAfter) == 0) ? dot_uvs : line_uvs;
            for(int j = 0; j < 4; ++j)
                uv_maps[index - 4 + j] = def_uv[j];
            
            // Two triangles per quad from its four vertices (back-left, back-right, front-left,
            // front-right): (0, 3, 1) and (2, 3, 0).
            indices[index_uv++] = index - 4;
            indices[index_uv++] = index - 1;
            indices[index_uv++] = index - 3;
            indices[index_uv++] = index - 2;
            indices[index_uv++] = index - 1;
            indices[index_uv++] = index - 4;

            start_pos = mid_pos;
            time += step;
        }

        Mesh newMesh = new Mesh();
        newMesh.Clear();
        newMesh.vertices = vertices;
        newMesh.uv = uv_maps;
        newMesh.subMeshCount = 1;
        newMesh.SetTriangles(indices, 0);
        newMesh.Optimize();
        
        return newMesh;
    }

    public Mesh Generate(float fWidth, float fLenght, int nDotsAfter)
    {
        // Default atlas: the line image in the lower half of the texture's V range and the dot
        // image in the upper half.
        Rect line = new Rect(0, 0, 1f, 0.5f);
        Rect dot = new Rect(0, 0.5f, 1f, 0.5f);
        return Generate(fWidth, fLenght, nDotsAfter, line, dot);
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
