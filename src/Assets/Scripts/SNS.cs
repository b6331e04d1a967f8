/*
 * Builds a cubic Hermite spline through this object's children and draws it as a dashed gizmo.
 * Init clears the node list and re-adds each child's world position with its chord length.
 * BuildSpline then sets tangents and refines them with three Smooth passes. Because OnDrawGizmos
 * calls Init each time, the drawn path follows edits to the children.
 */
using UnityEngine;
using System.Collections;

public class SNSData
{
    public Vector3 position;
    public Vector3 velocity;
    public float distance;
};

[AddComponentMenu("Scripts/BSpline/SNS")]
public class SNS : MonoBehaviour
{
    /// <summary>
    /// Untyped ArrayList holding SNSData, so every read casts back to SNSData.
    /// </summary>
    public ArrayList node = new ArrayList();
    public float maxDistance;
    public int nodeCount;
    public Matrix4x4 hermite;
    public bool visible;
   
    void Awake()
    {
        Init();
    }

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
   
    private void Init()
    {
        hermite.SetRow(0, new Vector4(2, -2, 1, 1));
        hermite.SetRow(1, new Vector4(-3, 3, -2, -1));
        hermite.SetRow(2, new Vector4(0, 0, 1, 0));
        hermite.SetRow(3, new Vector4(1, 0, 0, 0));
        
        // Init starts from nothing on every call, so nodes never pile up across repeated gizmo
        // draws.
        node.Clear();
        nodeCount = 0;
        for (int i = 0; i < transform.GetChildCount(); ++i)
        {
            AddNode(transform.GetChild(i).transform.position); 
        }

        if (nodeCount > 1)
        {            
            BuildSpline();
        }
    }

    private void AddNode(Vector3 pos)
    {
        SNSData data = new SNSData();

        if (nodeCount == 0)
        {
            maxDistance = 0;
        }
        else
        {
            ((SNSData)node[nodeCount - 1]).distance = (((SNSData)node[nodeCount - 1]).position - pos).magnitude;
            maxDistance += ((SNSData)node[nodeCount-1]).distance;
        }
        data.position = pos;
        node.Add(data);
        ++nodeCount;
    }

    private void BuildSpline()
    {
        Vector3 p0, p1;
        for (int i = 1; i < nodeCount-1; ++i)
        {
            p0 = ((SNSData)node[i + 1]).position - ((SNSData)node[i]).position;
            p1 = ((SNSData)node[i-1]).position - ((SNSData)node[i]).position;
            p0.Normalize();
            p1.Normalize();
            ((SNSData)node[i]).velocity = p0 - p1;
            ((SNSData)node[i]).velocity.Normalize();
        }
        ((SNSData)node[0]).velocity = GetStartVelocity(0);
        ((SNSData)node[nodeCount - 1]).velocity = GetEndVelocity(nodeCount - 1);
        // Each Smooth pass re-derives every tangent from its neighbours' current tangents, so
        // repeated passes spread the end conditions further along the path.
        Smooth();
        Smooth();
        Smooth();
    }

    /// <summary>
    /// Evaluates the Hermite cubic on the fly from segment i's endpoints, with both tangents scaled
    /// by segment i's chord. Time is a share of the summed chords.
    /// </summary>
    Vector3 GetPosition(float time)
    {
        float distance = time * maxDistance;
        float distanceSum = 0;
        int i = 0;

        while (distanceSum + ((SNSData)node[i]).distance < distance && i < node.Count)
        {
            distanceSum += ((SNSData)node[i]).distance;
            ++i;
        }
        distance -= distanceSum;

        float localTime = distance / ((SNSData)node[i]).distance;
        return GetPositionOnCubic(((SNSData)node[i]).position, ((SNSData)node[i]).velocity*((SNSData)node[i]).distance, ((SNSData)node[i + 1]).position, ((SNSData)node[i + 1]).velocity*((SNSData)node[i]).distance, localTime);
    }

    private Vector3 GetStartVelocity(int index)
    {
        Vector3 temp = 3.0f * (((SNSData)node[index + 1]).position - ((SNSData)node[index]).position) / ((SNSData)node[index]).distance;
        return 0.5f * (temp - ((SNSData)node[index + 1]).velocity);
    }

    private Vector3 GetEndVelocity(int index)
    {
        Vector3 temp = 3.0f * (((SNSData)node[index]).position - ((SNSData)node[index - 1]).position) / ((SNSData)node[index - 1]).distance;
        return 0.5f * (temp - ((SNSData)node[index - 1]).velocity);
    }

    void OnDrawGizmos()
    {
        Init();
        Gizmos.color = Color.white;
        
        Vector3 p, p0;
        // Drawing only every other sample segment makes the path appear dashed.
        bool toggle = true;
        float t = 0.0f;

        if (nodeCount > 1)
        {
            p = GetPosition(t);
            t += 0.01f;
            while (t < 1.0f)
            {
                p0 = GetPosition(t);
                if (toggle)
                {
                    Gizmos.DrawLine(p, p0);
                }
                toggle = !toggle;
                t += 0.01f;
                p = p0;
            }
        }
    }

    private SNSData getNode(int index)
    {
        return (SNSData)node[index];
    }


    /// <summary>
    /// For each interior node i, blends the estimate from the previous segment, GetEndVelocity(i),
    /// with the one from the next segment, GetStartVelocity(i), weighted by the opposite chord.
    /// Example: chords 1 (before) and 3 (after) give (3·end + 1·start) / 4, so the shorter side's
    /// estimate counts more.
    /// </summary>
    private void Smooth()
    {
        Vector3 vStart = GetStartVelocity(0);
        Vector3 vEnd;
        
        for (int i = 1; i < nodeCount - 1; ++i)
        {
            vEnd = GetEndVelocity(i) * ((SNSData)node[i]).distance + GetStartVelocity(i) * ((SNSData)node[i - 1]).distance;
            vEnd /= ((SNSData)node[i - 1]).distance + ((SNSData)node[i]).distance;
            ((SNSData)node[i-1]).velocity = vStart;
            vStart = vEnd;
        }

        // Needs at least two nodes. The last node gets a fresh end tangent, and the node before it
        // receives the final pending value; with two nodes that is node 0's start tangent.
        vEnd = GetEndVelocity(nodeCount - 1);

        ((SNSData)node[nodeCount - 1]).velocity = vEnd;
        ((SNSData)node[nodeCount - 2]).velocity = vStart;        
    }
        
}
