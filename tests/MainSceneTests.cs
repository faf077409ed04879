// Scene "main": each job through the host as a player would, then the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// gc is read again on each use, so it always refers to the GameController of the scene that is
/// currently loaded.
/// </summary>
public class MainSceneTests : IDisposable {
    static GameController gc => GameController.instance;
    public void Dispose() => Assert.Empty(Engine.errors);
    /// <summary>
    /// The point that taps and drags here treat as the screen centre.
    /// </summary>
    static readonly Vector2 centre = new Vector2(640, 360);

    // A fresh start on scene main, tutorial skipped unless asked for; rounds bring only rioters (the crisis
    // list is cut to its first); calm: the rioter's instruction was seen before, so nothing stops the time.
    static void start(Action setup = null, bool tutor = false, bool calm = true) {
        Play.start();
        // skipTutor is set before the setup action and before the scene loads. The action can
        // therefore override it, and the scene starts with both.
        MainData.skipTutor = !tutor;
        setup?.Invoke();
        Play.run("scene main");
        // The crisis list is cut only after the scene has loaded, since the list belongs to the
        // scene's game library.
        gc.gameLibrary.crisises = gc.gameLibrary.crisises.Take(1).ToArray();
        if (calm) MainData.markShownTutor("rioter");
    }
    static Action weapons(params string[] names) =>
        () => MainData.weaponSelectedList = names.Select(n => MainData.weaponList.Find(w => w.name == n)).ToList();

    // Drags the globe until c shows near the point (a drag coasts on about as far again after release).
    static void bringIntoView(Component c, float y = 360) {
        var target = new Vector2(640, y);
        // The helper makes at most 12 drags. A dot product of the unit positions above 0.4 means c
        // is on the camera's side of the globe. If so, it drags from c 53% of the way to the
        // target and lets the coast carry it about as far again. Example: p at (900, 360) gives
        // "drag 900 360 762 360". If c is on the far side, it drags 100 px from the centre, away
        // from c's projected point, to turn the globe round.
        for (int i = 0; i < 12; i++) {
            bool front = Vector3.Dot(c.transform.position.normalized, Camera.main.transform.position.normalized) > 0.4f;
            Vector2 p = Scenes.screenPoint(c), to = front ? p + (target - p) * 0.53f : centre - (Vector2)((Vector3)(p - centre)).normalized * 100;
            if (Scenes.seen(c) && (p - target).magnitude < 40) return;
            Play.run(front ? $"drag {p.x:0} {p.y:0} {to.x:0} {to.y:0}" : $"drag 640 360 {to.x:0} {to.y:0}", "wait 1");
        }
    }
    static string tapAt(Component c) => $"tap {Scenes.screenPoint(c).x:0} {Scenes.screenPoint(c).y:0}";
    static void tapOn(Component c, int times = 1) {
        bringIntoView(c);
        // The loop stops early once c is destroyed, because a destroyed Unity object converts to
        // false.
        for (int i = 0; i < times && c; i++) Play.run(tapAt(c));
    }

    static CountryBall visibleBall() =>
        CountryBall.getInnocentList().Where(Scenes.seen).OrderBy(b => ((Vector2)Scenes.screenPoint(b) - centre).magnitude).First();
    /// <summary>
    /// Buttons are clicked by a 1-based index among the cloned weapon buttons.
    /// </summary>
    static void clickWeapon(int i) => Play.run($"click WeaponButton(Clone) {i + 1}");
    /// <summary>
    /// The face is read from the name of the texture in the flag material's _FaceTex slot.
    /// </summary>
    static string face(CountryBall b) => b.getFlagMaterial().GetTexture("_FaceTex").name;
    static bool avatarPlays(string clip) => gc.gameLibrary.rightBall.GetComponent<Animation>().IsPlaying(clip);

    [Fact]
    public void RoundStartSpreadsCountriesAndBuildsTheChosenWeapons() {
        start();
        var balls = CountryBall.list;
        // There are 72 balls. Each stands 62 from the origin (to 2 decimals), uses a country from
        // MainData, and is at least 10 away from every other ball.
        Assert.Equal(72, balls.Count);
        foreach (var a in balls) {
            Assert.Equal(62f, a.transform.position.magnitude, 2);
            Assert.Contains(a.getCountry(), MainData.countryList);
            Assert.DoesNotContain(balls, b => b != a && Vector3.Distance(a.transform.position, b.transform.position) < 10f);
        }
        Assert.Contains("weapon: tap of tap, drone, minigun", Play.run("status"));
    }

