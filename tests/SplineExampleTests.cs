// The SuperSplines examples: each placed on the plainest objects, driven by keys and time.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Dispose runs after each test and fails it if the engine logged errors.
/// </summary>
public class SplineExampleTests : IDisposable {
    public void Dispose() => Assert.Empty(Engine.errors);

    /// <summary>
    /// The spline gets one node for each point, in order. When custom is given, it needs at least
    /// as many entries as there are points, because the values are matched by index.
    /// </summary>
    static Spline spline(float[] custom, params Vector3[] at) {
        var s = new GameObject("spline").AddComponent<Spline>();
        for (int i = 0; i < at.Length; i++) {
            var g = s.AddSplineNode();
            g.transform.position = at[i];
            if (custom != null) g.GetComponent<SplineNode>().customValue = custom[i];
        }
        return s;
    }
    static T place<T>(Vector3 at = default) where T : Component {
        var g = new GameObject(typeof(T).Name);
        g.transform.position = at;
        return g.AddComponent<T>();
    }
    static void near(Vector3 expected, Vector3 actual, float eps = 0.02f) =>
        Assert.True((expected - actual).magnitude < eps, $"{expected} != {actual}");
    /// <summary>
    /// Each vertex's distance from the x axis, which the line runs along.
    /// </summary>
    static float[] radii(Mesh m) => m.vertices.Select(v => new Vector2(v.y, v.z).magnitude).ToArray();

    [Fact]
    public void Animators_keepToTheCurve() {
        Engine.Reset();
        var line = spline(new[] { 0, 0.5f, 1 }, Vector3.zero, new Vector3(10, 0, 0), new Vector3(20, 0, 0));
        var colour = place<SplineAnimatorCustomValue>();
        colour.spline = line;
        // The renderer is given a material of its own for the animator to tint.
        colour.GetComponent<Renderer>().sharedMaterial = new Material((Shader)null);
        var car = place<CarAnimator>();
        car.spline = line;
        var follower = place<SplineAnimatorClosestPoint>();
        follower.spline = line;
        follower.target = new GameObject("target").transform;
        follower.target.position = new Vector3(7, 3, 0);
        var falling = place<Rigidbody>(new Vector3(10, -2, 0));
        falling.gameObject.AddComponent<SplineGravitySimulator>().spline = line;
        var vectors = place<VectorArrayInterpolation>();
        vectors.vectorData = new[] { Vector3.zero, new Vector3(1, 2, 0), new Vector3(2, 0, 0), new Vector3(3, 2, 0), new Vector3(4, 0, 0) };
        vectors.animatedObject = new GameObject("animated").transform;

        Engine.Run(0.25f, 0.05f);
        // The interpolated object reaches vectorData[1] at 0.25 s and vectorData[2] at 0.5 s, so
        // each entry takes a quarter second.
        near(vectors.vectorData[1], vectors.animatedObject.position);
        // The follower takes the point on the line closest to its target: (7, 3, 0) gives (7, 0,
        // 0), and later (13, −4, 2) gives (13, 0, 0).
        near(new Vector3(7, 0, 0), follower.transform.position);
        follower.target.position = new Vector3(13, -4, 2);
        Engine.Run(0.25f, 0.05f);
        near(vectors.vectorData[2], vectors.animatedObject.position);
        near(new Vector3(13, 0, 0), follower.transform.position);
        // Half way in distance and in custom value: mid-purple, facing along the line.
        near(new Vector3(10, 0, 0), colour.transform.position);
        near(Vector3.right, colour.transform.forward);
        var c = colour.GetComponent<Renderer>().material.color;
        // The custom value 0.5 at the midpoint gives the colour (0.5, 0, 0.5).
        near(new Vector3(0.5f, 0, 0.5f), new Vector3(c.r, c.g, c.b));
        // Pulled up toward the line, not down by the world's gravity.
        Assert.False(falling.useGravity);
        // Starting at y −2, the body has risen by at least 0.1 and has not passed the line.
        Assert.InRange(falling.position.y, -1.9f, 0);
        Engine.Run(1, 0.05f);
        near(new Vector3(20, 0, 0), colour.transform.position);
        // The car keeps to the left of the line by half the end's custom value.
        near(new Vector3(20, 0, 0.5f), car.transform.position);
    }

