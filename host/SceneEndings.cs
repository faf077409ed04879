// Scenes "opening" and "gameover": the plainest object sets their scripts dereference (see Scenes.cs).
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes {
    /// <summary>
    /// Builds the objects of the opening and gameover scenes. buildOpening adds Opening, with its
    /// Animation clip and a "ball" child, to an inactive object, then activates it so Opening wakes
    /// with its fields already set. buildGameOver builds four endings (UN judge, vault, no man,
    /// obesity) from roots holding cameras, text bubbles and a country-ball player, plus a result
    /// panel. It wires the movie and back buttons to GameOverController, hands it everything, and
    /// calls wake last. statusGameOver prints the result panel when it shows; otherwise it prints
    /// each active ending with its first text.
    /// </summary>
    static void buildOpening() {
        var g = new GameObject("Opening");
        g.SetActive(false);
        var op = g.AddComponent<Opening>();
        op.animation = g.AddComponent<Animation>();
        op.animation.clip = clip("opening", 12);
        op.forceName = make("ball", g.transform);
        g.SetActive(true);
    }

    static void buildGameOver() {
        // A UI object with a "Text" child; statusGameOver reads that child through
        // GetComponentInChildren.
        GameObject bubble(string n, Transform p) {
            var b = ui(n, p);
            text("Text", b.transform);
            return b;
        }
        Camera cam(string n, Transform p) => make(n, p, typeof(Camera)).GetComponent<Camera>();
        // A background country ball with a skinned body, one "flag" material and an empty, not
        // null, idle-animation array.
        CountryBallBackground player(Transform p) {
            var b = make("player", p).AddComponent<CountryBallBackground>();
            b.renderer = make("body", b.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
            b.renderer.sharedMaterials = new[] { new Material(Shader.Find("flag")) { name = "flag" } };
            b.idleAnimations = new AnimationClip[0];
            return b;
        }

        var un = root("UNJudge");
        var judge = new GameOverController.GameOverUNJudge {
            root = un, camera1 = cam("Camera1", un.transform), camera2 = cam("Camera2", un.transform),
            textBubble1 = bubble("JudgeBubble", un.transform), textBubble2 = bubble("PlayerBubble", un.transform), player = player(un.transform),
            speech1 = new[] { "Order! The United Nations court is in session.", "You hurt the very countries you swore to protect." },
            speech2 = new[] { "But... I was only trying to help!" }
        };

        var vaultRoot = root("Vault");
        var door = make("door", vaultRoot.transform, typeof(MeshFilter), typeof(MeshRenderer));
        // The door's mesh bounds span 1 by 4 by 1 around its center.
        door.GetComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(1, 4, 1)) };
        var vault = new GameOverController.GameOverVault {
            root = vaultRoot, camera = cam("Camera", vaultRoot.transform), textField = text("Text", vaultRoot.transform),
            player = player(vaultRoot.transform), speech = new[] { "The world was too sad to go on.", "So you locked yourself away.", "Nobody came to the door." },
            cameraPos1 = new Vector3(0, 2, -20), cameraPos2 = new Vector3(0, 2, -8), door = door.transform, doorStartX = 10
        };

        var noManRoot = root("NoMan");
        var noMan = new GameOverController.GameOverNoMan {
            root = noManRoot, camera = cam("Camera", noManRoot.transform), fade = ui<Image>("Fade", noManRoot.transform),
            textBubble1 = bubble("BubbleA", noManRoot.transform), textBubble2 = bubble("BubbleB", noManRoot.transform), player = player(noManRoot.transform),
            knotMaterial = new Material(Shader.Find("knot")) { name = "knot" },
            speech = new[] { "<a>Hello? Is anybody still out there?", "<b>Only you and me are left.", "<fade>", "<a>I will tie the knot, then." }
        };

        var obesityRoot = root("Obesity");
        var obesity = obesityRoot.AddComponent<ObesityEnding>();
        obesity.textBubble = bubble("Bubble", obesityRoot.transform);
        obesity.speech = new[] { "One more McFreedom burger...", "My heart! Call a doctor!" };

        var panel = root("ResultPanel");
        var result = new GameOverController.ResultPanel {
            root = panel, score = text("Score", panel.transform), solved = text("Solved", panel.transform), timer = text("Time", panel.transform),
            coin = text("Coin", panel.transform), extraCoin = text("ExtraCoin", panel.transform, "+{0} bonus, +{1} for the score"),
            movieButton = ui<Button>("MovieButton", panel.transform)
        };
        // The back button is not part of ResultPanel; it reaches the controller only through its
        // onClick listener.
        var back = ui<Button>("BackButton", panel.transform);

        var ctrlRoot = root("GameOverController");
        var ctrl = ctrlRoot.AddComponent<GameOverController>();
        // The listeners can be added only once the controller exists, so the panel's button is
        // wired here rather than in its initializer.
        result.movieButton.onClick.AddListener(ctrl.onMovieButtonTap);
        back.onClick.AddListener(ctrl.onBackButtonTap);
        ctrl.gameOverUNJudge = judge;
        ctrl.gameOverVault = vault;
        ctrl.gameOverNoMan = noMan;
        ctrl.gameOverObesity = obesity;
        ctrl.resultPanel = result;
        ctrl.soundLibrary = new GameOverController.SoundLibrary {
            talk = sound("talk", 0.3f), music = sound("gameover", 60)
        };
        // wake runs after every field of the controller has been set.
        wake();
    }

    // Status lines of the gameover scene: the running ending and its shown line, or the result texts.
    public static void statusGameOver(TextWriter o) {
        var c = Object.FindObjectOfType<GameOverController>();
        // Outside the gameover scene this prints nothing.
        if (c == null) return;
        var r = c.resultPanel;
        // While the result panel shows, no ending lines are printed.
        if (r.root.activeSelf) {
            o.WriteLine($"result: score {r.score.text}, solved {r.solved.text}, time {r.timer.text}, coins {r.coin.text}, extra {r.extraCoin.text}, movie button {(r.movieButton.interactable ? "on" : "off")}");
            return;
        }
        // The obesity ending is checked through its component's object, the others through their
        // roots. An ending whose Text is empty prints without the colon part, e.g. "ending:
        // Vault".
        foreach (var ending in new[] { c.gameOverUNJudge.root, c.gameOverVault.root, c.gameOverNoMan.root, c.gameOverObesity.gameObject }) {
            if (!ending.activeSelf) continue;
            var line = ending.GetComponentInChildren<Text>();
            o.WriteLine("ending: " + ending.name + (line && line.text != "" ? ": " + line.text : ""));
        }
    }
}
