// Stand-in for SuperSplines' BaryCentricDistance: the closest point on a mesh's triangles to a point.
using UnityEngine;

public class BaryCentricDistance {
    public struct Result {
        public int triangle;
        public Vector3 closestPoint;
    }

    readonly Vector3[] v;
    readonly int[] tri;

    public BaryCentricDistance(Mesh mesh) { v = mesh.vertices; tri = mesh.triangles; }

    public Result GetClosestTriangleAndPoint(Vector3 p) {
        var r = new Result();
        float best = float.MaxValue;
        for (int i = 0; i + 2 < tri.Length; i += 3) {
            Vector3 c = Closest(p, v[tri[i]], v[tri[i + 1]], v[tri[i + 2]]);
            float d = (c - p).sqrMagnitude;
            if (d < best) { best = d; r.triangle = i / 3; r.closestPoint = c; }
        }
        return r;
    }

    // Voronoi regions of the triangle (Ericson, Real-Time Collision Detection, 5.1.5).
    static Vector3 Closest(Vector3 p, Vector3 a, Vector3 b, Vector3 c) {
        Vector3 ab = b - a, ac = c - a, ap = p - a, bp = p - b, cp = p - c;
        float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
        if (d1 <= 0 && d2 <= 0) return a;
        float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
        if (d3 >= 0 && d4 <= d3) return b;
        float vc = d1 * d4 - d3 * d2;
        if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
        float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
        if (d6 >= 0 && d5 <= d6) return c;
        float vb = d5 * d2 - d1 * d6;
        if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
        float va = d3 * d6 - d5 * d4;
        if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return b + (c - b) * ((d4 - d3) / (d4 - d3 + d5 - d6));
        float den = 1 / (va + vb + vc);
        return a + ab * (vb * den) + ac * (vc * den);
    }
}
