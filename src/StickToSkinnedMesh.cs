/*
 * Pins this object to the nearest point on the skin of the parent ball's skinned mesh, then
 * parents it to a bone of that triangle so it follows the animation. The work starts a frame after
 * Start. It uses one static Mesh that all instances bake into, and the mesh is cleared afterwards.
 */
using System.Collections;
using UnityEngine;

public class StickToSkinnedMesh : MonoBehaviour {
    BaryCentricDistance.Result result;

    SkinnedMeshRenderer renderer;
    public static Mesh mesh;
    Vector3[] bakedVertices;
    // Use this for initialization
    void Start() {
        // Without a CountryBallBase above it, the component removes itself and does nothing.
        var parent = GetComponentInParent<CountryBallBase>();
        if (parent == null) {
            Destroy(this);
            return;
        }
        StartCoroutine("doThing");
    }

    IEnumerator doThing() {
        yield return null;
        var ball = GetComponentInParent<CountryBallBase>();
        renderer = ball.renderer;
        if (mesh == null) {
            mesh = new Mesh();
        }
        // Bakes the current pose, so the closest point matches what is shown.
        renderer.BakeMesh(mesh);
        BaryCentricDistance closestPointCalculator = new BaryCentricDistance(mesh);

        result = closestPointCalculator.GetClosestTriangleAndPoint(renderer.transform.InverseTransformPoint(transform.position));
        var index = mesh.triangles[result.triangle * 3];
        transform.position = renderer.transform.TransformPoint(result.closestPoint);
        bakedVertices = mesh.vertices;
        // The bone comes from boneIndex0 of the triangle's first vertex.
        transform.parent = renderer.bones[ball.renderer.sharedMesh.boneWeights[index].boneIndex0];
        mesh.Clear();
    }
}
