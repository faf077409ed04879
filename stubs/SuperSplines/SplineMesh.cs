// Stand-in for SuperSplines' SplineMesh and mesh modifiers: a base mesh bent along a spline, segmentCount copies end to end.
using System;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class SplineMesh : MonoBehaviour {
    public Spline spline;
    public Mesh baseMesh;
    public int segmentCount = 50;
    Mesh mesh;

    // Rebuilt every frame: nodes and modifiers may change at any time.
    void LateUpdate() {
        if (mesh == null) GetComponent<MeshFilter>().sharedMesh = mesh = new Mesh();
        mesh.Clear();
        if (spline == null || baseMesh == null || segmentCount <= 0) return;
        Vector3[] bv = baseMesh.vertices;
        Vector2[] buv = baseMesh.uv;
        int[] bt = baseMesh.triangles;
        float zMin = float.MaxValue, zMax = float.MinValue;
        foreach (var v in bv) { zMin = Math.Min(zMin, v.z); zMax = Math.Max(zMax, v.z); }
        float depth = zMax > zMin ? zMax - zMin : 1;
        var mods = GetComponents<SplineMeshModifier>();
        int n = bv.Length;
        var verts = new Vector3[n * segmentCount];
        var uv = new Vector2[verts.Length];
        var tris = new int[bt.Length * segmentCount];
        for (int s = 0; s < segmentCount; s++) {
            for (int i = 0; i < n; i++) {
                float param = (s + (bv[i].z - zMin) / depth) / segmentCount;
                Vector3 local = new Vector3(bv[i].x, bv[i].y, 0);
                foreach (var m in mods) local = m.ModifyVertex(this, local, param);
                Vector3 world = spline.GetPositionOnSpline(param) + spline.GetOrientationOnSpline(param) * local;
                verts[s * n + i] = transform.InverseTransformPoint(world);
                if (buv.Length == n) uv[s * n + i] = buv[i];
            }
            for (int i = 0; i < bt.Length; i++) tris[s * bt.Length + i] = bt[i] + s * n;
        }
        mesh.vertices = verts;
        mesh.uv = uv;
        mesh.triangles = tris;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }
}

// vertex is the cross-section offset (x, y; z = 0) at splineParam in 0..1.
public abstract class SplineMeshModifier : MonoBehaviour {
    public abstract Vector3 ModifyVertex(SplineMesh splineMesh, Vector3 vertex, float splineParam);
}

// Scales the cross-section by 1 + 0.5·sinMultiplicator·sin(20·param + offset).
public class SplineSineScaleModifier : SplineMeshModifier {
    public float offset;
    public float sinMultiplicator = 1;

    public override Vector3 ModifyVertex(SplineMesh splineMesh, Vector3 vertex, float splineParam) =>
        vertex * (1 + 0.5f * sinMultiplicator * MathF.Sin(splineParam * 20 + offset));
}

// Turns the cross-section one full turn over the spline, shifted by twistOffset turns.
public class SplineTwistModifier : SplineMeshModifier {
    public float twistOffset;

    public override Vector3 ModifyVertex(SplineMesh splineMesh, Vector3 vertex, float splineParam) =>
        Quaternion.AngleAxis((splineParam + twistOffset) * 360, Vector3.forward) * vertex;
}