    [Fact]
    public void NodesMeshAndBranches_followKeys() {
        Engine.Reset();
        var line = spline(null, Vector3.zero, new Vector3(10, 0, 0));
        var mesh = place<SplineMesh>();
        mesh.spline = line;
        mesh.segmentCount = 6;
        mesh.baseMesh = new Mesh {
            vertices = new[] { new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(-1, 0, 1), new Vector3(1, 0, 1) },
            triangles = new[] { 0, 2, 1, 1, 2, 3 }
        };
        var creator = place<NodeCreator>(new Vector3(10, 0, 0));
        creator.spline = line;
        creator.splineMesh = mesh;
        Func<Mesh> built = () => mesh.GetComponent<MeshFilter>().sharedMesh;

        Input.SetKey(KeyCode.D, true);
        // Holding D for 1 s moves the creator from x 10 to about 14. Space then adds a node there,
        // the segment count goes from 6 to 9, and the mesh now reaches x 14.
        Engine.Run(1);
        Input.SetKey(KeyCode.D, false);
        Input.PressKey(KeyCode.Space);
        Engine.Frame();
        near(new Vector3(14, 0, 0), creator.transform.position, 0.2f);
        Assert.Equal(3, line.SplineNodes.Length);
        Assert.Equal(9, mesh.segmentCount);
        Assert.Equal(14, built().vertices.Max(v => v.x), 1);
        Input.PressKey(KeyCode.X);
        Engine.Frame();
        // X drops a node, and the mesh now starts at x 10, so the node at the origin is the one
        // removed.
        Assert.Equal(2, line.SplineNodes.Length);
        Assert.Equal(10, built().vertices.Min(v => v.x), 1);

        // The twist turns the mesh about the line; the sine then swells and shrinks it.
        mesh.gameObject.AddComponent<AlterTwistMeshModifier>().meshModifier = mesh.gameObject.AddComponent<SplineTwistModifier>();
        Engine.Frame();
        var before = built().vertices;
        Engine.Run(0.5f);
        Assert.True(before.Zip(built().vertices, (a, b) => (a - b).magnitude).Max() > 0.2f);
        // Twisting only turns the vertices about the line: each one stays at distance 1 from the
        // axis to three decimals.
        Assert.All(radii(built()), r => Assert.Equal(1, r, 3));
        mesh.gameObject.AddComponent<AlterSineMeshModifier>().meshModifier = mesh.gameObject.AddComponent<SplineSineScaleModifier>();
        Engine.Frame();
        var swollen = radii(built());
        Engine.Run(0.5f);
        // Over 0.5 s the sine modifier changes at least one vertex's distance from the axis by
        // more than 0.1.
        Assert.True(swollen.Zip(radii(built()), (a, b) => Math.Abs(a - b)).Max() > 0.1f);

        // A trunk forking in two: Up runs 10 units a second, on past the fork into one branch.
        var trunk = spline(null, Vector3.zero, new Vector3(10, 0, 0));
        var fork = place<BranchingSpline>();
        fork.splines.Add(trunk);
        fork.splines.Add(spline(null, new Vector3(10, 0, 0), new Vector3(20, 0, 10)));
        fork.splines.Add(spline(null, new Vector3(10, 0, 0), new Vector3(20, 0, -10)));
        var rider = place<BranchingSplineDemo>();
        rider.bSpline = fork;
        Input.SetKey(KeyCode.UpArrow, true);
        Engine.Run(0.5f);
        // 0.5 s at 10 units a second gives 5 units along the trunk.
        near(new Vector3(5, 0, 0), rider.transform.position, 0.1f);
        Engine.Run(1);
        var branch = rider.bParam.spline;
        Assert.NotEqual(trunk, branch);
        Vector3 p = rider.transform.position;
        // After 1.5 s the rider has gone 10 units to the fork and 5 into a branch. It lies on that
        // branch's curve, about 5 units from the fork point.
        near(branch.GetPositionOnSpline(branch.GetClosestPointParam(p, 10)), p, 0.05f);
        Assert.InRange((p - new Vector3(10, 0, 0)).magnitude, 4.9f, 5.1f);
    }
}
