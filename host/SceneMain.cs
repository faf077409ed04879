// Scene "main": the plainest object set its scripts dereference (see Scenes.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes {
    // Further crises (after the rioter) join gameLibrary.crisises here.
    static partial void mainCrises(List<CrisisData> crises);

    /// <summary>The crises' data, as the project's assets hold it: the rioter (also the tutorial's crisis), then the others.</summary>
    static List<CrisisData> crisisAssets() {
        // Builds the main scene and reports on it. crisisAssets makes the rioter crisis, a torch
        // tool worn in the right hand, and lets mainCrises append the others. buildMain registers
        // the country-ball and smoke prefabs and builds the camera, sky, shadows, earth colliders,
        // upper-panel balls, the canvas with its drag area, five weapons, the HUD, panels and the
        // weapon-button template. It then fills GameController's libraries and calls wake. The
        // drag area's triggers route BeginDrag, Drag and EndDrag to the camera and the controller;
        // Program's drag commands arrive there. statusMain prints the game's state while
        // GameController.instance is set.
        var torch = ScriptableObject.CreateInstance<ObjectData>();
        torch.name = "rioter";
        torch.objectType = ObjectData.ObjectType.Tool;
        torch.additions = new[] { new ObjectData.Addition { model = asset("Torch", typeof(Rioter)), joint = CountryBallBase.Joint.HandRight } };
        var rioter = ScriptableObject.CreateInstance<CrisisData>();
        rioter.name = "rioter";
        rioter.icon = new Sprite { name = "rioter" };
        rioter.crisisType = CrisisData.CrisisType.CountryAction;
        rioter.source = torch;
        rioter.messages = new[] { "Riots! Someone is setting the streets on fire.", "A rioter is smashing shop windows." };
        rioter.instructionData = new TutorialPanel.Data { title = "Rioter: tap him once to calm him down.",
            images = new[] { new Sprite { name = "rioter1" }, new Sprite { name = "rioter2" } } };
        // The rioter stays at index 0: it becomes tutorCrisis, and its spawn button passes index
        // 0.
        var crises = new List<CrisisData> { rioter };
        mainCrises(crises);
        return crises;
    }

    static void buildMain() {
        T obj<T>(string n, Transform p) where T : Component => make(n, p, typeof(T)).GetComponent<T>();
        // Deactivates the object and returns the same component, so it can be hidden inside an
        // initializer.
        T hide<T>(T c) where T : Component { c.gameObject.SetActive(false); return c; }
        // Stretches the RectTransform over its parent with zero size delta, the shape that
        // Program's dragArea treats as covering the drag area; the tutorial, pause and game-over
        // panels get it.
        T cover<T>(T c) where T : Component {
            var r = (RectTransform)c.transform;
            r.anchorMin = Vector2.zero;
            r.anchorMax = Vector2.one;
            r.sizeDelta = Vector2.zero;
            return c;
        }
        // An effect asset that destroys itself after life seconds.
        GameObject fx(string n, float life) {
            var g = asset(n);
            g.AddComponent<SelfDestruct>().life = life;
            return g;
        }
        Material mat(string n) => new Material(Shader.Find(n)) { name = n };
        SkinnedMeshRenderer body(Transform p) {
            var r = obj<SkinnedMeshRenderer>("body", p);
            r.sharedMaterials = new[] { mat("flag") };
            return r;
        }

        // Prefabs: the country ball with its joints, clips, daily animation, collider and corpse; coin; smoke.
        var ball = asset("CountryBall");
        // Country balls share the "Objects" layer with the crises' colliders, and the coin copies
        // it below.
        ball.layer = LayerMask.NameToLayer("Objects");
        // center is a child of "bottom", raised 3 units.
        var center = make("center", make("bottom", ball.transform).transform).transform;
        center.localPosition = Vector3.up * 3;
        string[] joints = { "top", "left", "right", "front", "back", "virtualHandL", "virtualHandR" };
        Vector3[] at = { Vector3.up, Vector3.left, Vector3.right, Vector3.forward, Vector3.back, new Vector3(-1, -0.5f, 0.5f), new Vector3(1, -0.5f, 0.5f) };
        // The names and directions are paired by index. Each joint sits 3 units from center, e.g.
        // "top" at (0,3,0) and "virtualHandL" at (-3,-1.5,1.5).
        for (int i = 0; i < joints.Length; i++) make(joints[i], center).transform.localPosition = at[i] * 3;
        var ballBody = body(ball.transform);
        ball.AddComponent<Animation>();
        var ballCollider = ball.AddComponent<SphereCollider>();
        // The collider uses center's local position (0,3,0) and the same radius of 3 as the
        // joints' distance.
        ballCollider.center = center.localPosition;
        ballCollider.radius = 3;
        ball.AddComponent<ShadowObject>().size = 6;
        var corpseGo = asset("Corpse");
        // Index order bone, skull, skeleton matches the three assignments below.
        GameObject[] bones = { make("bone", corpseGo.transform), make("skull", corpseGo.transform), make("skeleton", corpseGo.transform) };
        var corpse = corpseGo.AddComponent<Corpse>();
        corpse.boneSource = bones[0];
        corpse.skullSource = bones[1];
        corpse.skeletonSource = bones[2];
        var countryBall = ball.AddComponent<CountryBall>();
        countryBall.renderer = ballBody;
        countryBall.corpseSource = corpse;
        countryBall.animations = new CountryBall.Animations {
            idleAnimations = new[] { clip("idle", 2), clip("idle2", 1.5f) }, walkAnimation = clip("walk", 1),
            jumpAnimation = clip("jump", 0.6f), pressAnimation = clip("press", 0.5f), hitAnimation = clip("hit", 0.5f)
        };
        ball.AddComponent<DailyAnimationBehaviour>().animation = clip("daily", 1.2f);
        // The ball is registered under "Prefabs/CountryBall"; the smoke, registered next, destroys
        // itself after 2 seconds.
        Engine.RegisterPrefab("Prefabs/CountryBall", ball);
        Engine.RegisterPrefab("Prefabs/Smoke", fx("Smoke", 2));
        var coin = asset("Coin", typeof(Coin));
        coin.layer = ball.layer;
        coin.AddComponent<SphereCollider>().radius = 2;

        // Built before the UI, because the test spawn buttons and the tutor library both index
        // into it.
        var crises = crisisAssets();

        var camGo = root("Main Camera", typeof(Camera), typeof(AudioSource), typeof(CameraController));
        // The "MainCamera" tag lets Camera.main find this camera.
        camGo.tag = "MainCamera";
        camGo.transform.position = new Vector3(0, 0, -170);
        var cam = camGo.GetComponent<CameraController>();
        cam.dragSpeed = 180;
        cam.rollSound = camGo.GetComponent<AudioSource>();
        cam.rollSound.clip = sound("roll");
        cam.rollSound.loop = true;

        // The sky's gradient and stars follow the camera's angle; the balls' shadows lie on the ground.
        var sky = root("Sky").AddComponent<SkyManager>();
        sky.background = obj<MeshRenderer>("Background", sky.transform);
        sky.background.sharedMaterial = mat("sky");
        sky.starSystem = obj<ParticleSystem>("Stars", sky.transform);
        sky.starSystem.maxParticles = 300;
        sky.starSystem.gameObject.AddComponent<ParticleSystemRenderer>().sharedMaterial = mat("star");
        // Star visibility rises from 0 at key 0.25 to 1 at key 0.75.
        sky.starAppearCurve = new AnimationCurve(new Keyframe(0.25f, 0), new Keyframe(0.75f, 1));
        obj<SkyPaint>("Atmosphere", sky.transform).gameObject.AddComponent<MeshRenderer>().sharedMaterial = mat("atmosphere");
        var shadows = root("Shadows", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
        shadows.GetComponent<ParticleSystemRenderer>().sharedMaterial = mat("shadow");
        var shadow = shadows.AddComponent<ShadowManager>();
        // The shadows' ground uses the same radius as the Earth collider below.
        shadow.ground = MainData.EarthRadius;
        shadow.angle = new Vector3(90, 0, 0);

        var earth = root("Earth", typeof(SphereCollider));
        earth.layer = LayerMask.NameToLayer("BG");
        earth.GetComponent<SphereCollider>().radius = MainData.EarthRadius;
        // A separate sphere of radius 68 on the "Touch" layer, as a child of the Earth.
        var touch = make("Touch", earth.transform, typeof(SphereCollider));
        touch.layer = LayerMask.NameToLayer("Touch");
        touch.GetComponent<SphereCollider>().radius = 68;

        var upper = root("UpperPanel").transform;
        // Each clip is added to the ball's Animation under its own name; the equipment list is
        // empty, not null.
        UpperPanelCountryBall upperBall(string n, bool player) {
            var g = make(n, upper);
            var anim = g.AddComponent<Animation>();
            var u = g.AddComponent<UpperPanelCountryBall>();
            u.renderer = body(g.transform);
            u.isPlayer = player;
            u.equipmentsForAnimation = new GameObject[0];
            var a = u.animations = new UpperPanelCountryBall.Animations {
                idleAnimations = new[] { clip("idle", 2) }, keyUp = clip("keyUp", 0.5f), keyDown = clip("keyDown", 0.5f),
                remotePick = clip("remotePick", 0.5f), remoteControl = clip("remoteControl", 1)
            };
            foreach (var c in new[] { a.idleAnimations[0], a.keyUp, a.keyDown, a.remotePick, a.remoteControl }) anim.AddClip(c, c.name);
            return u;
        }

        var gcGo = root("GameController");
        var gc = gcGo.AddComponent<GameController>();
        var canvas = root("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
        // The drag area lies under the rest of the screen; a panel stretched over the screen covers it.
        var drag = ui<EventTrigger>("DragArea", canvas);
        // Each call adds a separate Entry, so Drag ends up with two entries, the camera's first
        // and then the controller's.
        void on(EventTriggerType id, UnityAction<BaseEventData> a) {
            var e = new EventTrigger.Entry { eventID = id };
            e.callback.AddListener(a);
            drag.triggers.Add(e);
        }
        on(EventTriggerType.BeginDrag, cam.onEarthDragStart);
        on(EventTriggerType.Drag, cam.onEarthDrag);
        on(EventTriggerType.Drag, gc.OnEarthDrag);
        on(EventTriggerType.EndDrag, cam.onEarthDragEnd);

        // Weapons, in the order of their bottom buttons when all are chosen.
        var weaponRoot = root("Weapons").transform;
        // Each weapon loads its data from Resources "weapon/" plus its name and gets an icon
        // sprite of that name.
        T weapon<T>(string n) where T : PlayerWeapon {
            var w = obj<T>(n, weaponRoot);
            w.data = Resources.Load<PlayerWeaponData>("weapon/" + n);
            w.icon = new Sprite { name = n };
            return w;
        }
        var tap = weapon<TapSystem>("tap");
        tap.tapEffect = asset("TapEffect", typeof(MeshRenderer), typeof(TapEffect));
        tap.tapEffect.GetComponent<MeshRenderer>().sharedMaterial = mat("tap");
        tap.tapCountry = sound("tapCountry");
        tap.tapGround = sound("tapGround");
        var drone = weapon<Drone>("drone");
        var gun = weapon<Minigun>("minigun");
        gun.startSound = gun.gameObject.AddComponent<AudioSource>();
        gun.startSound.clip = sound("gunStart");
        gun.fireSound = gun.gameObject.AddComponent<AudioSource>();
        gun.fireSound.clip = sound("gunFire");
        gun.fireSound.loop = true;
        gun.cameraCtrl = cam;
        gun.uiRoot = ui("MinigunUI", canvas);
        gun.crosshair = (RectTransform)ui<Image>("Crosshair", gun.uiRoot.transform).transform;
        // Integer halves of the screen size, e.g. (960,540) on a 1920x1080 screen.
        gun.crosshair.position = new Vector3(Screen.width / 2, Screen.height / 2);
        gun.crosshairFill = ui<Image>("Fill", gun.crosshair);
        gun.hitEffect = new[] { asset("Spark") };
        var nuke = weapon<NuclearSystem>("nuke");
        nuke.coolDownDuration = 10;
        nuke.tapEffect = fx("NukeTarget", 3);
        nuke.nukeSiren = sound("siren");
        var missile = asset("NuclearMissile");
        make("trail", missile.transform, typeof(ParticleSystem));
        // Chain: NuclearSystem fires the NuclearMissile, whose explosion is the blast object,
        // which destroys itself after 5 seconds.
        nuke.missileSource = missile.AddComponent<NuclearMissile>();
        var blast = asset("NuclearExplosion");
        var mushroom = make("mushroomTop", blast.transform, typeof(ParticleSystem));
        blast.AddComponent<NuclearExplosion>().mushroomTop = mushroom.GetComponent<ParticleSystem>();
        blast.AddComponent<SelfDestruct>().life = 5;
        nuke.missileSource.explosionSource = blast;
        var sat = weapon<Satellite>("satellite");
        sat.root = make("radar", sat.transform);
        sat.cameraLocater = sat.root.AddComponent<FaceToCamera>();
        sat.satellite = make("satellite", sat.root.transform).transform;
        sat.ceilRootPositive = make("ceilsPositive", sat.satellite).transform;
        sat.ceilRootNegative = make("ceilsNegative", sat.satellite).transform;
        sat.ceilsPositive = new[] { make("ceil", sat.ceilRootPositive).transform };
        sat.ceilsNegative = new[] { make("ceil", sat.ceilRootNegative).transform };
        sat.radarCircle = obj<MeshRenderer>("radarCircle", sat.root.transform);
        sat.radarCircle.sharedMaterial = mat("radar");
        sat.particles = obj<ParticleSystem>("dots", sat.root.transform);
        sat.line = obj<LineRenderer>("line", sat.transform);

        // The screen: HUD, panels, weapon button template.
        var bar = ui<HappinessBar>("HappinessBar", canvas);
        bar.fill = ui<Image>("Fill", bar.transform);
        bar.reducingSign = make("Reducing", bar.transform);
        var bubble = ui<UpperPanelTextBubble>("UpperBubble", canvas);
        bubble.text = ui<Text>("Text", bubble.transform);
        bubble.leftTail = make("LeftTail", bubble.transform);
        bubble.rightTail = make("RightTail", bubble.transform);
        var tutor = cover(ui<TutorialPanel>("TutorialPanel", canvas));
        tutor.title = ui<Text>("Title", tutor.transform);
        tutor.image = ui<Image>("Image", tutor.transform);
        button("TutorialNext", tutor.transform, tutor.onNextTap);
        var speech = ui<CountryOnEarthTextBubble>("CountryBubble", canvas);
        speech.text = ui<Text>("Text", speech.transform);
        speech.icon = ui<RawImage>("Icon", speech.transform);
        var pause = cover(ui<PausePanel>("PausePanel", canvas));
        button("Resume", pause.transform, pause.onExitTap);
        button("PauseButton", canvas, gc.onPauseTap);
        var testPanel = ui("TestPanel", canvas);
        var slider = ui<Slider>("TestDifficulty", testPanel.transform);
        slider.maxValue = 200;
        slider.wholeNumbers = true;
        // The slider takes whole values up to 200 and calls setSolvedSpawnsForTest on each change;
        // "slide TestDifficulty N" drives it.
        slider.onValueChanged.AddListener(gc.setSolvedSpawnsForTest);
        for (int i = 0; i < crises.Count; i++) {
            // A copy per iteration: a lambda capturing i would read the shared loop variable,
            // crises.Count, after the loop ends.
            int n = i;
            button("spawn_" + crises[i].name, testPanel.transform, () => gc.onTestSpawnEnemy(n));
        }
        // over stays active until after the initializer below has made its GameOverMessage child,
        // and is deactivated at the end.
        var over = cover(ui("GameOver", canvas).transform).gameObject;
        var buttons = ui<HorizontalLayoutGroup>("WeaponButtons", canvas);
        // The template for weapon buttons, hidden when it is handed to sourceLibrary.
        var wb = ui<BottomWeaponButton>("WeaponButton", buttons.transform);
        wb.image1 = ui<Image>("Icon", wb.transform);
        wb.buttonBase = ui<Image>("Base", wb.transform);
        wb.buttonDark = ui<Image>("Dark", wb.transform);
        wb.spriteOff = new Sprite { name = "off" };
        wb.spriteOn = new Sprite { name = "on" };
        wb.clickSound = sound("click");
        // Each health asset gets its own "health" material.
        HealthUI health(string n) {
            var g = asset(n, typeof(MeshRenderer));
            g.GetComponent<MeshRenderer>().sharedMaterial = mat("health");
            return g.AddComponent<HealthUI>();
        }

        var tutorRoot = root("Tutor").transform;
        var path = obj<LeadingPath>("LeadingPath", tutorRoot);
        path.GetComponent<MeshRenderer>().sharedMaterial = mat("path");
        path.textureOffset = new Vector2(0, -1);
        var arrow = obj<EarthObjectMarker>("Arrow", tutorRoot);
        arrow.relativeOffset = new Vector3(0, 10, 0);

        // Each source is another AudioSource on the controller's object, which ends up with two:
        // droneFlight and losingAlert.
        AudioSource source(string n) {
            var a = gcGo.AddComponent<AudioSource>();
            a.clip = sound(n);
            return a;
        }
        gc.camera = cam;
        // The same order as their bottom buttons: tap, drone, minigun, nuke, satellite.
        gc.weapons = new PlayerWeapon[] { tap, drone, gun, nuke, sat };
        gc.uiLibrary = new GameController.UILibrary {
            score = ui<Text>("Score", canvas), happinessBar = bar, upperTextBubble = hide(bubble),
            crisisIcons = ui<GridLayoutGroup>("CrisisIcons", canvas), tutorialPanel = hide(tutor),
            countryTextBubbleSource = hide(speech), pausePanel = hide(pause), testPanel = testPanel,
            testDifficultySlider = slider, testDifficultyText = ui<Text>("TestDifficultyText", testPanel.transform),
            losingAlertRed = ui<Image>("LosingAlert", canvas), dragArea = drag,
            healthEnemy = health("HealthEnemy"), healthFriend = health("HealthFriend"),
            gameOver = over, gameOverMessage = ui<Text>("GameOverMessage", over.transform)
        };
        over.SetActive(false);
        // The coin prefab and the hidden button template join the ball as the controller's
        // sources.
        gc.sourceLibrary = new GameController.SourceLibrary { countryBall = countryBall, coin = coin, weaponButton = hide(wb) };
        gc.tutorLibrary = new GameController.TutorLibrary {
            buttonBlock = ui("ButtonBlock", canvas), leadingPath = path, tutorCrisis = crises[0],
            blackBlock1 = ui<Image>("BlackBlock", canvas), arrow = hide(arrow),
            ring = ui("Ring", canvas)
        };
        // Only the right ball is the player's.
        gc.gameLibrary = new GameController.GameLibrary { leftBall = upperBall("LeftBall", false), rightBall = upperBall("RightBall", true), crisises = crises.ToArray() };
        // The learning curve runs linearly from (0,0) to (1,1).
        gc.setting = new GameController.Setting { HappinessRecover = 0.02f, learningCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)) };
        gc.soundLibrary = new GameController.SoundLibrary {
            nukeSiren = nuke.nukeSiren, droneFlight = source("droneFlight"), musicNormal = sound("musicNormal"), musicUrgent = sound("musicUrgent"),
            switchAttack = sound("switchAttack"), coins = sound("coins"), music = sound("music"), losingAlert = source("losingAlert"), failTap = sound("failTap")
        };
        // wake runs after every library of the controller is set.
        wake();
    }

    // Status lines of the main scene: score, happiness, weapons, crises (screen point if tappable), sky and shadows, bubble, panels.
    public static void statusMain(TextWriter o) {
        var gc = GameController.instance;
        // Outside the main scene's play this prints nothing.
        if (gc == null) return;
        var ui = gc.uiLibrary;
        o.WriteLine($"score: {ui.score.text}, happiness: {gc.happiness:0.00}, round: {gc.solvedSpawns}, balls: {CountryBall.list.Count}, coins picked: {TempData.current.coinRecord}");
        // FirstOrDefault picks the first activated weapon, or none. FindObjectsOfType skips
        // inactive objects, so the hidden button template is left out of the button list.
        var active = gc.weapons.FirstOrDefault(w => w.isActivated());
        o.WriteLine("weapon: " + (active ? active.data.name : "none") + " of " + string.Join(", ", Object.FindObjectsOfType<BottomWeaponButton>().Select(b => b.target.data.name)));
        // Each crisis in RepulsiveObject.list is printed with its name and the point from at.
        o.WriteLine("crises: " + string.Join(", ", RepulsiveObject.list.Select(r => $"{r.data.name} at " + at(r))));
        var sky = Object.FindObjectOfType<SkyManager>();
        // The sky's "_Pointer" value is printed to two decimals, the stars are shown or hidden by
        // their object's activeSelf, and shadows is the shadow system's current particle count.
        o.WriteLine($"sky: {sky.background.sharedMaterial.GetFloat("_Pointer"):0.00}, stars " + (sky.starSystem.gameObject.activeSelf ? "shown" : "hidden")
            + $", shadows: {Object.FindObjectOfType<ShadowManager>().GetComponent<ParticleSystem>().particleCount}");
        // The bubble, instruction, pause and game-over lines print only while their element shows.
        if (ui.upperTextBubble.isShowingText()) o.WriteLine("bubble: " + ui.upperTextBubble.text.text);
        if (ui.tutorialPanel.gameObject.activeSelf) o.WriteLine("instruction: " + ui.tutorialPanel.title.text);
        if (ui.pausePanel.gameObject.activeSelf) o.WriteLine("paused");
        if (ui.gameOver.activeSelf) o.WriteLine("game over: " + ui.gameOverMessage.text);
    }
}
