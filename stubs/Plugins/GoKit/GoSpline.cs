// Stand-in for GoKit's GoSpline: a path through nodes, straight segments or a Catmull-Rom curve whose
// first and last nodes are control points only; travelled at even speed.
using System.Collections.Generic;
using UnityEngine;

public class GoSpline
{
    readonly List<Vector3> nodes;
    readonly bool straight;
    readonly List<float> lengths = new List<float>();
    float total;

    public GoSpline(List<Vector3> nodes, bool forceStraightLinePath = false)
    {
        this.nodes = new List<Vector3>(nodes);
        straight = forceStraightLinePath || this.nodes.Count < 4;
        for (int i = 0; i < SegmentCount; i++)
        {
            float len = 0f;
            Vector3 prev = Segment(i, 0f);
            for (int s = 1; s <= 10; s++)
            {
                Vector3 p = Segment(i, s / 10f);
                len += (p - prev).magnitude;
                prev = p;
            }
            lengths.Add(len);
            total += len;
        }
    }

    public GoSpline(Vector3[] nodes, bool forceStraightLinePath = false)
        : this(new List<Vector3>(nodes), forceStraightLinePath)
    {
    }

    int SegmentCount
    {
        get { return straight ? nodes.Count - 1 : nodes.Count - 3; }
    }

    // The same path with each node taken as a step from the one before, starting at start.
    internal GoSpline RelativeTo(Vector3 start)
    {
        var list = new List<Vector3> { start };
        foreach (Vector3 step in nodes)
        {
            list.Add(list[list.Count - 1] + step);
        }
        return new GoSpline(list, straight);
    }

    internal Vector3 GetPoint(float t)
    {
        if (SegmentCount < 1)
        {
            return nodes.Count > 0 ? nodes[0] : Vector3.zero;
        }
        float d = t * total;
        int i = 0;
        while (i < SegmentCount - 1 && d > lengths[i])
        {
            d -= lengths[i];
            i++;
        }
        return Segment(i, lengths[i] > 0f ? d / lengths[i] : 0f);
    }

    Vector3 Segment(int i, float u)
    {
        if (straight)
        {
            return nodes[i] + (nodes[i + 1] - nodes[i]) * u;
        }
        Vector3 p0 = nodes[i], p1 = nodes[i + 1], p2 = nodes[i + 2], p3 = nodes[i + 3];
        float u2 = u * u, u3 = u2 * u;
        return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
    }
}