    [Fact]
    public void TutorialAdvancesOnEachStepThenStartsTheRounds() {
        start(tutor: true, calm: false);
        // After 17.5 seconds the drag hint is up. Dragging then shows the rioter instruction once
        // the next 17 seconds have passed.
        Assert.Contains("Drag the screen", Play.run("wait 17.5", "status"));
        Assert.Contains("instruction: Rioter", Play.run("drag 400 360 900 360", "wait 17", "status"));
        var rioter = RepulsiveObject.list.Single();
        Play.run("click TutorialNext", "click TutorialNext");
        // It re-aims the rioter at y 288 up to five times, until the "Seems like you find" line
        // appears.
        for (int i = 0; i < 5 && !Play.run("status").Contains("Seems like you find"); i++) bringIntoView(rioter, 288);
        Assert.Contains("press the leftest button", Play.run("wait 8", "status"));
        Play.run("click WeaponButton(Clone)");
        tapOn(rioter);
        Assert.Empty(RepulsiveObject.list);
        Assert.Contains("start our work", Play.run("wait 28", "status"));
        // Finishing the tutorial sets skipTutor, and normal crisis rounds follow 6 seconds later.
        Assert.True(MainData.skipTutor);
        Assert.Matches("crises: [a-z]", Play.run("wait 6", "status"));
    }

    [Fact]
    public void CrisisRoundShowsIconsAndInstructionOnceAndCountsWhenSolved() {
        start(calm: false);
        // With calm off, the rioter instruction appears and stops time (timeScale 0) until
        // TutorialNext is clicked twice.
        Assert.Contains("instruction: Rioter", Play.run("wait 5.5", "status"));
        Assert.Equal(0f, Time.timeScale);
        string status = Play.run("click TutorialNext", "click TutorialNext", "wait 6", "status");
        Assert.DoesNotContain("instruction", status);
        // There is one crisis icon per live crisis.
        Assert.Equal(RepulsiveObject.list.Count, gc.uiLibrary.crisisIcons.transform.childCount);
        for (int i = 0; i < 10 && RepulsiveObject.list.Count > 0; i++) tapOn(RepulsiveObject.list[0]);
        // The round is counted only later. It reads 0 just after the last rioter goes and 1 after
        // 6 more seconds.
        Assert.Equal(0, gc.solvedSpawns);
        Assert.Equal(0, gc.uiLibrary.crisisIcons.transform.childCount);
        Play.run("wait 6");
        Assert.Equal(1, gc.solvedSpawns);
    }

    [Fact]
    public void HappinessDrainsByTheStrongestCrisisAndRecoversInPeace() {
        start();
        gc.onTestSpawnEnemy(0);
        gc.onTestSpawnEnemy(0);
        float before = gc.happiness;
        // Two rioters take between 0.015 and 0.02 off happiness in 3 seconds. The bar shows the
        // same value and is marked as reducing.
        Assert.Contains("happiness: 0.98", Play.run("wait 3", "status"));
        Assert.InRange(before - gc.happiness, 0.015f, 0.02f);
        Assert.Equal(gc.happiness, gc.uiLibrary.happinessBar.value);
        Assert.True(gc.uiLibrary.happinessBar.reducing);
        while (RepulsiveObject.list.Count > 0) tapOn(RepulsiveObject.list[0]);
        before = gc.happiness;
        // Clearing the rioters gives a score of 20. In one second of peace, happiness climbs back
        // by about 0.02.
        Assert.Contains("score: 000020", Play.run("wait 1", "status"));
        Assert.Equal(before + 0.02f, gc.happiness, 2);
        Assert.False(gc.uiLibrary.happinessBar.reducing);
    }

