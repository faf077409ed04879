// The components scene "main" holds: sky, radar, shadows, the tutorial's path and arrow, health bars, effects.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// xUnit builds a new instance for each test and disposes it afterwards, so Dispose fails any test
/// that left errors in Engine.errors.
/// </summary>
public class SceneComponentTests : IDisposable {
    public void Dispose() => Assert.Empty(Engine.errors);
    static Transform cam => Camera.main.transform;
    static void near(Vector3 a, Vector3 b, float d = 0.05f) => Assert.InRange(Vector3.Distance(a, b), 0, d);

    /// <summary>
    /// Satellite is added to the selected weapons before the scene loads. Without the tutorial,
    /// every crisis tutorial is marked as already shown once the scene is up, so none can break
    /// into the test.
    /// </summary>
    static void start(bool tutor = false) {
        Play.start();
        MainData.skipTutor = !tutor;
        MainData.testMode = true;
        MainData.weaponSelectedList.Add(MainData.weaponList.Find(w => w.name == "satellite"));
        Play.run("scene main");
        if (!tutor) foreach (var c in GameController.instance.gameLibrary.crisises) MainData.markShownTutor(c.name);
    }

    [Fact]
    public void SkyFollowsTheCameraAngleAndShadowsLieOnTheGround() {
        start();
        var sky = Object.FindObjectOfType<SkyManager>();
        // The upright start gives sky value 0.00, and the 72 shadows are cast by the scene's own
        // objects.
        Assert.Contains("sky: 0.00, stars hidden, shadows: 72", Play.run("wait 1", "status"));
        Play.run("click WeaponButton(Clone) 4", "drag 640 200 640 560", "wait 2");
        Assert.Equal(0, Quaternion.Angle(cam.rotation, Object.FindObjectOfType<FaceToCamera>().transform.rotation), 1);
        // The pointer is the camera's tilt from world up scaled to 0..1: upright gives 0, a 90°
        // tilt gives 0.5 and upside down gives 1. Both sky materials must get this same value.
        float pointer = Vector3.Angle(Vector3.up, cam.up) / 180;
        Assert.InRange(pointer, 0.4f, 1);
        Assert.Equal(pointer, sky.background.sharedMaterial.GetFloat("_Pointer"), 3);
        Assert.Equal(pointer, Object.FindObjectOfType<SkyPaint>().GetComponent<Renderer>().sharedMaterial.GetFloat("_Pointer"), 3);
        Assert.True(sky.starSystem.gameObject.activeSelf);
        var tint = sky.starSystem.GetComponent<ParticleSystemRenderer>().material.GetColor("_TintColor");
        // Star alpha is the appear curve at the pointer, halved: a curve value of 0.8 gives 0.4.
        Assert.Equal(sky.starAppearCurve.Evaluate(pointer) * 0.5f, tint.a, 3);
        Play.run("drag 640 560 640 200", "wait 2");
        Assert.Contains("stars hidden", Play.run("status"));

        // The probe stands 90 units out on −z with scale 2.
        var probe = new GameObject("probe", typeof(ShadowObject));
        probe.transform.position = new Vector3(0, 0, -90);
        probe.transform.localScale = Vector3.one * 2;
        var shadows = new ParticleSystem.Particle[100];
        Play.run("wait 0.1");
        int n = Object.FindObjectOfType<ShadowManager>().GetComponent<ParticleSystem>().GetParticles(shadows);
        Assert.Equal(73, n);
        var p = shadows[ShadowObject.list.IndexOf(probe.GetComponent<ShadowObject>())];
        // The probe's shadow is pulled in along its own direction to radius 62 and takes its size
        // from the probe's scale (2). Every other shadow has size 6 on the same sphere.
        near(new Vector3(0, 0, -62), p.position);
        Assert.Equal(2, p.startSize);
        Assert.Equal(72, shadows.Count(s => s.startSize == 6 && Math.Abs(s.position.magnitude - 62) < 0.01f));
        Object.Destroy(probe);
        // Once the probe is destroyed its particle goes, and the count is back to 72.
        Assert.Contains("shadows: 72", Play.run("wait 0.1", "status"));
    }

