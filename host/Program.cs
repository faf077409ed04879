// The console start: does the engine's part (scenes, frames, input as typed commands) and no more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Drives the game from standard input. Main takes an optional "--prefs" path, start resets the
/// engine and loads the first scene, and each line read is handed to run until run returns false,
/// input ends or the application requests a quit; PlayerPrefs are then saved. run splits a line on
/// spaces and maps its first word to a scene load, a timed wait, a key press, a click, a tap, hold
/// or drag, a slider value, a focus change or a status dump, most of them followed by one frame of
/// frameTime. The pointer helpers send PointerEvents to the object dragArea returns and set the
/// Input mouse and touch state around the same frames, so polling scripts and event handlers see
/// one gesture. Malformed commands print "bad command" and other exceptions print their message,
/// and the session goes on.
/// </summary>
public static class Program {
    /// <summary>
    /// Seconds per simulated frame, 1/30 (about 0.0333); every Engine.Frame call in this class
    /// steps by it.
    /// </summary>
    public const float frameTime = 1f / 30f;

    public static int Main(string[] args) {
        string prefs = "prefs.txt";
        // Scans word pairs, so a trailing "--prefs" with no value is ignored and "prefs.txt"
        // stays; if "--prefs" appears twice, the last one wins.
        for (int i = 0; i + 1 < args.Length; i++) {
            if (args[i] == "--prefs") prefs = args[i + 1];
        }
        start(prefs);
        string line;
        // ReadLine returns null at end of input, which ends the session like "quit"; quitRequested
        // is checked after each command, so a quit requested during that command's frames stops
        // the loop before the next line.
        while ((line = Console.ReadLine()) != null) {
            if (!run(line, Console.Out) || Application.quitRequested) break;
        }
        // Runs after the loop however it ended: quit, end of input or a quit request.
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>Fresh engine, saved data from the prefs file, the first scene loaded and one frame run.</summary>
    public static void start(string prefsPath, int seed = 0) {
        // Reset comes first so that the prefs path, seed and scene registration below apply to the
        // fresh engine.
        Engine.Reset();
        PlayerPrefs.filePath = prefsPath;
        // The seed defaults to 0, so UnityEngine.Random gives the same sequence on every run, and
        // the same commands replay the same way.
        Random.InitState(seed);
        Scenes.register();
        // Index 0 is a build index; the frame after the load gives the scene one update before the
        // first command is read.
        SceneManager.LoadScene(0);
        Engine.Frame(frameTime);
    }

    /// <summary>Runs one typed command; false on quit.</summary>
    public static bool run(string line, TextWriter output) {
        // RemoveEmptyEntries drops the gaps between repeated spaces, e.g. "  click  WeaponButton 2
        // " becomes ["click", "WeaponButton", "2"].
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank line does nothing and keeps the session going.
        if (w.Length == 0) return true;
        try {
            switch (w[0]) {
            case "quit":
                return false;
            case "scene":
                // A missing scene name raises IndexOutOfRangeException, which prints "bad
                // command".
                SceneManager.LoadScene(w[1]);
                Engine.Frame(frameTime);
                break;
            case "wait":
                // "wait 2" advances the engine by 2 seconds with the input left as it is.
                Engine.Run(float.Parse(w[1]));
                break;
            case "key":
                // The key name is matched case-insensitively, so "key escape" and "key Escape"
                // press the same KeyCode; an unknown name raises ArgumentException and prints "bad
                // command".
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                Engine.Frame(frameTime);
                break;
            case "click":
                // "click name [n]": n defaults to 1, the first match.
                click(w[1], w.Length > 2 ? int.Parse(w[2]) : 1, output);
                break;
            case "focus":
                // "focus on" sends true to OnApplicationFocus handlers; any other word sends
                // false.
                Engine.Broadcast("OnApplicationFocus", w[1] == "on");
                Engine.Frame(frameTime);
                break;
            case "tap":
                // A tap is a hold of zero extra seconds: press, one frame, release.
                tap(new Vector2(float.Parse(w[1]), float.Parse(w[2])), 0f);
                break;
            case "hold":
                tap(new Vector2(float.Parse(w[1]), float.Parse(w[2])), float.Parse(w[3]));
                break;
            case "slide":
                // First raises InvalidOperationException when no active slider has that name.
                // Setting value invokes the slider's onValueChanged listeners, as a user's move
                // would.
                Object.FindObjectsOfType<Slider>().First(s => s.name == w[1] && s.gameObject.activeInHierarchy).value = float.Parse(w[2]);
                Engine.Frame(frameTime);
                break;
            case "drag":
                // "drag x1 y1 x2 y2" moves one pointer; "drag2" takes eight numbers, with the
                // second pointer's move starting at word 5.
                drag(move(w, 1));
                break;
            case "drag2":
                drag(move(w, 1), move(w, 5));
                break;
            case "status":
                status(output);
                break;
            default:
                // An unknown first word is reported, and the session continues.
                output.WriteLine("unknown command: " + w[0]);
                break;
            }
        } catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidOperationException) {
            // Covers the failures a malformed command raises: a missing word, an unparsable
            // number, an unknown KeyCode, or no matching slider.
            output.WriteLine("bad command: " + line);
        } catch (Exception e) {
            // As Unity logs an exception thrown by a handler and goes on.
            output.WriteLine("error: " + e.Message);
        }
        // Every command except quit returns true, including failed ones.
        return true;
    }