    [Fact]
    public void CoinsAppearAndCountriesRefillOneAtATime() {
        start();
        gc.onTestSpawnEnemy(0);
        Play.run("wait 20");
        var coin = Object.FindObjectOfType<Coin>();
        // The coin floats at 65 from the origin, 3 above the ball surface at 62.
        Assert.Equal(65f, coin.transform.position.magnitude, 2);
        tapOn(coin);
        Assert.Contains("coins picked: 1", Play.run("status"));
        // Two deaths leave 70 balls. Each refill is awaited for 10 seconds plus up to 5 more, and
        // must bring back exactly one ball: first 71, then 72.
        CountryBall.list[0].die();
        CountryBall.list[1].die();
        Assert.Contains("balls: 70", Play.run("wait 0.1", "status"));
        for (int n = 71; n <= 72; n++) {
            Play.run("wait 10");
            for (int i = 0; i < 10 && CountryBall.list.Count < n; i++) Play.run("wait 0.5");
            Assert.Equal(n, CountryBall.list.Count);
        }
    }

    [Fact]
    public void LosingAlertShowsBelowOneFifth() {
        start();
        // The alert is on at 0.15 and off at 0.5, which fits a threshold of one fifth.
        gc.happiness = 0.15f;
        Play.run("wait 0.5");
        Assert.True(gc.uiLibrary.losingAlertRed.enabled);
        Assert.True(gc.soundLibrary.losingAlert.isPlaying);
        gc.happiness = 0.5f;
        Play.run("wait 1");
        Assert.False(gc.uiLibrary.losingAlertRed.enabled);
        Assert.False(gc.soundLibrary.losingAlert.isPlaying);
    }

    [Fact]
    public void DepressionEndsTheRoundWithItsMessageThenGameOverScene() {
        start();
        Play.run("wait 5.5");
        string status = "";
        // The loop waits at most 400 seconds for the depression message. The round must have
        // lasted over 60 seconds, with about 5 seconds of world peace (rounded to whole seconds).
        for (int i = 0; i < 400 && !status.Contains("game over: Too"); i++) status = Play.run("wait 1", "status");
        Assert.Contains("game over: Too Much Depression", status);
        Assert.Equal(MainData.GameOverType.TooDepressive, MainData.gameoverType);
        Assert.True(TempData.current.timeRecord > 60);
        Assert.Equal(5f, TempData.current.worldPeaceTimeRecord, 0);
        Assert.Contains("scene: gameover", Play.run("wait 3", "status"));
    }

    [Fact]
    public void EndCauseOrderIsFriendlyFireThenPopulationThenDepression() {
        start();
        // Killing 53 of the 72 balls leaves 19. The 21 depression records of 0.02 each add up to
        // 0.42. With both present, friendly fire wins. The second start repeats only the deaths,
        // which gives the population ending.
        foreach (var b in CountryBall.list.Take(53).ToList()) b.die();
        for (int i = 0; i < 21; i++) TempData.current.recordPlayerDepression(0.02f);
        Play.run("wait 0.2");
        Assert.Equal(MainData.GameOverType.PlayerDamageTooMuch, MainData.gameoverType);
        start();
        foreach (var b in CountryBall.list.Take(53).ToList()) b.die();
        Play.run("wait 0.2");
        Assert.Equal(MainData.GameOverType.NotEnoughPopulation, MainData.gameoverType);
        Assert.Contains("game over: Not Enough Population", Play.run("wait 1.1", "status"));
        float h = gc.happiness;
        // Once the round is over, a tap on a ball no longer changes happiness.
        Play.run(tapAt(visibleBall()));
        Assert.Equal(h, gc.happiness);
    }

    [Fact]
    public void EscapeOrFocusLossPausesAndTimeStands() {
        start();
        var ball = visibleBall();
        // The pause panel covers the drag area: a tap on a ball under it hurts nobody.
        Assert.Contains("paused", Play.run("key Escape", tapAt(ball), "status"));
        // The ball keeps its full 10 hp, and Time.time stands still through 2 seconds of pause.
        Assert.Equal(10f, ball.hp);
        float t = Time.time;
        Play.run("wait 2");
        Assert.Equal(t, Time.time);
        Assert.DoesNotContain("paused", Play.run("key Escape", "status"));
        Assert.Equal(1f, Time.timeScale);
        // Losing focus also pauses and puts up a banner. Clicking Resume clears both, and the next
        // tap takes 1 hp.
        Assert.Contains("paused", Play.run("focus off", "status"));
        Assert.NotNull(Play.banner());
        Assert.DoesNotContain("paused", Play.run("click Resume", "status"));
        Assert.Null(Play.banner());
        Play.run(tapAt(ball));
        Assert.Equal(9f, ball.hp, 0);
    }

