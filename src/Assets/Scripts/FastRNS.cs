/*
 * Builds a cubic Hermite spline through a fixed number of nodes whose positions are set from
 * outside, and samples it by fraction of the total chord length. The order of calls is Init(n),
 * then moveNode for each node, then BuildSpline again. Init builds once over default positions, so
 * GetPosition ignores moved nodes until BuildSpline runs again. BuildSpline computes chord
 * lengths, then tangents, then a per-segment coefficient matrix that GetPosition evaluates.
 */
using UnityEngine;

public class FastRNSData
{
    public Vector3 position;
    public Vector3 velocity;
    public float distance;
    public Matrix4x4 m;
};

public class FastRNS : MonoBehaviour
{    
    float m_fTestPosition;
    private int nodeCount;
    private float maxDistance;
    private FastRNSData[] m_Nodes;
    public float MaxDistance
    {
        get { return maxDistance; }
    }
    private Matrix4x4 hermite;

    void Awake()
    {
        // Rows of the cubic Hermite basis: multiplied by rows (start point, end point, start
        // tangent, end tangent), it gives the coefficients of t³, t², t and 1.
        hermite.SetRow(0, new Vector4(2, -2, 1, 1));
        hermite.SetRow(1, new Vector4(-3, 3, -2, -1));
        hermite.SetRow(2, new Vector4(0, 0, 1, 0));
        hermite.SetRow(3, new Vector4(1, 0, 0, 0));
    }

    public void Init(int nodes_no)
    {        
        nodeCount = 0;
        m_Nodes = new FastRNSData[nodes_no];
        for (int i = 0; i != nodes_no; ++i)
        {
            FastRNSData data = new FastRNSData();
            m_Nodes[nodeCount] = data;
            ++nodeCount;
        }
        BuildSpline();
    }

    public void moveNode(int node_id, Vector3 new_pos )
    {
        m_Nodes[node_id].position = new_pos;
    }

    public void BuildSpline()
    {
        
        maxDistance = 0;
        Vector3 p0, p1;

        // Each node's distance is the chord to the next node, so the last node keeps 0;
        // maxDistance is the sum of all chords.
        for (int i = 1; i < m_Nodes.Length; ++i)
        {
            float distance = (m_Nodes[i - 1].position - m_Nodes[i].position).magnitude;
            maxDistance += distance;
            m_Nodes[i - 1].distance = distance;
        }

        // An interior tangent is the unit direction to the next node minus the unit direction to
        // the previous one, normalised. For a straight run this is simply the line direction.
        for (int i = 1; i < m_Nodes.Length - 1; i++)
        {
            p0 = m_Nodes[i + 1].position - m_Nodes[i].position;
            p1 = m_Nodes[i - 1].position - m_Nodes[i].position;
            p0.Normalize();
            p1.Normalize();
            m_Nodes[i].velocity = p0 - p1;
            m_Nodes[i].velocity.Normalize();
        }

        // Needs at least two nodes. The start tangent reads node 1's tangent, so interior tangents
        // must already be set.
        m_Nodes[0].velocity = GetStartVelocity(0);
        m_Nodes[nodeCount - 1].velocity = GetEndVelocity(nodeCount - 1);
        
        for (int i = 0; i != m_Nodes.Length - 1; ++i)
        {
            // Tangents are scaled by this segment's chord so that local time 0 to 1 covers the
            // whole segment at a matching speed.
            Vector3 v1 = m_Nodes[i].velocity * m_Nodes[i].distance;
            Vector3 v2 = m_Nodes[i + 1].velocity * m_Nodes[i].distance;

            Matrix4x4 m = new Matrix4x4();
            // Unity's single-index form is row + column*4, so these assignments fill rows 0–3 with
            // the start point, end point and the two scaled tangents, the same layout RNS builds
            // with SetRow.
            m[0] = m_Nodes[i].position.x;
            m[4] = m_Nodes[i].position.y;
            m[8] = m_Nodes[i].position.z;
            m[1] = m_Nodes[i + 1].position.x;
            m[5] = m_Nodes[i + 1].position.y;
            m[9] = m_Nodes[i + 1].position.z;
            m[2] = v1.x;
            m[6] = v1.y;
            m[10] = v1.z;
            m[3] = v2.x;
            m[7] = v2.y;
            m[11] = v2.z;
            m = hermite*m;
            // Stored transposed so that multiplying by (t³, t², t, 1) yields the point directly.
            m_Nodes[i].m = m.transpose;
        }
    }

    public Vector3 GetPosition(float time)
    {
        if (time >= 1.0f)
            return m_Nodes[m_Nodes.Length - 1].position;
        else if (time <= 0)
            return m_Nodes[0].position;

        // Time is a share of the summed chords, not of the true curve length. Example: chords 2
        // and 3 give maxDistance 5, so time 0.6 gives distance 3; the loop passes segment 0 (sum
        // 2, i = 1), and localTime = (3 − 2) / 3 ≈ 0.33 on segment 1.
        float distance = time * maxDistance;
        float distanceSum = 0;
        int i = 0;

        while (distanceSum + m_Nodes[i].distance < distance && i < m_Nodes.Length)
        {
            distanceSum += m_Nodes[i].distance;
            ++i;
        }
        // Keeps i on the last real segment, since the final node has no matrix of its own.
        if (i >= m_Nodes.Length-1)
        {
            i = m_Nodes.Length - 2;
        }

        float localTime = distance - distanceSum;
        localTime /= m_Nodes[i].distance;

        Vector4 ht = new Vector4(localTime * localTime * localTime, localTime * localTime, localTime, 1);
        return (Vector3)(m_Nodes[i].m*ht);
    }

    private Vector3 GetStartVelocity(int index)
    {
        // The end tangent mirrors the neighbour's tangent about the chord: 0.5 * (3d − v).
        // Example: on a straight line where v equals the unit direction d, the result is (3d − d)
        // / 2 = d.
        Vector3 temp = 3.0f * (m_Nodes[index + 1].position - m_Nodes[index].position) / m_Nodes[index].distance;
        return 0.5f * (temp - m_Nodes[index + 1].velocity);
    }

    private Vector3 GetEndVelocity(int index)
    {
        // Uses the previous node's chord because the last node's own distance is 0.
        Vector3 temp = 3.0f * (m_Nodes[index].position - m_Nodes[index - 1].position)/ m_Nodes[index -1].distance;
        return 0.5f * (temp - m_Nodes[index - 1].velocity);
    }
}
