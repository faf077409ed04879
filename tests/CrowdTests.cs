// Background crowds, date decorations and WhereMerica, placed on the plainest objects.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Each test starts from a reset engine, a prefs file of its own under the temp folder and a fixed
/// random seed. After each test, Dispose fails it if the engine collected any error.
/// </summary>
public class CrowdTests : IDisposable {
    public CrowdTests() {
        Engine.Reset();
        // The path is set before MainData.SelfInit runs, so any prefs that SelfInit touches are
        // this test's own and not left over from another run.
        PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "prefs-" + Path.GetRandomFileName());
        MainData.SelfInit();
        // With a fixed seed the random placements come out the same on every run. The counts and
        // ranges asserted below rely on that.
        Random.InitState(7);
    }
    public void Dispose() => Assert.Empty(Engine.errors);

    // A figure with a flag material and a "top" joint; a scene one is inactive until its fields are set.
    static CountryBallBackground ball(bool prefab = true) {
        var g = prefab ? Engine.CreatePrefab("ball") : new GameObject("ball");
        if (!prefab) g.SetActive(false);
        // "top" is the joint that hatted() looks under. Decorations meant for the head are
        // expected to be parented there.
        Scenes.make("top", g.transform);
        var b = g.AddComponent<CountryBallBackground>();
        b.renderer = g.AddComponent<SkinnedMeshRenderer>();
        b.renderer.sharedMaterial = new Material(Shader.Find("flag"));
        // An empty clip array is given so the figure has a set value rather than a null one.
        b.idleAnimations = new AnimationClip[0];
        return b;
    }
    /// <summary>
    /// True as soon as anything is parented under the "top" joint, for example a hat added by a
    /// decoration system.
    /// </summary>
    static bool hatted(CountryBallBackground b) => b.transform.Find("top").childCount > 0;

    [Fact]
    public void CrowdsFillTheirFloorsAndCoinsRise() {
        var floor = new GameObject("floor").AddComponent<CountriesOnFloor>();
        // The floor stands at (50, 2, 0) and is turned 90 degrees about y. Because the area below
        // is square (20 by 20), the turn does not change the bounds checked later: every x is
        // within 10 of 50 and every z within 10 of 0.
        floor.transform.position = new Vector3(50, 2, 0);
        floor.transform.rotation = Quaternion.Euler(0, 90, 0);
        floor.countrySource = ball();
        // num 12 and radius 3 are checked below. There must be exactly 12 figures, and no two of
        // them may be closer than 3.
        floor.area = new Vector2(20, 20); floor.num = 12; floor.radius = 3;
        var mover = new GameObject("mover").transform;
        // The item's target should stand at startPosition after the first frame and at endPosition
        // after the 6-second run.
        floor.items = new[] { new CountriesOnFloor.TransformItem { target = mover, startPosition = Vector3.up, endPosition = Vector3.right } };
        var iso = new GameObject("iso").AddComponent<CountrysOnFloorIso>();
        iso.transform.position = new Vector3(100, 0, 0);
        // The iso floor reuses the same figure source. Its 6 by 4 area gives the ten grid
        // positions listed further down.
        iso.countrySource = floor.countrySource; iso.area = new Vector2(6, 4);
        var coins = new GameObject("coins").AddComponent<CoinsBackground>();
        coins.transform.position = new Vector3(0, 0, 100);
        coins.coinSource = Engine.CreatePrefab("coin");
        // One frame lets every component here run its start-up before the crowds are read.
        Engine.Frame();

        var balls = floor.GetComponentsInChildren<CountryBallBackground>();
        var figures = balls.Select(b => b.transform.position).ToArray();
        Assert.Equal(12, figures.Length);
        // Each figure lies inside the 20 by 20 square around (50, 0) on x and z, and exactly at
        // the floor height of 2 (within 1e-4).
        Assert.All(figures, p => Assert.True(Math.Abs(p.z) <= 10 && Math.Abs(p.x - 50) <= 10 && Math.Abs(p.y - 2) < 1e-4));
        // The count includes p itself, since its distance to itself is 0. A count of 1 therefore
        // means no other figure is within 3.
        Assert.All(figures, p => Assert.Equal(1, figures.Count(q => Vector3.Distance(p, q) < 3)));
        Assert.All(balls, b => Assert.NotNull(b.getCountry()));
        Assert.Equal(Vector3.up, mover.position);
        // Rows at z -2, 0, 2: three in cell centres, four edge to edge, three.
        var grid = iso.GetComponentsInChildren<CountryBallBackground>().Select(b => b.transform.localPosition).ToArray();
        // Assert.Equal compares the points in child order, so the grid must be laid out row by
        // row. Each point is 2 apart from its neighbour, and the middle row is shifted by 1.
        float[] xs = { -2, 0, 2, -3, -1, 1, 3, -2, 0, 2 }, zs = { -2, -2, -2, 0, 0, 0, 0, 2, 2, 2 };
        Assert.Equal(xs.Zip(zs, (x, z) => new Vector3(x, 0, z)), grid);

        Engine.Run(6); // past the coins' lifespan: older ones are gone
        Assert.Equal(Vector3.right, mover.position);
        // Clones take the prefab name followed by "(", so this picks the spawned coins and leaves
        // out the "coin" prefab itself.
        var live = Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("coin(")).Select(t => t.position).ToArray();
        Assert.InRange(live.Length, 85, 91);
        // Live coins stay in a 5 by 5 square centred on the spawner at (0, 0, 100) and between
        // heights 0 and 5.
        Assert.All(live, p => Assert.True(Math.Abs(p.x) <= 2.5f && Math.Abs(p.z - 100) <= 2.5f && p.y >= 0 && p.y <= 5));
        // At least one coin is above 4.8, which shows the coins have risen close to the top of
        // their range.
        Assert.True(live.Max(p => p.y) > 4.8f);
    }

    // Year-less days relative to today, as the code reads DateTime.Now itself.
    [Theory]
    [InlineData(-1, 1, true)]
    [InlineData(1, 2, false)]
    [InlineData(2, 1, true)]   // over New Year: today reached a year on
    [InlineData(1, -1, false)] // over New Year: all but today
    public void DecoratesItsBallsOnlyInsideItsDateRange(int from, int to, bool inside) {
        // Both figures are built inactive. They are switched on only after the date fields are set
        // (two lines down), so the system sees its range before they wake.
        var balls = new CountryBallBase[] { ball(false), ball(false) };
        var date = new GameObject("date").AddComponent<DateDecorateSystem>();
        // The "m" format gives the month and day without a year. For example, (-1, 1) spans
        // yesterday to tomorrow and contains today, while (1, 2) starts tomorrow and so misses
        // today.
        date.startTime = DateTime.Now.AddDays(from).ToString("m");
        date.endTime = DateTime.Now.AddDays(to).ToString("m");
        date.list = new[] { new DateDecorateSystem.DecorateItem { decorate = Resources.Load<ObjectData>("decoration/top_hat"), balls = balls } };
        foreach (var b in balls) b.gameObject.SetActive(true);
        Engine.Frame();
        // The cast is needed because the array is typed as the base class, while hatted() takes
        // the background figure.
        Assert.All(balls, b => Assert.Equal(inside, hatted((CountryBallBackground)b)));
    }

    [Fact]
    public void WhereMericaHidesOneUsaAndSavesABlankPng() {
        // The current folder is saved so it can be restored in the finally block. A fresh temp
        // folder takes its place as the working folder.
        string cwd = Directory.GetCurrentDirectory(), dir = Directory.CreateTempSubdirectory().FullName;
        Directory.SetCurrentDirectory(dir); // the code writes the PNG to its working folder
        try {
            var w = new GameObject("WhereMerica").AddComponent<WhereMerica>();
            w.cam = new GameObject("cam").AddComponent<Camera>();
            w.testDisplay = new GameObject("display").AddComponent<RawImage>();
            w.countrySource = ball();
            w.america = Resources.Load<CountryData>("country/america");
            w.waldoHat = Resources.Load<ObjectData>("decoration/top_hat");
            // Sixty figures are placed on a 20 by 20 area with radius 2. The spread check below
            // measures how evenly they came out.
            w.total = 60; w.area = new Vector2(20, 20); w.radius = 2;
            // A run of 4.5 seconds is long enough for the crowd to be placed and the PNG to be
            // written.
            Engine.Run(4.5f);

            var crowd = w.GetComponentsInChildren<CountryBallBackground>();
            Assert.Equal(60, crowd.Length);
            var ps = crowd.Select(b => b.transform.position).ToArray();
            // Spread: uniform draws would leave nearest neighbours about 1.4 apart on average.
            Assert.True(ps.Average(p => ps.Where(q => q != p).Min(q => Vector3.Distance(p, q))) > 1.8f);
            // Exactly one figure carries the America country data. It must be named "usa" and wear
            // the hat given as waldoHat.
            var usa = Assert.Single(crowd, b => b.getCountry() == w.america);
            Assert.Equal("usa", usa.name);
            Assert.True(hatted(usa));
            // The camera's render texture and the display's texture are the same object, so the
            // display shows the camera's view.
            Assert.Same(w.cam.targetTexture, w.testDisplay.texture);
            Assert.True(new FileInfo("whereMerica.png").Length > 0);
        } finally {
            // The old working folder is restored first, so the temp folder is no longer current
            // when it is deleted along with its contents.
            Directory.SetCurrentDirectory(cwd);
            Directory.Delete(dir, true);
        }
    }
}
