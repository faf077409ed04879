// The crises of scene "main": each spawned from the test panel, left to harm, then beaten; then their rules.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class CrisisTests {
    /// <summary>
    /// Read at each use, so it follows the controller of the scene loaded last.
    /// </summary>
    static GameController gc => GameController.instance;

    // Scene main in test mode (the test panel shown), the tutorial skipped, with the weapons chosen.
    static void start(params string[] weapons) {
        Play.start();
        MainData.testMode = MainData.skipTutor = true;
        // List.Find gives null for a name not in weaponList; with no names given, the default
        // selection stays.
        if (weapons.Length > 0) MainData.weaponSelectedList = weapons.Select(n => MainData.weaponList.Find(w => w.name == n)).ToList();
        Play.run("scene main");
    }
    static T spawn<T>(string crisis) where T : Component {
        // TutorialNext dismisses the instruction shown for the new crisis; the last object of type
        // T found is taken as the one just spawned.
        Play.run("click spawn_" + crisis, "click TutorialNext");
        return Object.FindObjectsOfType<T>().Last();
    }
    // Drags the globe until c shows within r pixels of the screen's centre (a drag turns it twice as far as the finger went, coasting on after release).
    static void look(Component c, float r = 150) {
        // At most 8 drags; stops as soon as c is on screen and within r pixels of (640, 360).
        for (int i = 0; i < 8 && !(Scenes.seen(c) && ((Vector2)Scenes.screenPoint(c) - new Vector2(640, 360)).magnitude < r); i++) {
            var s = c.GetComponentInChildren<SphereCollider>();
            // The collider's centre in camera space, so yaw and pitch are angles relative to the
            // view.
            var l = Quaternion.Inverse(Camera.main.transform.rotation) * s.transform.TransformPoint(s.center);
            // k is pixels per degree: with a screen width of 1280, k ≈ 3.56, so a yaw of 90° drags
            // 320 px.
            float yaw = (MathF.Atan2(l.x, l.z) * 180 / MathF.PI + 360) % 360 - 180, k = Screen.width / 360f;
            float pitch = MathF.Atan2(l.y, MathF.Sqrt(l.x * l.x + l.z * l.z)) * 180 / MathF.PI;
            // Clamped to ±600 and ±340 px from the centre so the drag stays on screen; the 0.3 s
            // wait lets the coasting turn go on before the next check.
            Play.run($"drag 640 360 {640 + Math.Clamp(yaw * k, -600, 600):0} {360 - Math.Clamp(pitch * k, -340, 340):0}", "wait 0.3");
        }
    }
    // Taps c (looking for it first) until it is beaten or the taps run out.
    static void tap(Component c, int times) {
        // Stops early once c is destroyed (Unity's null comparison) or is a Behaviour that has
        // been disabled.
        for (int i = 0; i < times && c && !(c is Behaviour b && !b.enabled); i++) {
            // Looks for c only when it is off screen, then taps its current screen point, rounded
            // to whole pixels.
            if (!Scenes.seen(c)) look(c);
            var p = Scenes.screenPoint(c);
            Play.run($"tap {p.x:0} {p.y:0}");
        }
    }
    /// <summary>
    /// Clicks the weapon button clone numbered n.
    /// </summary>
    static void weapon(int n) => Play.run("click WeaponButton(Clone) " + n);
    static void waitFor(Func<bool> done, float seconds) {
        // Checks every 0.5 s and stops early once done is true; it never fails by itself, so
        // callers assert afterwards. With 60 s, it runs at most 120 waits.
        for (float t = 0; t < seconds && !done(); t += 0.5f) Play.run("wait 0.5");
    }

    static string status() => Play.run("status");

    [Fact]
    public void BombVestBlowsUpItsWearerUnlessTapped() {
        start();
        var bomber = spawn<BombVest>("bomb_vest").GetComponentInParent<CountryBall>();
        float before = 1;
        // Records happiness on each check while the bomber lives, so before holds the last value
        // from before the blast.
        waitFor(() => { if (bomber) before = gc.happiness; return !bomber; }, 60);
        Assert.False(bomber);
        Assert.True(before - gc.happiness > 0.07f);
        Assert.Contains("bubble: A bomb vest went off!", status());
        // The blast leaves no repulsive object behind.
        Assert.Empty(RepulsiveObject.list);
        bomber = spawn<BombVest>("bomb_vest").GetComponentInParent<CountryBall>();
        // Two taps beat the second vest: the score is 20, the wearer lives, and no BombVest
        // remains.
        tap(RepulsiveObject.list[0], 2);
        Assert.Contains("score: 000020", status());
        Assert.True(bomber);
        Assert.Empty(Object.FindObjectsOfType<BombVest>());
        // A bomber that also holds a nuke: beating the nuke leaves the vest's crisis on.
        bomber = spawn<BombVest>("bomb_vest").GetComponentInParent<CountryBall>();
        // setCrisis is private, so it is called by reflection to put a nuke on the bomber that
        // already wears a vest.
        MainData.markShownTutor("enemy_nuke");
        typeof(GameController).GetMethod("setCrisis", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gc, new object[] { gc.gameLibrary.crisises.Single(c => c.name == "enemy_nuke"), bomber });
        Assert.Equal(2, bomber.GetComponents<RepulsiveObject>().Length);
        // Damages only the nuke's RepulsiveObject; after 0.1 s just the vest's remains.
        bomber.GetComponents<RepulsiveObject>().Single(r => r.data.name == "enemy_nuke").damage(3);
        Play.run("wait 0.1");
        Assert.Equal("bomb_vest", Assert.Single(bomber.GetComponents<RepulsiveObject>()).data.name);
        Assert.NotNull(bomber.GetComponentInChildren<BombVest>());
        Assert.Null(bomber.GetComponentInChildren<EnemyNuke>());
    }

    [Fact]
    public void EnemyNukeIsThrownUnlessDisarmedByDrones() {
        start();
        var holder = spawn<EnemyNuke>("enemy_nuke").GetComponentInParent<CountryBall>();
        // The thrown nuke is the one carrying a ShadowObject; the held one has none.
        EnemyNuke thrown() => Object.FindObjectsOfType<EnemyNuke>().FirstOrDefault(n => n.GetComponent<ShadowObject>());
        waitFor(() => thrown(), 80);
        var nuke = thrown();
        Assert.Empty(RepulsiveObject.list);
        Assert.Null(holder.GetComponentInChildren<EnemyNuke>());
        Vector3 at = default;
        float before = 1;
        Coroutine act = null; // the thrower's action on the frame before the blast goes on through it
        // Steps about 1/30 s for at most 150 steps (5 s), so after the loop at, before and act
        // hold their values from the frame before the blast.
        for (int i = 0; i < 150 && nuke; i++) {
            (at, before, act) = (nuke.transform.position, gc.happiness, holder.currentCoroutine);
            Play.run("wait 0.0333");
        }
        Assert.False(nuke);
        // The blast does not replace the thrower's running coroutine.
        Assert.Same(act, holder.currentCoroutine);
        Assert.True(before - gc.happiness > 0.04f);
        // At least one ball within 25 units of the last position of the nuke is hurt below 6 hp.
        Assert.Contains(CountryBall.list, b => Vector3.Distance(b.transform.position, at) < 25 && b.hp < 6);
        var repel = spawn<EnemyNuke>("enemy_nuke").GetComponentInParent<RepulsiveObject>();
        weapon(2);
        // Up to 8 rounds of one drone tap, then 2.2 s for the drones to act; stops once the
        // repulsive object is gone.
        for (int i = 0; i < 8 && repel; i++) {
            tap(repel, 1);
            Play.run("wait 2.2");
        }
        Assert.Contains("score: 000030", status());
    }

    [Fact]
    public void ZombiesSpreadByBitesAndAreCuredByTaps() {
        start();
        var z = spawn<ZombieApocalypse>("zombie_apocalypse");
        var first = z.patientList.Single();
        // Up to 15 taps on the first patient, then 0.5 s for the crisis to end.
        tap(first, 15);
        Play.run("wait 0.5");
        Assert.False(z);
        Assert.Contains("score: 000010", status());
        spawn<ZombieApocalypse>("zombie_apocalypse");
        // After 30 s a second outbreak is listed with two counts, possibly marked hidden.
        Assert.Matches("zombies: [0-9]+ [0-9]+( \\(hidden\\))?, ", Play.run("wait 30", "status"));
    }

    [Fact]
    public void AlienAbductsCountriesUntilShotDown() {
        start();
        var a = spawn<Alien>("alien");
        // The scene starts with 72 balls, so this waits for the first abduction.
        waitFor(() => CountryBall.list.Count < 72, 20);
        Assert.Contains("balls: 71", status());
        tap(a.GetComponent<RepulsiveObject>(), 15);
        Assert.Contains("score: 000050", status());
        Assert.Contains("health bars: alien 0.00", status());
        // 2.1 s after the health bar reaches zero the alien is gone and its crisis icon has been
        // removed.
        Play.run("wait 2.1");
        Assert.False(a);
        Assert.Equal(0, gc.uiLibrary.crisisIcons.transform.childCount);
    }

    [Fact]
    public void FourthReichStompsUntilTappedDownThenTurnsIntoGermany() {
        start();
        var reich = spawn<FouthReich>("fourth_reich");
        var repel = reich.GetComponent<RepulsiveObject>();
        tap(repel, 1);
        // One tap takes the boss's bar from 1 to 0.96.
        Assert.Contains("health bars: fourth_reich 0.96", status());
        waitFor(() => CountryBall.list.Any(b => b.hp < b.hpMax), 15);
        Assert.Contains(CountryBall.list, b => b.hp < b.hpMax);
        // Up to 40 more taps; tap stops sooner once the boss is destroyed or its behaviour is
        // disabled.
        tap(repel, 40);
        Assert.Contains("score: 000200", status());
        Play.run("wait 3");
        Assert.False(reich);
        var germany = CountryBall.list.Last();
        Assert.Equal("germany", germany.getCountry().name);
        // Assert precision 1: the new ball stands 62 units from the origin, to one decimal place.
        Assert.Equal(62f, germany.transform.position.magnitude, 1);
        Assert.Equal(12, germany.GetComponent<ShadowObject>().size);
    }

    [Fact]
    public void NewWorldOrderRampagesUntilShockedAndGunnedDown() {
        start();
        var nwo = spawn<NewWorldOrder>("new_world_order");
        var repel = nwo.GetComponent<RepulsiveObject>();
        waitFor(() => CountryBall.list.Any(b => b.hp < b.hpMax), 15);
        Assert.Contains(CountryBall.list, b => b.hp < b.hpMax);
        // Each round stuns with drones (weapon 2), waits 2.1 s, aims within 15 px of the centre,
        // then holds weapon 3 there for 7 s; at most 4 rounds.
        for (int i = 0; i < 4 && repel; i++) {
            weapon(2);
            tap(repel, 1);
            Play.run("wait 2.1");
            weapon(3);
            look(repel, 15);
            Play.run("hold 640 360 7");
        }
        Assert.Contains("score: 000300", status());
        Play.run("wait 0.5");
        Assert.False(nwo);
    }

    [Fact]
    public void AIModsOfHigherPermissionOverrideTheBallsOwnWeightedChoices() {
        start();
        var zombie = spawn<ZombieApocalypse>("zombie_apocalypse").patientList[0].GetComponent<Animation>();
        var ball = CountryBall.getInnocentList()[0].GetComponent<Animation>();
        var zombieClips = new System.Collections.Generic.HashSet<string>();
        var ballClips = new System.Collections.Generic.HashSet<string>();
        // 300 samples 0.05 s apart give 15 s of the clips enabled on each ball.
        for (int i = 0; i < 300; i++) {
            Play.run("wait 0.05");
            foreach (AnimationState a in zombie) if (a.enabled) zombieClips.Add(a.name);
            foreach (AnimationState a in ball) if (a.enabled) ballClips.Add(a.name);
        }
        Assert.All(zombieClips, n => Assert.StartsWith("zombie_", n));
        Assert.Contains("zombie_walk", zombieClips);
        Assert.True(ballClips.Count > 1);
        Assert.DoesNotContain(ballClips, n => n.StartsWith("zombie_"));
    }

    [Fact]
    public void OutbreakStartsOnALivingBallOutsideAnyCrisis() {
        start();
        // Keeps 5 balls; the 0.1 s wait lets the deferred Destroy calls take effect.
        foreach (var b in CountryBall.list.Skip(5).ToArray()) Object.Destroy(b.gameObject);
        Play.run("wait 0.1");
        // Four vests take four balls, leaving exactly one innocent.
        for (int i = 0; i < 4; i++) Play.run("click spawn_bomb_vest");
        var free = CountryBall.getInnocentList().Single();
        var z = spawn<ZombieApocalypse>("zombie_apocalypse");
        Assert.Same(free, z.patientList.Single().GetComponent<CountryBall>());
    }

    [Fact]
    public void AlienHuntsTheThirdToSixthNearestAndCannotAbductPoland() {
        start();
        Play.run("click spawn_alien"); // the instruction stops time while the alien picks
        var a = Object.FindObjectOfType<Alien>();
        // Skip(2).Take(4): the third to sixth nearest innocents, measured while time is stopped.
        var picks = CountryBall.getInnocentList().OrderBy(b => Vector3.Distance(b.transform.position, a.transform.position)).Skip(2).Take(4).ToList();
        Play.run("click TutorialNext");
        waitFor(() => CountryBall.list.Any(b => b.hp < b.hpMax), 15);
        Assert.Contains(CountryBall.list.Single(b => b.hp < b.hpMax), picks);

        start();
        foreach (var b in CountryBall.list) b.setCountry(MainData.countrySearchList["poland"]);
        a = spawn<Alien>("alien");
        bool sucked = false;
        // The lambda always gives false, so the wait runs the full 20 s while recording whether
        // the suck light ever came on.
        waitFor(() => (sucked |= a.suckLight.activeSelf) && false, 20);
        Assert.True(sucked);
        // No ball taken and none hurt, though the light shone.
        Assert.Equal(72, CountryBall.list.Count);
        Assert.All(CountryBall.list, b => Assert.Equal(b.hpMax, b.hp));

        start(); // fewer than six innocents: the pick shrinks to them
        foreach (var b in CountryBall.list.Skip(2).ToArray()) Object.Destroy(b.gameObject);
        Play.run("wait 0.1");
        a = spawn<Alien>("alien");
        waitFor(() => CountryBall.list.Count < 2 || CountryBall.list.Any(b => b.hp < b.hpMax), 20);
        // With only two innocents left, picking must not raise errors.
        Assert.Empty(Engine.errors);
        Assert.True(CountryBall.list.Count < 2 || CountryBall.list.Any(b => b.hp < b.hpMax));
    }

    [Fact]
    public void BossesStandShakingAfterElectricHits() {
        start();
        var reich = spawn<FouthReich>("fourth_reich");
        var nwo = spawn<NewWorldOrder>("new_world_order");
        Play.run("wait 1");
        // Stops the boss's current action and starts the named one, storing it so the next call
        // can stop it in turn.
        void act(string name) {
            nwo.StopCoroutine(nwo.currentCoroutine);
            nwo.currentCoroutine = nwo.StartCoroutine(name);
        }
        act("doMinigun");
        waitFor(() => nwo.soundLibrary.minigun.isPlaying, 2);
        Assert.True(nwo.soundLibrary.minigun.isPlaying);
        var shock = new DamageData { damage = 1, type = DamageData.DamageType.Electric };
        reich.damage(shock);
        nwo.damage(shock);
        Assert.False(nwo.soundLibrary.minigun.isPlaying);
        Vector3 pr = reich.transform.position, pn = nwo.transform.position;
        // 9.5 s after the shocks, neither boss has moved.
        Play.run("wait 9.5");
        Assert.Equal(pr, reich.transform.position);
        Assert.Equal(pn, nwo.transform.position);
        act("doShift");
        Play.run("wait 0.5");
        // After 0.5 s of shifting the shift sound plays; a shock stops it, as it stopped the
        // minigun.
        Assert.True(nwo.soundLibrary.shift.isPlaying);
        nwo.damage(shock);
        Assert.False(nwo.soundLibrary.shift.isPlaying);
        act("doRush");
        Play.run("wait 0.7");
        Assert.True(nwo.rocketFire.gameObject.activeSelf);
        nwo.damage(shock);
        // A shock during the rush also hides the rocket fire.
        Assert.False(nwo.rocketFire.gameObject.activeSelf);
    }
}