    [Theory]
    [InlineData(MainData.ControlType.AxisBased)]
    [InlineData(MainData.ControlType.PointBased)]
    public void CameraDragTurnsTheViewCoastsAndTwists(MainData.ControlType type) {
        start(() => MainData.controlType = type);
        var cam = Camera.main.transform;
        var r = cam.rotation;
        // A 300 px drag turns the view by more than 10 degrees, and the view keeps turning by more
        // than 1 degree in the second after release.
        Play.run("drag 400 360 700 360");
        Assert.True(Quaternion.Angle(r, cam.rotation) > 10);
        r = cam.rotation;
        Play.run("wait 1");
        Assert.True(Quaternion.Angle(r, cam.rotation) > 1);
        // Two fingers twist 30 degrees about the centre.
        Vector3 up = cam.up;
        // The two fingers start mirrored about (640, 360). The vector between them goes from (200,
        // 0) to (174, 100), about 30 degrees. The camera stays 170 from the origin.
        Play.run("drag2 540 360 553 310 740 360 727 410");
        Assert.True(Vector3.Angle(up, cam.up) > 10);
        Assert.Equal(170f, cam.position.magnitude, 2);
    }

    [Fact]
    public void TapHitsTheBallTheCoinOrTheGround() {
        start();
        var ball = visibleBall();
        float h = gc.happiness;
        tapOn(ball);
        // A tap costs 0.02 happiness and 1 hp, plays "press" and counts one tap. A ground tap only
        // spawns an effect and is not counted.
        Assert.Equal(h - 0.02f, gc.happiness, 2);
        Assert.Equal(1, TempData.current.tapRecord);
        Assert.True(ball.GetComponent<Animation>().IsPlaying("press"));
        Assert.Equal(9f, ball.hp, 0);
        Play.run(Play.groundTap());
        Assert.NotNull(GameObject.Find("TapEffect(Clone)"));
        Assert.Equal(1, TempData.current.tapRecord);
    }

    [Fact]
    public void ButtonsSwitchWeaponsAndTheMinigunFiresWhenWarm() {
        start();
        // Button 2 is the minigun, third in the default list shown as "tap of tap, drone,
        // minigun". A 0.8-second hold fires nothing. A 2-second hold fires between 6 and 14
        // rounds.
        clickWeapon(2);
        Assert.Contains("weapon: minigun", Play.run("status"));
        Assert.True(avatarPlays("remotePick"));
        Play.run("hold 640 360 0.8");
        Assert.Equal(0, TempData.current.minigunRecord);
        Play.run("hold 640 360 2");
        Assert.InRange(TempData.current.minigunRecord, 6, 14);
        Assert.True(gc.uiLibrary.upperTextBubble.isShowingText());
        clickWeapon(1);
        Assert.Contains("weapon: drone", Play.run("status"));
        Assert.True(avatarPlays("remotePick"));
    }

    [Fact]
    public void DroneFliesToTheTapAndShocksAround() {
        // The drone is first in the list, so a tap sends it. Its sound volume tracks 1 minus its
        // normalised flight time. After 2.1 seconds it is gone, the ball shows the shocked face
        // and the sound has stopped.
        start(weapons("drone", "tap"));
        var ball = visibleBall();
        tapOn(ball);
        Assert.Single(Drone.list);
        Assert.True(gc.soundLibrary.droneFlight.isPlaying);
        Play.run("wait 1");
        Assert.Equal(1 - Drone.list[0].getNormalizedTime(), gc.soundLibrary.droneFlight.volume, 1);
        Play.run("wait 1.1");
        Assert.Empty(Drone.list);
        Assert.True(TempData.current.taserRecord >= 1);
        Assert.Equal("shocked", face(ball));
        Assert.False(gc.soundLibrary.droneFlight.isPlaying);
    }

