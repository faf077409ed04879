// Scene "menu": the plainest object set its scripts dereference (see Scenes.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes {
    // Runs an action each frame after the page scripts (names the clones they make, so a user can click them).
    class MenuNamer : MonoBehaviour {
        /// <summary>
        /// Set right after AddComponent in buildMenu, while the root is still inactive, so it is in
        /// place before the first LateUpdate runs.
        /// </summary>
        public Action act;
        /// <summary>
        /// LateUpdate comes after every Update in a frame, so clones made by the page scripts that
        /// frame are renamed before anything reads the hierarchy.
        /// </summary>
        void LateUpdate() => act();
    }

    // What the clip's animation event does: calls back once when the playing clip passes `at` seconds.
    class ClipEvent : MonoBehaviour {
        /// <summary>
        /// Seconds into the clip; fires only for a value the clip's time can reach, such as 1.5 in
        /// the 2-second gashapon clip.
        /// </summary>
        public float at;
        public Action call;
        /// <summary>
        /// Starting below any non-negative `at` lets the very first crossing fire.
        /// </summary>
        float last = -1;
        void Update() {
            var a = GetComponent<Animation>();
            // The time of the state named after the default clip, or -1 while nothing plays; the
            // -1 resets `last`, so each new play fires again.
            float t = a.isPlaying ? a[a.clip.name].time : -1;
            // Fires on the frame the time crosses `at` upward, even when a frame skips past it:
            // with at=1.5, frames at 1.4 then 1.6 fire once, and 1.6 then 1.7 does not fire again.
            if (last < at && t >= at) call();
            last = t;
        }
    }

    static void buildMenu() {
        // y moves the rect vertically from the parent's centre, which is how the page buttons get
        // stacked.
        RectTransform rect(string n, Transform p, float w, float h, float y = 0) {
            var r = (RectTransform)ui(n, p).transform;
            r.sizeDelta = new Vector2(w, h);
            r.localPosition = new Vector3(0, y);
            return r;
        }
        // Resources.Load gives null when no asset exists at the path.
        CountryData country(string path) => Resources.Load<CountryData>(path);
        // A menu ball: the flag material on a skinned renderer, as CountryBallBackground reads it.
        CountryBallBackground ball(string n, Transform p, CountryData c, bool animated = false) {
            var g = make(n, p, typeof(SkinnedMeshRenderer));
            var r = g.GetComponent<SkinnedMeshRenderer>();
            // A new material per ball, so changing one ball's flag does not change the others.
            r.sharedMaterial = new Material(Shader.Find("flag"));
            if (animated) g.AddComponent<Animation>();
            var b = g.AddComponent<CountryBallBackground>();
            b.renderer = r;
            b.country = c;
            b.idleAnimations = new[] { clip("idle", 2) };
            return b;
        }
        // Builds the child layout the profile reads: flag sits under ball, and lock, line and
        // unique sit directly under g.
        MenuAvatarControllerProfile profile(GameObject g) {
            var p = g.AddComponent<MenuAvatarControllerProfile>();
            p.lockIcon = ui("lock", g.transform);
            p.ball = ui("ball", g.transform);
            p.line = ui("line", g.transform);
            p.flag = ui<RawImage>("flag", p.ball.transform);
            p.uniqueProfile = ui<RawImage>("unique", g.transform);
            return p;
        }
        // Renames each direct child in sibling order, passing its index to f.
        void names(Transform parent, Func<int, string> f) {
            int i = 0;
            foreach (Transform t in parent) t.name = f(i++);
        }

        // Base menu: the UI camera, the transition view, the scrolling page buttons, the avatar ball.
        var top = root("MenuController");
        // top is an inactive root, so components added here get no Awake or OnEnable until wake()
        // at the end.
        var main = top.AddComponent<MainMenuController>();
        var cam = make("UICamera", top.transform, typeof(Camera)).GetComponent<Camera>();
        // With a 60 degree vertical view, the half-height seen at distance d is d·tan30°; for
        // Screen.height 1080, z = -935.3 and 935.3 × 0.577 ≈ 540, so exactly the screen height is
        // in view.
        cam.transform.position = new Vector3(0, 0, -Screen.height * 0.866f); // the screen fills its 60 degree view
        main.uiCamera = cam;
        main.musicList = new[] { sound("menuMusic", 120) };
        var trans = rect("Transition", top.transform, Screen.width, Screen.height);
        trans.gameObject.AddComponent<CanvasGroup>();
        trans.gameObject.SetActive(false);
        main.transitionRoot = trans.gameObject;
        main.transitionView = rect("TransitionView", trans, 600, 200).gameObject.AddComponent<MainMenuButton>();
        main.transitionView.referenceCamera = cam;
        var baseUI = root("BaseUI", typeof(RectTransform), typeof(Canvas));
        ((RectTransform)baseUI.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        main.baseUI = baseUI.GetComponent<Canvas>();
        var scroll = ui<CustomScrollRect>("DragArea", baseUI.transform);
        scroll.content = rect("Content", scroll.transform, Screen.width, Screen.height);
        main.scrollContent = scroll.content.gameObject;
        // One scroll rect serves as both the drag source and the followed scroll.
        main.scrollDrag = main.scrollFollow = scroll;
        main.avatars = new[] { ball("MenuBall", baseUI.transform, null) };
        main.defaultCountry = country("country/poland");

        // One page per button: its MenuPage (objects following the scroll, UI fading in), camera and controller.
        var pages = root("Pages");
        // The order fixes the indices pageOf and uiOfPage use below: Settings is 0 and Weapons is
        // 6.
        string[] pageNames = { "Settings", "Avatar", "Shop", "Achievements", "Credits", "Comics", "Weapons" };
        var pairs = new MainMenuController.ButtonScenePair[pageNames.Length];
        for (int i = 0; i < pairs.Length; i++) {
            var page = make(pageNames[i] + "Page", pages.transform).AddComponent<MenuPage>();
            var stage = make("Stage", page.transform);
            // The stage moves between 5 above and 5 below as the page scrolls.
            page.moveObject = new[] { new MenuPage.MoveObject {
                target = stage.transform, positionWhenTop = Vector3.up * 5, positionWhenBottom = Vector3.up * -5 } };
            page.uiCanvas = rect("UI", page.transform, Screen.width, Screen.height);
            page.uiCanvas.gameObject.AddComponent<CanvasGroup>();
            // Buttons are 200 high, 250 apart, with a gap of 50: Settings at y=150, Avatar at
            // -100, and Weapons at 150-1500 = -1350.
            var b = rect(pageNames[i] + "Button", scroll.content, 600, 200, 150 - 250 * i).gameObject.AddComponent<MainMenuButton>();
            b.referenceCamera = cam;
            b.targetCamera = make("Camera", page.transform, typeof(Camera)).GetComponent<Camera>();
            // page is declared inside the loop, so each lambda captures its own page and each
            // button opens its own page.
            b.gameObject.AddComponent<Button>().onClick.AddListener(() => main.onPageTap(page));
            pairs[i] = new MainMenuController.ButtonScenePair { button = b, scene = page };
        }
        main.buttonScenePairs = pairs;
        GameObject pageOf(int i) => pairs[i].scene.gameObject;
        Transform uiOfPage(int i) => pairs[i].scene.uiCanvas;

        // Settings.
        var settings = pageOf(0).AddComponent<MenuController>();
        var u = uiOfPage(0);
        settings.buttonAxisBased = button("AxisBasedButton", u, settings.onAxisBasedTap);
        settings.buttonPointBased = button("PointBasedButton", u, settings.onPointBasedTap);
        settings.buttonTestMode = button("TestModeButton", u, settings.onTestTap);
        text("Label", settings.buttonTestMode.transform, "Test Mode\nOff");
        settings.tutorialToggle = ui<Toggle>("TutorialToggle", u);
        // The toggle's new bool value is dropped, because the handler takes no argument.
        settings.tutorialToggle.onValueChanged.AddListener(v => settings.onTutorialToggle());
        settings.everyPlayToggle = ui<Toggle>("RecordingToggle", u);
        settings.everyPlayToggle.onValueChanged.AddListener(v => settings.onEveryPlayToggle());
        settings.musicSlider = ui<Slider>("MusicSlider", u);
        settings.soundSlider = ui<Slider>("SoundSlider", u);
        // Names the game scene that is registered as "main".
        settings.scene = "main";
        button("ClearDataButton", u, settings.onClearTap);
        // type copies i because the for variable is shared by every lambda; with the copy,
        // EndingTest3 calls onEndingTest(3) rather than the value i has after the loop.
        for (int i = 1; i <= 4; i++) {
            int type = i;
            button("EndingTest" + i, u, () => settings.onEndingTest(type));
        }

        // Avatar: the grid of country buttons (from a prefab), the displayed avatar and the haircut figure.
        var av = pageOf(1).AddComponent<MenuAvatarController>();
        u = uiOfPage(1);
        av.main = main;
        // The only animated avatar ball, so this one gets an Animation component.
        av.unitedNations = ball("UnitedNations", pageOf(1).transform, null, true);
        av.avatar = ball("AvatarBall", pageOf(1).transform, null);
        av.countrLabel = text("AvatarTitle", u);
        // A prefab template: it stays without a lifecycle, and the avatar controller clones it
        // into the grid.
        var avatarButton = asset("AvatarProfile", typeof(RectTransform));
        avatarButton.AddComponent<Button>();
        av.buttonSource = profile(avatarButton);
        av.buttonsPanel = rect("Grid", u, 400, 300);
        av.haircutPoint = new Vector3(0, 2, -3);
        av.haircutRotation = new Vector3(0, 30, 0);
        av.haircutEffect = make("HaircutEffect", pageOf(1).transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        av.haircutAnimation = clip("haircut", 1);
        av.haircutSource = sound("haircut");
        av.defaultBallModel = new Mesh { name = "ball" };
        button("AvatarLeftButton", u, av.onLeftTap);
        button("AvatarRightButton", u, av.onRightTap);

        // Shop: coins, decorative balls, the gashapon whose clip event spawns the drawn ball, result and alert.
        var shop = pageOf(2).AddComponent<MenuShopController>();
        u = uiOfPage(2);
        shop.main = main;
        shop.coinText = text("CoinText", u);
        shop.countryBall = profile(ui("DecoBall", ui("Deco", u).transform));
        shop.decoSpawnArea = new Vector3(300, 200, 50);
        var gashapon = make("Gashapon", pageOf(2).transform, typeof(Animation));
        shop.gashapon = gashapon.GetComponent<Animation>();
        shop.gashapon.clip = clip("gashapon", 2);
        // Stands in for the clip's event: 1.5 s into the 2 s draw clip, it calls spawnCountry once
        // per play.
        var spawn = gashapon.AddComponent<ClipEvent>();
        spawn.at = 1.5f;
        spawn.call = shop.spawnCountry;
        // Both points are local to the gashapon: index 0 is 2 units up and index 1 is 2 units
        // back.
        shop.countrySpawnPoints = new[] { make("SpawnTop", gashapon.transform).transform, make("SpawnOut", gashapon.transform).transform };
        shop.countrySpawnPoints[0].localPosition = Vector3.up * 2;
        shop.countrySpawnPoints[1].localPosition = Vector3.back * 2;
        shop.countrySource = ball("DrawnBall", pageOf(2).transform, null);
        shop.resultPanel = ui("ResultPanel", u);
        shop.resultCountrProfile = profile(ui("ResultProfile", shop.resultPanel.transform));
        shop.resultCountryText = text("ResultText", shop.resultPanel.transform);
        button("ResultOkayButton", shop.resultPanel.transform, shop.onResultOkayTap);
        shop.drawSound = sound("draw", 2);
        shop.alertPanel = ui<CanvasGroup>("AlertPanel", u);
        shop.alertText = text("AlertText", shop.alertPanel.transform);
        button("AdButton", u, shop.onAdTap);
        button("DrawButton", u, shop.onDrawTap);

        // Achievements: labels holding their templates.
        var ach = pageOf(3).AddComponent<MenuAchievementController>();
        u = uiOfPage(3);
        // The label text doubles as the format template, so {0} and {1} must stay in it.
        ach.timer = text("TimeLabel", u, "Played {0} min, {1} min of world peace");
        ach.counter = text("CounterLabel", u, "{0} crises solved, {1} innocents hurt");
        ach.tapUse = text("TapLabel", u, "Tapped {0} times");
        ach.droneUse = text("DroneLabel", u, "Drones sent {0} times");
        ach.minigunUse = text("MinigunLabel", u, "Minigun fired {0} times");
        ach.nukeUse = text("NukeLabel", u, "Nukes launched {0} times");
        // Pairs each label with the key at the same position, so the tapUse label gets "tapUse";
        // both arrays must keep the same order and length.
        ach.replaceList = new[] { ach.tapUse, ach.droneUse, ach.minigunUse, ach.nukeUse }.Select((t, i) =>
            new MenuAchievementController.ReplaceItem { target = t, key = new[] { "tapUse", "droneUse", "minigunUse", "nukeUse" }[i] }).ToArray();

        // Credits: the Hong Kong ball and three links.
        var credit = pageOf(4).AddComponent<MenuCreditController>();
        u = uiOfPage(4);
        credit.hongkong = ball("HongKongBall", pageOf(4).transform, country("country/hong_kong"));
        credit.britishHongKong = country("country_out/british_hong_kong");
        credit.websiteURL = "https://example.com/";
        credit.twitterURL = "https://twitter.com/";
        credit.facebookURL = "https://www.facebook.com/";
        button("WebsiteButton", u, credit.onWebsiteTap);
        button("TwitterButton", u, credit.onTwitterTap);
        button("FacebookButton", u, credit.onFacebookTap);

        // Comics: one entry per crisis (the main scene's CrisisData) and per ending, the viewer panel.
        var comic = pageOf(5).AddComponent<MenuComicController>();
        u = uiOfPage(5);
        // Kept in a local because the namer below also indexes it to name the comic entries.
        var crises = crisisAssets();
        comic.comics = crises.Select(c => new MenuComicController.ComicData { title = c.instructionData.title, crisis = c }).ToArray();
        // One entry per enum value in declared order; Unknown is titled "Opening" and the rest use
        // their enum name.
        comic.animations = ((MainData.GameOverType[])Enum.GetValues(typeof(MainData.GameOverType))).Select(t =>
            new MenuComicController.AnimationData { title = t == MainData.GameOverType.Unknown ? "Opening" : t.ToString(), gameover = t }).ToArray();
        comic.comicRoot = rect("Comics", u, 300, 600);
        comic.animationRoot = rect("Endings", u, 300, 600);
        // The entry template carries the Title and lock children; the status lines use lock to
        // mark locked buttons.
        var entry = asset("ComicEntry", typeof(RectTransform));
        comic.buttonSource = entry.AddComponent<Button>();
        text("Title", entry.transform);
        ui("lock", entry.transform);
        comic.comicPanel = ui("ComicPanel", u);
        comic.image = ui<Image>("ComicImage", comic.comicPanel.transform);
        button("ComicNextButton", comic.comicPanel.transform, comic.onNextTap);
        button("ComicLastButton", comic.comicPanel.transform, comic.onLastTap);
        button("ComicExitButton", comic.comicPanel.transform, comic.onExitTap);
        comic.disableObjects = new[] { pages };
        comic.menu = main;

        // Weapon choice: slots, a button template cloned per weapon asset, info panel, the first-run tutorial.
        var game = pageOf(6).AddComponent<MenuGameController>();
        u = uiOfPage(6);
        game.slots = new Image[3];
        for (int i = 0; i < 3; i++) {
            // n copies i so that each slot removes its own index.
            int n = i;
            game.slots[i] = ui<Image>("Slot" + i, u);
            game.slots[i].gameObject.AddComponent<Button>().onClick.AddListener(() => game.onSelectedWeaponRemove(n));
        }
        var weapons = Resources.LoadAll<PlayerWeaponData>("weapon");
        var list = ui("WeaponList", u).transform;
        // The template is the list's first child, and clones follow it; the namer depends on this
        // when it treats child 0 as the template.
        var wb = ui<MenuGameControllerButton>("WeaponTemplate", list);
        wb.mainButton = wb.gameObject.AddComponent<Button>();
        wb.icon = ui<Image>("Icon", wb.transform);
        wb.infoButton = ui<Button>("Info", wb.transform);
        game.buttonSource = wb;
        game.weaponList = weapons;
        game.playButton = button("PlayButton", u, main.onPlayTap);
        game.infoPanel = ui("InfoPanel", u);
        game.infoTitle = text("InfoTitle", game.infoPanel.transform);
        game.infoDescription = text("InfoDescription", game.infoPanel.transform);
        button("InfoCloseButton", game.infoPanel.transform, () => game.infoPanel.SetActive(false));
        game.soundAdd = sound("add");
        game.soundRemove = sound("remove");
        game.soundFail = sound("fail");
        game.bigScreenCanvas = ui<Canvas>("BigScreen", pageOf(6).transform);
        var tutor = ui("Tutor", u);
        var bubble = ui("Bubble", tutor.transform);
        game.tutorLibrary = new MenuGameController.TutorLibrary {
            root = tutor, black = ui<Image>("Black", tutor.transform), usa = rect("Usa", tutor.transform, 200, 200),
            bubble = bubble.transform, bubbleText = text("BubbleText", bubble.transform)
        };
        game.beforeSpeech = new[] { "Welcome, new leader!", "Every leader takes three weapons to keep the world happy." };
        game.afterSpeech = new[] { "Here are three to start with. Press Play when ready." };
        game.avoidRemoveSpeech = new[] { "Keep these three for your first game." };
        // First throws if no loaded weapon has one of these names, so all three assets must exist
        // under "weapon".
        game.presetWeapons = new[] { "tap", "drone", "minigun" }.Select(n => weapons.First(w => w.name == n)).ToArray();

        top.AddComponent<MenuNamer>().act = () => {
            names(av.buttonsPanel, i => {
                var p = av.buttonsPanel.GetChild(i).GetComponent<MenuAvatarControllerProfile>();
                // Prefers the unique picture when it is shown and otherwise uses the flag; with no
                // texture, the index names the button.
                var tex = p.uniqueProfile.gameObject.activeSelf ? p.uniqueProfile.texture : p.flag.texture;
                return "Avatar_" + (tex ? tex.name : i.ToString());
            });
            // Children past the crisis count fall back to their index.
            names(comic.comicRoot, i => "Comic_" + (i < crises.Count ? crises[i].name : i.ToString()));
            names(comic.animationRoot, i => "Ending_" + (i < comic.animations.Length ? comic.animations[i].gameover.ToString() : i.ToString()));
            // Assumes the clones follow the template in load order, so child 1 is weapons[0]:
            // "Weapon_" plus its name.
            names(list, i => i == 0 ? "WeaponTemplate" : "Weapon_" + weapons[i - 1].name);
            // Drops the prefix: "Weapon_drone" gives "Info_drone", while the template keeps
            // "Info_WeaponTemplate".
            foreach (Transform t in list) t.GetComponent<MenuGameControllerButton>().infoButton.name = "Info_" + t.name.Replace("Weapon_", "");
        };
        // Activates every root at once after all the wiring, so Awake and OnEnable see fields that
        // are already set.
        wake();
    }

    // Status lines of the menu: settings, music, opened links; the open page's texts, buttons, balls and images.
    public static void statusMenu(TextWriter o) {
        var main = Object.FindObjectOfType<MainMenuController>();
        // Without a menu controller, no lines are written.
        if (main == null) return;
        o.WriteLine($"settings: control {MainData.controlType}, skip tutorial {MainData.skipTutor}, recording {MainData.everyPlayEnabled}, " +
            $"music {MusicSoundController.musicVolume:0.##}, sound {MusicSoundController.soundVolume:0.##}, test mode {MainData.testMode}");
        var music = GameObject.Find("MusicSoundController")?.GetComponent<AudioSource>();
        // Unity's bool conversion treats a missing or destroyed source as false, so that case
        // prints "none".
        o.WriteLine("music: " + (music && music.isPlaying ? music.clip.name : "none"));
        if (Application.openedURLs.Count > 0) o.WriteLine("opened: " + string.Join(", ", Application.openedURLs));
        // Reads the controller's private current pair by reflection; pair?. below handles it being
        // null.
        var pair = (MainMenuController.ButtonScenePair)typeof(MainMenuController)
            .GetField("current", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
        var page = pair?.scene.gameObject;
        o.WriteLine("page: " + (page ? page.name : "none") + (page && !page.activeInHierarchy ? " (hidden)" : ""));
        // A hidden or missing page stops here, so only the visible page's contents are listed.
        if (!page || !page.activeInHierarchy) return;
        // Empty texts are skipped and newlines become spaces, so each label stays on the one line.
        o.WriteLine("texts: " + string.Join(" | ", page.GetComponentsInChildren<Text>().Where(t => t.text != "").Select(t => t.name + "=" + t.text.Replace("\n", " "))));
        // A direct child named lock that is active marks the button "(locked)"; otherwise a button
        // that is not interactable shows "(off)".
        o.WriteLine("buttons: " + string.Join(", ", page.GetComponentsInChildren<Button>().Select(b =>
            b.name + (b.transform.Find("lock")?.gameObject.activeSelf == true ? " (locked)" : b.interactable ? "" : " (off)"))));
        o.WriteLine("balls: " + string.Join(", ", page.GetComponentsInChildren<CountryBallBackground>().Select(b =>
            b.name + "=" + (b.getCountry() ? b.getCountry().name : "none"))));
        // Only images that have a sprite are listed, and the line is left out when there are none.
        var images = page.GetComponentsInChildren<Image>().Where(i => i.sprite).Select(i => i.name + "=" + i.sprite.name);
        if (images.Any()) o.WriteLine("images: " + string.Join(", ", images));
    }
}
