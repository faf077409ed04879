/*
 * Recomputes mesh UVs every frame by projecting the vertices onto a rectangle set by offset,
 * rotation and mappingSize. Start replaces the filter's mesh with a copy, so the source mesh is
 * not edited, and marks the copy dynamic for frequent updates.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class RealTimePlanarMapping : MonoBehaviour {
    public Vector2 mappingSize = Vector2.one;
    public Vector3 rotation;
    public Vector3 offset;
    public Mesh originalMesh;
    private Mesh mesh;
    void Start() {
        var filter = GetComponent<MeshFilter>();
        // Without an assigned source, the mesh already on the filter is used.
        if (originalMesh == null) { originalMesh = filter.sharedMesh; }
        mesh = Instantiate(originalMesh);
        filter.sharedMesh = mesh;
        mesh.MarkDynamic();
    }
    void OnDestroy() {
        // The mesh copy belongs to this instance alone.
        Destroy(mesh);
    }
    void LateUpdate() {
        var verts = mesh.vertices;
        var uvs = mesh.uv;
        var inv = Quaternion.Inverse(Quaternion.Euler(rotation));
        for (int i = 0; i < verts.Length; i++) {
            // Moves the vertex into the plane's frame. X and Y are scaled by mappingSize and
            // shifted by 0.5, so the rectangle covers UV 0 to 1. For example, size (2, 2) with no
            // rotation maps offset + (1, 0, 0) to (1, 0.5).
            var pos = inv * (verts[i] - offset);
            uvs[i] = new Vector2(pos.x / mappingSize.x + 0.5f, pos.y / mappingSize.y + 0.5f);
        }
        mesh.uv = uvs;
    }
    /// <summary>
    /// Draws the mapping rectangle in local space.
    /// </summary>
    private void OnDrawGizmosSelected() {
        var p1 = transform.TransformPoint(offset + Quaternion.Euler(rotation) * new Vector3(-mappingSize.x / 2, -mappingSize.y / 2, 0));
        var p2 = transform.TransformPoint(offset + Quaternion.Euler(rotation) * new Vector3(mappingSize.x / 2, -mappingSize.y / 2, 0));
        var p3 = transform.TransformPoint(offset + Quaternion.Euler(rotation) * new Vector3(mappingSize.x / 2, mappingSize.y / 2, 0));
        var p4 = transform.TransformPoint(offset + Quaternion.Euler(rotation) * new Vector3(-mappingSize.x / 2, mappingSize.y / 2, 0));
        Gizmos.DrawLine(p1, p2);
        Gizmos.DrawLine(p2, p3);
        Gizmos.DrawLine(p3, p4);
        Gizmos.DrawLine(p4, p1);
    }
}
