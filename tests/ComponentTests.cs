// Scene components on the plainest objects they read, or in the scene holding them.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : IDisposable {
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so any error the engine
    /// recorded during a test fails that test at the end.
    /// </summary>
    public void Dispose() => Assert.Empty(Engine.errors);

    static void reset() {
        Engine.Reset();
        // A fresh random file for each reset, so prefs saved by one test are never read by the
        // next.
        PlayerPrefs.filePath = Path.GetTempPath() + Path.GetRandomFileName();
    }
    // Added inactive: fields are set before Awake, as a scene file would.
    static T place<T>(Transform parent = null, params Type[] more) where T : Component {
        var g = new GameObject("o", more);
        g.SetActive(false);
        // worldPositionStays false keeps the new object at local zero under the parent; with a
        // null parent it stays at the root.
        g.transform.SetParent(parent, false);
        return g.AddComponent<T>();
    }
    /// <summary>
    /// Call this after the fields are set, so the components wake with them in place.
    /// </summary>
    static void on(params Component[] c) { foreach (var x in c) x.gameObject.SetActive(true); }
    /// <summary>
    /// Unlike place, the object is active when the component is added.
    /// </summary>
    static T add<T>(params Type[] more) where T : Component => new GameObject("o", more).AddComponent<T>();
    static Material mat() => new Material(Shader.Find("x"));
    static Vector3 v(float x, float y, float z = 0) => new Vector3(x, y, z);
    /// <summary>
    /// Checks the second AudioSource on the music controller; if no such object exists, ?. gives
    /// null and the comparison gives false.
    /// </summary>
    static bool sounding() => GameObject.Find("MusicSoundController")?.GetComponents<AudioSource>()[1].isPlaying == true;
    /// <summary>
    /// Compares by distance with a 1e-3 tolerance, and the failure message shows both vectors.
    /// </summary>
    static void near(Vector3 a, Vector3 b) => Assert.True((a - b).magnitude < 1e-3f, a + " != " + b);

    [Fact]
    public void OutlineAndRingPulse() {
        reset();
        var outline = mat();
        var r = add<MeshRenderer>();
        r.sharedMaterials = new[] { mat(), outline };
        r.gameObject.AddComponent<FlashingOutline>().originalMaterial = outline;
        var ring = add<Image>(typeof(RectTransform));
        ring.color = new Color(1, 1, 1, 0.8f);
        ring.gameObject.AddComponent<UIFlashingRIng>();
        // Outline white to black and back in 2 s; ring alpha and scale, a growing fade each 1 s.
        string state() => $"{r.sharedMaterials[1].GetColor("_OutlineColor").b:0.00} {ring.color.a:0.00} {ring.transform.localScale.x:0.00}";
        Engine.Run(1.2f);
        // At 1.2 s the outline has risen 0.2 s back from black (0.20), and the ring is 0.2 s into
        // its cycle: alpha 0.8 × 0.8 = 0.64, scale 1.20.
        Assert.Equal("0.20 0.64 1.20", state());
        Engine.Run(2.4f);
        // At 3.6 s in all, the outline is 1.6 s into its 2 s cycle (0.60) and the ring 0.6 s into
        // its cycle: alpha 0.8 × 0.4 = 0.32, scale 1.60.
        Assert.Equal("0.60 0.32 1.60", state());
        // The colour was set on the material now in slot 1, so the material handed to
        // FlashingOutline no longer sits there and never got the property.
        Assert.False(outline.HasProperty("_OutlineColor"));
    }

    [Fact]
    public void ButtonsKeysClipEventsAndWeaponPanel() {
        reset();
        var b = new Button[4];
        var log = "";
        var panel = add<BottomWeaponPanel>();
        for (int i = 0; i < 4; i++) {
            // Copies the loop variable, so each listener logs its own index instead of the final
            // value of i.
            int n = i;
            b[i] = place<Button>(panel.transform, typeof(RectTransform), typeof(Image));
            // shown reads child 0's local y, so every button gets a child to move.
            new GameObject().transform.SetParent(b[i].transform);
            var a = b[i].gameObject.AddComponent<AndroidButton>();
            (a.backButton, a.menuButton) = (i == 0, i == 1);
            b[i].onClick.AddListener(() => { log += n; panel.tapButton(n); });
        }
        on(b);
        (panel.buttonTap, panel.buttonDrone, panel.buttonMinigun, panel.buttonNuke, panel.spriteOn) = (b[0], b[1], b[2], b[3], new Sprite());
        panel.gameObject.AddComponent<AddButtonSound>().sound = new AudioClip { length = 1 };
        string shown() => string.Concat(b.Select(x => (x.GetComponent<Image>().sprite ? " on" : " off") + x.transform.GetChild(0).localPosition.y));
        Engine.Frame();
        // Only the tap button starts lit, with its child at 42; the others are off with their
        // children at 50.
        Assert.Equal(" on42 off50 off50 off50", shown());
        // Logs "2" and plays the 1 s click sound added by AddButtonSound.
        b[2].onClick.Invoke();
        Assert.True(sounding());
        // Escape presses the back button (b[0]) and Menu presses b[1], so the log grows to "201"
        // and b[1] becomes the lit one.
        Input.PressKey(KeyCode.Escape);
        Engine.Frame();
        Input.PressKey(KeyCode.Menu);
        Engine.Frame();
        Assert.Equal(" off50 on42 off50 off50", shown());
        // Lets the click sound end, so sounding() at the end can only come from the AnimationAudio
        // clip.
        Engine.Run(1.1f);
        panel.gameObject.AddComponent<AnimationAudio>().playAudio(new AudioClip { length = 1 });
        var m = panel.gameObject.AddComponent<AnimationMessager>();
        (m.onTriggered = new AnimationMessager.MessageEvent()).AddListener(x => log += x);
        m.trigger("throw");
        Assert.True(sounding() && log == "201throw");
    }

    [Fact]
    public void RenderQueueFlagAndSkinStick() {
        reset();
        var a = mat();
        var r = add<MeshRenderer>();
        r.sharedMaterials = new[] { a, a };
        r.gameObject.AddComponent<ForceRenderQuene>().renderQueue = 3100;
        var ball = place<CountryBallBase>();
        ball.transform.position = v(10, 0);
        var sr = ball.renderer = ball.gameObject.AddComponent<SkinnedMeshRenderer>();
        sr.sharedMaterial = mat();
        // The flat triangle's first vertex is on bone 1.
        var w = new BoneWeight[4];
        w[3].boneIndex0 = 1;
        sr.sharedMesh = new Mesh { vertices = new[] { v(-1, 0), v(1, 0), v(0, 2), v(0, 0, 2) }, triangles = new[] { 0, 1, 2, 3, 0, 1 }, boneWeights = w };
        sr.bones = new[] { ball.transform, new GameObject().transform };
        var hat = place<GetCountryMaterial>(ball.transform, typeof(MeshRenderer));
        hat.GetComponent<Renderer>().sharedMaterials = new[] { hat.replaceMaterial = mat(), a };
        var pin = place<StickToSkinnedMesh>(ball.transform);
        pin.transform.localPosition = v(0.1f, 0.3f, 1);
        on(ball, hat, pin);
        Engine.Run(0.1f);
        // Both slots got 3100, yet the shared material a is unchanged and the component is gone,
        // so each slot now holds its own copy.
        Assert.All(r.sharedMaterials, m => Assert.Equal(3100, m.renderQueue));
        Assert.False(a.renderQueue == 3100 || r.GetComponent<ForceRenderQuene>());
        // The hat's replaceMaterial slot becomes the ball's flag material, and slot 1 keeps a.
        Assert.Equal(new[] { ball.getFlagMaterial(), a }, hat.GetComponent<Renderer>().sharedMaterials);
        Assert.Equal(sr.bones[1], pin.transform.parent);
        // The pin starts at (10.1, 0.3, 1) in world space and is pulled onto triangle {3, 0, 1},
        // which lies in the y = 0 plane, so it lands at (10.1, 0, 1), parented to bone 1.
        near(v(10.1f, 0, 1), pin.transform.position);
    }

    [Fact]
    public void ArcherAndWorldCanvasFollowTheView() {
        reset();
        var cam = add<Camera>();
        (cam.transform.position, cam.transform.rotation) = (v(0, 0, -10), Quaternion.Euler(0, 90, 0));
        var archer = add<CameraArcher>();
        archer.transform.position = v(15, 2, -7);
        (archer.camera, archer.horizontal, archer.horizontalValue, archer.verticalValue) = (cam, true, 0.25f, 0.9f);
        var resize = add<WorldCanvasResize>(typeof(RectTransform));
        var canvas = (RectTransform)resize.transform;
        (canvas.position, resize.positionRef, resize.projectRef) = (v(20, 3, 4), cam, cam);
        Engine.Frame();
        // Depth 15, a quarter across, y kept; the canvas 20 deep fills the view's height.
        float tan30 = 0.57735f;
        // The camera at z −10 looks along +x. At depth 15 the half width is 15·tan30·16/9, and a
        // quarter across lies half of that toward +z.
        near(v(15, 2, -10 + 15 * tan30 * 16 / 9 / 2), archer.transform.position);
        // The canvas keeps a height of 600 and takes the 16:9 view's width.
        near(v(600 * 16 / 9f, 600), canvas.sizeDelta);
        // Moved onto the view axis at its depth of 20.
        near(v(20, 0, -10), canvas.position);
        // The view height at depth 20 is 2·20·tan30 = 40·tan30, spread over the canvas's 600
        // units.
        Assert.Equal(40 * tan30 / 600, canvas.localScale.y, 5);
    }

    [Fact]
    public void StringTrailsItsParentThenSettles() {
        reset();
        var root = new GameObject().transform;
        var s = place<StringPhysics>(root);
        // A chain of two 1-unit links: j0 hangs from root and j1 from j0.
        var j = s.joints = new[] { new GameObject().transform, new GameObject().transform };
        j[0].SetParent(root, false);
        j[1].SetParent(j[0], false);
        j[0].localPosition = j[1].localPosition = v(0, -1);
        on(s);
        // A frame at rest before the parent jumps 2 units to the right.
        Engine.Frame();
        root.position = v(2, 0);
        Engine.Frame();
        // Swung behind the moved parent.
        Assert.True(j[0].position.x < 1.5f && j[1].position.x < j[0].position.x);
        Engine.Run(10);
        // After 10 s both links hang straight again under the moved root: (2, −1 − 1).
        near(v(2, -2), j[1].position);
    }

    [Fact]
    public void PlanarMappingFollowsTheRoll() {
        Play.start();
        MainData.testMode = MainData.skipTutor = true;
        Play.run("scene main", "click spawn_new_world_order", "click TutorialNext");
        var map = UnityEngine.Object.FindObjectsOfType<NewWorldOrder>().Last().bottomMapping;
        // Waits up to 20 × 0.5 s for the mapping to start rolling.
        for (int i = 0; i < 20 && map.rotation == Vector3.zero; i++) Play.run("wait 0.5");
        // Mid-roll, time stopped: its gizmo's corners (default size and offset) map to UV 0 and 1.
        Time.timeScale = 0;
        var mesh = map.GetComponent<MeshFilter>().sharedMesh;
        var uv = new[] { v(0, 0), v(1, 0), v(1, 1), v(0, 1) };
        // Each corner of the unit square, centred and turned by the mapping's rotation, so undoing
        // that rotation gives back the corner as its UV.
        mesh.vertices = uv.Select(c => Quaternion.Euler(map.rotation) * (c - v(0.5f, 0.5f))).ToArray();
        Engine.Frame();
        for (int i = 0; i < 4; i++) near(uv[i], mesh.uv[i]);
        // The copy kept as originalMesh still has four zero UVs; only the filter's mesh is
        // written.
        Assert.Equal(new Vector2[4], map.originalMesh.uv);
    }

    [Fact]
    public void MenuBallIdlesAgainAfterTheHaircut() {
        Play.start();
        MainData.unlockCountry(MainData.countrySearchList["russia"]);
        Play.run("scene menu", "click AvatarButton", "wait 1.5", "click Avatar_russia", "wait 0.5");
        var un = GameObject.Find("UnitedNations").GetComponent<Animation>();
        Assert.True(un.IsPlaying("haircut"));
        Play.run("wait 1");
        // One second later the haircut has given way to idle.
        Assert.True(un.IsPlaying("idle"));
        // A micronation ball keeps its size each time it is enabled again.
        var ball = un.GetComponent<CountryBallBackground>();
        ball.country = MainData.countrySearchList["sealand"];
        ball.gameObject.SetActive(false);
        ball.gameObject.SetActive(true);
        // Taken after the first re-enable; the second cycle must leave it unchanged.
        var size = ball.transform.localScale;
        ball.gameObject.SetActive(false);
        ball.gameObject.SetActive(true);
        Assert.Equal(size, ball.transform.localScale);
    }
}