    /// <summary>The nth active object of that name, in hierarchy order (e.g. the second weapon button).</summary>
    static void click(string name, int nth, TextWriter output) {
        // Keeps active objects with exactly that name and skips nth-1 of them, so "click
        // WeaponButton 2" gets the second. Skip treats 0 or a negative count as nothing to skip,
        // so nth 0 gives the first; too few matches leave target null.
        GameObject target = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .Where(g => g.name == name && g.activeInHierarchy).Skip(nth - 1).FirstOrDefault();
        // The click event carries position zero, not a screen point.
        var data = new PointerEventData { position = Vector2.zero, pressPosition = Vector2.zero };
        // Unity clicks on release: the press has a frame of its own first.
        Input.SetMouseButton(0, true);
        Engine.Frame(frameTime);
        Input.SetMouseButton(0, false);
        // A null target, or a Send that returns false, prints the message; the release frame below
        // runs either way.
        if (target == null || !PointerEvents.Send(target, EventTriggerType.PointerClick, data)) {
            output.WriteLine("nothing to click: " + name);
        }
        Engine.Frame(frameTime);
    }

    /// <summary>The game's drag area: the active object that a scene names "DragArea" (none: the pointer events go nowhere).
    /// As Unity's event system gives the pointer to the topmost UI, an active later sibling stretched over the screen (a panel) covers it.</summary>
    static GameObject dragArea() {
        // GameObject.Find returns only active objects, so an inactive DragArea counts as none.
        GameObject area = GameObject.Find("DragArea");
        if (area == null) return null;
        Transform screen = area.transform.parent;
        // Only later siblings are checked, since those draw above it. A child that is active
        // itself and anchored from (0,0) to (1,1) stretches over the whole parent and hides the
        // area. A child that is not a RectTransform becomes null through `as` and is passed over.
        for (int i = area.transform.GetSiblingIndex() + 1; i < screen.childCount; i++) {
            var r = screen.GetChild(i) as RectTransform;
            if (r && r.gameObject.activeSelf && r.anchorMin.Equals(Vector2.zero) && r.anchorMax.Equals(Vector2.one)) return null;
        }
        return area;
    }