    [Fact]
    public void TutorialPathLeadsFromTheViewToTheTargetUnderItsArrow() {
        start(tutor: true);
        // The waits, the drag and the two Next clicks step the tutorial to the point where it
        // shows the leading path.
        Play.run("wait 17.5", "drag 400 360 900 360", "wait 17", "click TutorialNext", "click TutorialNext", "wait 0.5");
        var lib = GameController.instance.tutorLibrary;
        var ball = lib.arrow.target;
        Assert.True(lib.leadingPath.gameObject.activeSelf);
        Assert.Equal(10, Vector3.Distance(ball.position, lib.arrow.transform.position), 2);
        Assert.True(lib.arrow.transform.position.magnitude > ball.position.magnitude); // above it, away from the globe

        // Where the view's line meets the touch sphere (radius 68) that the game's raycast stands for.
        RaycastHit view;
        Physics.Raycast(Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.4f)), out view, 9999, 1 << LayerMask.NameToLayer("Touch"));
        var mesh = lib.leadingPath.GetComponent<MeshFilter>().sharedMesh;
        var v = mesh.vertices;
        // The path has one cross-section for every 5° from the view point to the ball, plus one,
        // with two vertices each. A 42° arc gives ceil(8.4) + 1 = 10 sections, so 20 vertices.
        Assert.Equal(2 * (Mathf.CeilToInt(Vector3.Angle(view.point, ball.up) / 5) + 1), v.Length);
        // The path starts at radius 70 above the view point and ends at radius 60 along ball.up.
        // Each pair of vertices is 4 units apart, and every normal points away from the globe.
        near(view.point.normalized * 70, (v[0] + v[1]) / 2, 0.5f);
        near(ball.up * 60, (v[v.Length - 1] + v[v.Length - 2]) / 2, 0.5f);
        Assert.Equal(4, Vector3.Distance(v[0], v[1]), 2);
        Assert.All(mesh.normals.Zip(v), p => Assert.True(Vector3.Dot(p.First, p.Second) > 0));
        // The texture offset has moved negative by this time, so the path texture scrolls.
        Assert.True(lib.leadingPath.GetComponent<Renderer>().material.mainTextureOffset.y < 0);
    }

    [Fact]
    public void AlienHealthBarFollowsItHidesBehindTheGlobeAndGoesWithIt() {
        start();
        Play.run("click spawn_alien", "wait 1");
        var alien = Object.FindObjectOfType<Alien>();
        // Single needs exactly one health bar with a target, which is the alien's.
        var bar = Object.FindObjectsOfType<HealthUI>().Single(h => h.target);
        near(alien.transform.position + alien.transform.up * 25, bar.transform.position);
        Assert.Equal(0, Quaternion.Angle(cam.rotation, bar.transform.rotation), 1);
        var shown = bar.GetComponent<Renderer>();
        // The local function drags the globe at most 8 times until the alien is far enough toward
        // the requested side, measured by its dot product with the camera. It then checks that the
        // bar is drawn only in front.
        void turn(bool front) {
            for (int i = 0; i < 8 && Vector3.Dot(alien.transform.position, cam.position) * (front ? 1 : -1) < 0.7f * 62 * 170; i++)
                Play.run("drag 340 360 940 360", "wait 1");
            Assert.Equal(front, shown.enabled);
        }
        turn(false);
        turn(true);

        // A hit adds a second, flashing material whose alpha is near 0.3 after 0.2 s. After 0.4 s
        // more the alpha has reached 0, and both the material and the FlashEffect are gone.
        alien.damage(new DamageData { damage = 1 });
        var look = alien.vehicle.GetComponent<Renderer>();
        Play.run("wait 0.2");
        var flash = look.sharedMaterials.Last();
        Assert.Equal(2, look.sharedMaterials.Length);
        Assert.InRange(flash.GetColor("_TintColor").a, 0.25f, 0.35f);
        Play.run("wait 0.4");
        Assert.True(flash.GetColor("_TintColor").a <= 0 && !alien.vehicle.GetComponent<FlashEffect>());
        Assert.Single(look.sharedMaterials);

        alien.damage(new DamageData { damage = 20 });
        Play.run("wait 3");
        // A destroyed Unity object compares as false, so both the alien and its bar are removed
        // after the fatal hit.
        Assert.False(alien);
        Assert.False(bar);
    }

    [Fact]
    public void EffectsGrowFadeTrailSpinAndEndThemselves() {
        start();
        // groundTap scans along the screen's middle row from x 400 in 7-pixel steps for the first
        // ray that hits layer 9.
        Play.run(Play.groundTap());
        var tap = GameObject.Find("TapEffect(Clone)");
        // The tap effect starts near half scale, reaches about full scale at 0.5 s and has
        // destroyed itself by 1 s.
        Assert.InRange(tap.transform.localScale.x, 0.5f, 0.6f);
        Play.run("wait 0.5");
        Assert.InRange(tap.transform.localScale.x, 1, 1.1f);
        Play.run("wait 0.5");
        Assert.False(tap);

        CountryBall.list[0].die();
        Play.run("wait 0.1");
        var smoke = GameObject.Find("Smoke(Clone)");
        Play.run("wait 2");
        // `is not null` checks the C# reference, while `!smoke` uses Unity's destroyed test, so
        // the smoke existed and has destroyed itself.
        Assert.True(smoke is not null && !smoke);

        var go = new GameObject("trail", typeof(LineRenderer), typeof(SmokeLine), typeof(SimpleRotate));
        go.transform.position = new Vector3(0, 80, 0);
        go.GetComponent<SmokeLine>().velocity = new Vector3(0, 0, 6);
        go.GetComponent<SimpleRotate>().rotation = new Vector3(0, 90, 0);
        Play.run("wait 0.5");
        // Turning at 90° a second, the trail faces 45° after 0.5 s.
        Assert.Equal(45, go.transform.localEulerAngles.y, 0);
        Play.run("wait 2");
        var line = go.GetComponent<LineRenderer>();
        // After 2.5 s the line holds about 30 points, with its first near (0, 80, 0.2) and its
        // last at z 6.
        Assert.InRange(line.positionCount, 29, 31);
        near(new Vector3(0, 80, 0.2f), line.GetPosition(0));
        Assert.Equal(6, line.GetPosition(line.positionCount - 1).z, 0);
    }
}