    [Fact]
    public void NukeLaunchesArcsAndBouncesTheBallsInItsBlast() {
        start(weapons("nuke", "tap"));
        Assert.True(avatarPlays("keyUp"));
        var ball = visibleBall();
        Vector3 from = ball.transform.position;
        Play.run(tapAt(ball));
        Assert.Equal(1, TempData.current.nukeRecord);
        Assert.True(avatarPlays("keyDown"));
        Assert.NotNull(Object.FindObjectOfType<NuclearMissile>());
        // The dark overlay on the weapon button is almost full right after launch, showing the
        // cooldown.
        var dark = Object.FindObjectOfType<BottomWeaponButton>().buttonDark;
        Assert.True(dark.enabled && dark.fillAmount > 0.9f);
        Play.run("wait 3.2");
        Assert.True(TempData.current.nukeHitRecord >= 1);
        Assert.NotNull(GameObject.Find("NuclearExplosion(Clone)"));
        Play.run("wait 2.5");
        // The blast throws the ball more than 10 from where it stood. It lands back on the surface
        // at radius 62 (to 1 decimal).
        Assert.True(Vector3.Distance(from, ball.transform.position) > 10);
        Assert.Equal(62f, ball.transform.position.magnitude, 1);
    }

    [Fact]
    public void SatelliteShowsARadarDotPerCrisisAndCannotAttack() {
        start(weapons("satellite", "tap"));
        gc.onTestSpawnEnemy(0);
        gc.onTestSpawnEnemy(0);
        Play.run("wait 2.1");
        // Weapon slot 4 holds one particle per live crisis, so two rioters give two radar dots.
        Assert.Equal(2, gc.weapons[4].GetComponentInChildren<ParticleSystem>().particleCount);
        var rioter = RepulsiveObject.list[0];
        // Tapping does not remove the rioter while the satellite is selected. One of two messages
        // is shown instead.
        tapOn(rioter);
        Assert.Equal(2, RepulsiveObject.list.Count);
        Assert.Matches("bubble: (This satellite is just for spying|Satellite can't attack)", Play.run("status"));
    }

    [Fact]
    public void BallsActHurtPlayDeadAndDieIntoACorpse() {
        start();
        var turns = CountryBall.list.Select(b => b.transform.rotation).ToArray();
        // Some balls play their daily animation, then go on to idle or walk.
        Animation anim(CountryBall b) => b.GetComponent<Animation>();
        var danced = new List<CountryBall>();
        bool wentOn = false;
        for (int i = 0; i < 20; i++) {
            Play.run("wait 0.5");
            wentOn |= danced.Any(b => new[] { "idle", "idle2", "walk" }.Any(anim(b).IsPlaying));
            danced.AddRange(CountryBall.list.Where(b => anim(b).IsPlaying("daily")));
        }
        Assert.NotEmpty(danced);
        Assert.True(wentOn);
        // More than 36 of the 72 balls, that is more than half, turned by over 1 degree during the
        // 10 seconds.
        Assert.True(CountryBall.list.Where((b, i) => Quaternion.Angle(turns[i], b.transform.rotation) > 1).Count() > 36);
        var ball = visibleBall();
        // Taps are counted from full health at 10 hp. After 5 taps the face reads injury, after 8
        // it reads dead, and by 12 the ball is destroyed. tapOn stops tapping once the ball is
        // gone.
        tapOn(ball, 5);
        Play.run("wait 0.6");
        Assert.Equal("injury", face(ball));
        tapOn(ball, 3);
        Play.run("wait 0.6");
        Assert.Equal("dead", face(ball));
        tapOn(ball, 4);
        Play.run("wait 0.1");
        Assert.False(ball);
        Assert.NotNull(GameObject.Find("Smoke(Clone)"));
        Assert.NotNull(Object.FindObjectOfType<Corpse>());
        Assert.Equal(1, TempData.current.innocentKillRecord);
        Assert.InRange(gc.lastCountryKillTime, Time.time - 1, Time.time);
        // A daily animation on a child of the ball plays on the ball's own Animation.
        var other = CountryBall.list[0];
        // The child gets a weight of 1000 and reuses the ball's own daily clip. Within 10 seconds
        // the ball's Animation plays "daily", and 2 seconds later the ball has moved on to another
        // coroutine.
        var mod = new GameObject("mod").AddComponent<DailyAnimationBehaviour>();
        mod.transform.SetParent(other.transform);
        mod.animation = other.GetComponent<DailyAnimationBehaviour>().animation;
        mod.weight = 1000;
        for (int i = 0; i < 40 && !anim(other).IsPlaying("daily"); i++) Play.run("wait 0.25");
        var dancing = other.currentCoroutine;
        Play.run("wait 2");
        Assert.NotEqual(dancing, other.currentCoroutine);
    }

