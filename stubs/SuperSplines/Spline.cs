// Stand-in for SuperSplines' Spline, SplineNode and interpolators: Hermite curve through the nodes, parameter 0..1 by arc length.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SplineNode : MonoBehaviour {
    public float customValue;
}

public abstract class SplineInterpolator {
    public abstract Vector3 InterpolateVector(float t, int index, bool autoClose, Vector3[] points);
}

// Catmull-Rom tangents; at an end the missing neighbour is the end point itself (its callers pass autoClose false).
public class HermiteInterpolator : SplineInterpolator {
    /// <summary>
    /// This stub ignores autoClose and clamps indices at the ends. SuperSplines wraps the indices
    /// round to close the loop when autoClose is true.
    /// </summary>
    public override Vector3 InterpolateVector(float t, int i, bool autoClose, Vector3[] p) {
        Vector3 P(int k) => p[Math.Clamp(k, 0, p.Length - 1)];
        Vector3 p0 = P(i - 1), p1 = P(i), p2 = P(i + 1), p3 = P(i + 2);
        float t2 = t * t, t3 = t2 * t;
        return p1 * (2 * t3 - 3 * t2 + 1) + (p2 - p0) * (0.5f * (t3 - 2 * t2 + t))
            + p2 * (3 * t2 - 2 * t3) + (p3 - p1) * (0.5f * (t3 - t2));
    }
}

public class Spline : MonoBehaviour {
    public List<SplineNode> splineNodes = new List<SplineNode>();

    /// <summary>
    /// The sample count is fixed in this stub. SuperSplines reads it from the spline's
    /// interpolationAccuracy setting.
    /// </summary>
    const int Steps = 16; // arc-length samples per segment
    static readonly SplineInterpolator hermite = new HermiteInterpolator();
    Vector3[] pts = new Vector3[0];
    float[] len = { 0 }; // len[k]: distance at sample k (segment k / Steps)

    public SplineNode[] SplineNodes => splineNodes.FindAll(n => n != null).ToArray();

    public float Length { get { Build(); return len[len.Length - 1]; } }

    int Segments => Math.Max(0, pts.Length - 1);

    public GameObject AddSplineNode() {
        var nodes = SplineNodes;
        var g = new GameObject("SplineNode" + nodes.Length);
        g.transform.parent = transform;
        g.transform.position = nodes.Length > 0 ? nodes[nodes.Length - 1].transform.position : transform.position;
        splineNodes.Add(g.AddComponent<SplineNode>());
        return g;
    }

    public void RemoveSplineNode(SplineNode node) {
        splineNodes.Remove(node);
        if (node != null) Destroy(node.gameObject);
    }

    public Vector3 GetPositionOnSpline(float t) {
        if (!Locate(t, out int s, out float u)) return pts.Length > 0 ? pts[0] : transform.position;
        return hermite.InterpolateVector(u, s, false, pts);
    }

    public float GetCustomValueOnSpline(float t) {
        var nodes = SplineNodes;
        if (!Locate(t, out int s, out float u)) return nodes.Length > 0 ? nodes[0].customValue : 0;
        return hermite.InterpolateVector(u, s, false, Array.ConvertAll(nodes, n => new Vector3(n.customValue, 0, 0))).x;
    }

    // Forward along the curve's tangent, up blended from the nodes' up vectors.
    public Quaternion GetOrientationOnSpline(float t) {
        var nodes = SplineNodes;
        if (!Locate(t, out int s, out float u)) return nodes.Length > 0 ? nodes[0].transform.rotation : transform.rotation;
        float a = Math.Max(0, u - 0.01f), b = Math.Min(1, u + 0.01f);
        Vector3 tangent = hermite.InterpolateVector(b, s, false, pts) - hermite.InterpolateVector(a, s, false, pts);
        Vector3 up = hermite.InterpolateVector(u, s, false, Array.ConvertAll(nodes, n => n.transform.up));
        if (tangent.sqrMagnitude < 1e-12f) return nodes[s].transform.rotation;
        return Quaternion.LookRotation(tangent, up);
    }

    // Coarse samples, then `iterations` halving steps around the best one.
    public float GetClosestPointParam(Vector3 p, int iterations) {
        Build();
        int n = Math.Max(1, Segments) * 10;
        float best = 0, bestD = float.MaxValue;
        for (int i = 0; i <= n; i++) Try(i / (float)n, p, ref best, ref bestD);
        float step = 1f / n;
        for (int i = 0; i < iterations; i++, step *= 0.5f) {
            float c = best;
            Try(Math.Max(0, c - step), p, ref best, ref bestD);
            Try(Math.Min(1, c + step), p, ref best, ref bestD);
        }
        return best;
    }

    void Try(float t, Vector3 p, ref float best, ref float bestD) {
        float d = (GetPositionOnSpline(t) - p).sqrMagnitude;
        if (d < bestD) { bestD = d; best = t; }
    }

    internal float NodeDistance(int i) { Build(); return len[Math.Min(i * Steps, len.Length - 1)]; }

    // Maps t (clamped to 0..1) to a segment and its local parameter; false when there is no segment.
    bool Locate(float t, out int seg, out float u) {
        Build();
        seg = 0; u = 0;
        int segs = Segments;
        if (segs == 0) return false;
        t = Math.Clamp(t, 0, 1);
        float total = len[len.Length - 1], k;
        if (total <= 0) k = t * segs * Steps;
        else {
            float d = t * total;
            int j = Array.BinarySearch(len, d);
            if (j < 0) j = ~j - 1;
            j = Math.Clamp(j, 0, len.Length - 2);
            float span = len[j + 1] - len[j];
            k = j + (span > 0 ? Math.Clamp((d - len[j]) / span, 0, 1) : 0);
        }
        seg = Math.Min((int)(k / Steps), segs - 1);
        u = k / Steps - seg;
        return true;
    }

    // Rebuilds the arc-length table when a node moved, or nodes changed.
    void Build() {
        // In this stub every query compares the node positions with the cached points.
        // SuperSplines refreshes a spline on the schedule set by its updateMode.
        var nodes = SplineNodes;
        bool same = nodes.Length == pts.Length;
        for (int i = 0; same && i < nodes.Length; i++) same = nodes[i].transform.position == pts[i];
        if (same) return;
        pts = Array.ConvertAll(nodes, n => n.transform.position);
        int segs = Segments;
        len = new float[segs * Steps + 1];
        Vector3 prev = pts.Length > 0 ? pts[0] : Vector3.zero;
        for (int k = 1; k < len.Length; k++) {
            int s = (k - 1) / Steps;
            Vector3 q = hermite.InterpolateVector((k - s * Steps) / (float)Steps, s, false, pts);
            len[k] = len[k - 1] + (q - prev).magnitude;
            prev = q;
        }
    }
}