    /// <summary>
    /// Input state is set before each pointer event, so a script polling Input.touchCount or the
    /// mouse button agrees with the event it receives.
    /// </summary>
    static void tap(Vector2 position, float seconds) {
        var data = new PointerEventData { position = position, pressPosition = position };
        Input.mousePosition = position;
        Input.touchCount = 1;
        Input.SetMouseButton(0, true);
        PointerEvents.Send(dragArea(), EventTriggerType.PointerDown, data);
        Engine.Frame(frameTime);
        // "hold X Y S" keeps the press for S more seconds after the first frame.
        Engine.Run(seconds);
        Input.touchCount = 0;
        Input.SetMouseButton(0, false);
        // dragArea is looked up again at release, so a stretched panel shown during the hold makes
        // the up and click events go nowhere.
        PointerEvents.Send(dragArea(), EventTriggerType.PointerUp, data);
        PointerEvents.Send(dragArea(), EventTriggerType.PointerClick, data);
        Engine.Frame(frameTime);
    }

    /// <summary>A pointer's move from X,Y to X,Y: four numbers of the command from index i.</summary>
    static (Vector2 from, Vector2 to) move(string[] w, int i) =>
        (new Vector2(float.Parse(w[i]), float.Parse(w[i + 1])), new Vector2(float.Parse(w[i + 2]), float.Parse(w[i + 3])));

    /// <summary>Each pointer presses, drags in ten steps along its move at once with the others, and lifts.</summary>
    static void drag(params (Vector2 from, Vector2 to)[] moves) {
        const int steps = 10;
        // One PointerEventData per pointer, starting at its from point and reused for every later
        // event, so delta and dragging carry over between steps.
        var pointers = moves.Select(m => new PointerEventData { position = m.from, pressPosition = m.from }).ToArray();
        Input.touchCount = moves.Length;
        Input.SetMouseButton(0, true);
        // The mouse position follows only the first pointer.
        Input.mousePosition = moves[0].from;
        foreach (var data in pointers) PointerEvents.Send(dragArea(), EventTriggerType.PointerDown, data);
        // As in tap, the press gets a frame of its own before the drag begins.
        Engine.Frame(frameTime);
        foreach (var data in pointers) {
            data.dragging = true;
            PointerEvents.Send(dragArea(), EventTriggerType.BeginDrag, data);
        }
        for (int i = 1; i <= steps; i++) {
            for (int j = 0; j < moves.Length; j++) {
                // The fraction is i/10, so step 10 lands exactly on the target. From (0,0) to
                // (100,50), step 3 is at (30,15), and each step's delta is (10,5).
                Vector2 next = Vector2.Lerp(moves[j].from, moves[j].to, i / (float)steps);
                // The delta is taken from the previous position, so it must be computed before
                // position is overwritten.
                pointers[j].delta = next - pointers[j].position;
                pointers[j].position = next;
                // Every pointer moves once per step before the shared frame runs, which is how
                // several pointers drag at the same time.
                PointerEvents.Send(dragArea(), EventTriggerType.Drag, pointers[j]);
            }
            Input.mousePosition = pointers[0].position;
            Engine.Frame(frameTime);
        }
        Input.touchCount = 0;
        Input.SetMouseButton(0, false);
        // Each pointer ends its drag before its pointer-up, and only then is dragging cleared.
        foreach (var data in pointers) {
            PointerEvents.Send(dragArea(), EventTriggerType.EndDrag, data);
            PointerEvents.Send(dragArea(), EventTriggerType.PointerUp, data);
            data.dragging = false;
        }
        Engine.Frame(frameTime);
    }

    static void status(TextWriter o) {
        o.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        // The save-data lines print only when weaponSelectedList is set.
        if (MainData.weaponSelectedList != null) {
            o.WriteLine("coins: " + MainData.coins);
            o.WriteLine("avatar: " + (MainData.avatarCountry ? MainData.avatarCountry.name : "none"));
            o.WriteLine("weapons: " + string.Join(", ", MainData.weaponSelectedList.Select(w => w ? w.name : "none")));
            o.WriteLine("unlocked: " + string.Join(", ", MainData.countryUnlockedList.Select(c => c.name)));
        }
        Scenes.statusMenu(o);
        Scenes.statusGameOver(o);
        Scenes.statusMain(o);
        // statusCrises is called only while GameController.instance is set.
        if (GameController.instance != null) Scenes.statusCrises(o);
    }
}