    [Fact]
    public void DecorationsAndEquipmentSitOnTheirJoints() {
        start();
        var ball = CountryBall.list[0];
        ball.setObject(MainData.decorationList.Find(d => d.name == "top_hat"));
        ball.setObject(MainData.equipmentList.Find(d => d.name == "knife"));
        Play.run("wait 0.1");
        // The hat goes on bottom/center/top and the knife on bottom/center/virtualHandR.
        Assert.Equal("top_hat(Clone)", ball.transform.Find("bottom/center/top").GetChild(0).name);
        Assert.Equal("knife(Clone)", ball.transform.Find("bottom/center/virtualHandR").GetChild(0).name);
    }

    [Fact]
    public void TextBubblesLastTheirTimeAndFollowTheirBall() {
        start();
        gc.uiLibrary.upperTextBubble.showText("hello", true, 1);
        // A text shown for 1 second is still up at 0.9 seconds and gone at 1.1.
        Assert.Contains("bubble: hello", Play.run("wait 0.9", "status"));
        Assert.DoesNotContain("bubble:", Play.run("wait 0.2", "status"));
        var ball = visibleBall();
        gc.countrySpeak(ball, "hi");
        var bubble = Object.FindObjectsOfType<CountryOnEarthTextBubble>().Single(b => b.gameObject.activeSelf);
        Play.run("drag 400 360 500 300");
        // After a drag, the country bubble sits exactly at the ball's screen point. By 3 seconds
        // later it has been destroyed.
        Assert.Equal((Vector2)Camera.main.WorldToScreenPoint(ball.transform.position), (Vector2)bubble.transform.position);
        Play.run("wait 3");
        Assert.False(bubble);
        var icon = new Texture2D(1, 1);
        // Speaking with a texture shows that texture as the bubble's icon.
        gc.countrySpeak(icon, "Guten Tag");
        bubble = Object.FindObjectsOfType<CountryOnEarthTextBubble>().Single(b => b.gameObject.activeSelf);
        Assert.True(bubble.icon.gameObject.activeSelf);
        Assert.Same(icon, bubble.icon.texture);
    }

    [Fact]
    public void TestPanelSpawnsEachCrisisTypeAndSetsTheDifficulty() {
        start(() => MainData.testMode = true, calm: false);
        // In test mode the spawn button adds one rioter. Its instruction is closed with two
        // clicks, and after 10 seconds there is still only one rioter.
        Play.run("click spawn_rioter", "click TutorialNext", "click TutorialNext");
        Assert.Single(RepulsiveObject.list);
        Play.run("wait 10");
        Assert.Single(RepulsiveObject.list);
        // A bare crisis with a new prefab and no messages, enough to spawn it.
        CrisisData make(CrisisData.CrisisType type) {
            var c = ScriptableObject.CreateInstance<CrisisData>();
            c.name = type.ToString();
            c.crisisType = type;
            c.source = Engine.CreatePrefab(c.name);
            c.messages = new string[0];
            return c;
        }
        int n = gc.gameLibrary.crisises.Length;
        gc.gameLibrary.crisises = gc.gameLibrary.crisises.Concat(new[] { make(CrisisData.CrisisType.Event), make(CrisisData.CrisisType.Character) }).ToArray();
        gc.onTestSpawnEnemy(n);
        gc.onTestSpawnEnemy(n + 1);
        // The status lists the rioter first. There is one icon for each of the three crises.
        Assert.Contains("crises: rioter", Play.run("wait 0.1", "status"));
        Assert.Equal(3, gc.uiLibrary.crisisIcons.transform.childCount);
        var character = GameObject.Find("Character").transform;
        // The Character stands on the surface at radius 62, with its up direction along its
        // position.
        Assert.Equal(62f, character.position.magnitude, 2);
        Assert.Equal(0f, Vector3.Angle(character.up, character.position), 1);
        Assert.NotNull(GameObject.Find("Event").GetComponent<RepulsiveObject>());
        // Moving the difficulty slider to 12 sets the solved-round count to 12.
        gc.uiLibrary.testDifficultySlider.value = 12;
        Assert.Equal(12, gc.solvedSpawns);
    }

    [Fact]
    public void EarlyRoundsPickOnlyLightCrises() {
        start();
        // A copy of the rioter at level 3 is put first in the list. For three rounds of 8 seconds,
        // only the light rioter spawns. Each rioter takes 1 damage.
        var heavy = Object.Instantiate(gc.gameLibrary.crisises[0]);
        heavy.name = "heavy";
        heavy.level = 3;
        gc.gameLibrary.crisises = new[] { heavy, gc.gameLibrary.crisises[0] };
        for (int i = 0; i < 3; i++) {
            Play.run("wait 8");
            Assert.All(RepulsiveObject.list, r => Assert.Equal("rioter", r.data.name));
            foreach (var r in RepulsiveObject.list.ToArray()) r.damage(1);
        }
    }

    [Fact]
    public void SpawnPowerGrowsWithSolvedRoundsInCycles() {
        start();
        // Round 15: (1 + 15 / 3) * Lerp(0.5, 1, 3 / 4) = 5.25, five rioters whichever way they come.
        gc.setSolvedSpawnsForTest(15);
        Play.run("wait 28");
        Assert.Equal(5, RepulsiveObject.list.Count);
    }

    [Fact]
    public void HappinessLossDependsOnTheSender() {
        // A hit with no sender takes 0.02, giving 0.98. A hit whose sender is the ball itself
        // takes 0.01, giving 0.97. The two hits leave one depression record. After that, neither a
        // hit with ignoreHappiness nor a further plain hit moves happiness.
        start();
        var ball = CountryBall.list[0];
        ball.damage(new DamageData { damage = 1 });
        Assert.Equal(0.98f, gc.happiness, 3);
        ball.damage(new DamageData { damage = 1, sender = ball });
        Assert.Equal(0.97f, gc.happiness, 3);
        Assert.Single(TempData.current.playerDepressRecord);
        ball.damage(new DamageData { damage = 5, ignoreHappiness = true });
        ball.damage(new DamageData { damage = 1 });
        Assert.Equal(0.97f, gc.happiness, 3);
        gc.onTestSpawnEnemy(0);
        var rioter = RepulsiveObject.list[0].GetComponent<CountryBall>();
        // A hit from a ball does not remove the rioter. A plain hit does, and happiness ends at
        // 0.98 (to 2 decimals).
        rioter.damage(new DamageData { damage = 1, sender = ball });
        Assert.Single(RepulsiveObject.list);
        rioter.damage(new DamageData { damage = 1 });
        Play.run("wait 0.1");
        Assert.Empty(RepulsiveObject.list);
        Assert.Equal(0.98f, gc.happiness, 2);
    }

    [Fact]
    public void NukeCoolsDownBeforeItCanLaunchAgain() {
        start(weapons("nuke"));
        // Weapon slot 3 is the nuke. Its progress reads 0 straight after the first tap. By the tap
        // at 2.5 seconds, one launch has been counted and progress is between 0.2 and 0.3. A tap
        // 7.5 seconds later counts a second launch.
        var nuke = (NuclearSystem)gc.weapons[3];
        Play.run("tap 640 360");
        Assert.Equal(0f, nuke.getProgress(), 1);
        Play.run("wait 2.5", "tap 640 360");
        Assert.Equal(1, TempData.current.nukeRecord);
        Assert.InRange(nuke.getProgress(), 0.2f, 0.3f);
        Play.run("wait 7.5", "tap 640 360");
        Assert.Equal(2, TempData.current.nukeRecord);
    }
}
