// The scene builders: in code, the plainest object set each scene's scripts dereference, wired as the scene would wire it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes {
    /// <summary>Build index 0 is the first scene, as in the game's build settings.</summary>
    public static void register() {
        Engine.RegisterScene("opening", buildOpening);
        Engine.RegisterScene("menu", buildMenu);
        Engine.RegisterScene("main", buildMain);
        Engine.RegisterScene("gameover", buildGameOver);
    }

    /// <summary>A new object under parent (or at the root), with components of the given types added in order.</summary>
    public static GameObject make(string name, Transform parent = null, params Type[] components) {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        foreach (var type in components) g.AddComponent(type);
        return g;
    }

    static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>An inactive scene root: wake() activates the roots once their fields are set, as a scene load does.</summary>
    static GameObject root(string name, params Type[] components) {
        var g = new GameObject(name);
        g.SetActive(false);
        roots.Add(g);
        foreach (var type in components) g.AddComponent(type);
        return g;
    }

    static void wake() {
        foreach (var g in roots) g.SetActive(true);
        roots.Clear();
    }

    /// <summary>A prefab asset: no lifecycle until the game instantiates it.</summary>
    static GameObject asset(string name, params Type[] components) {
        var g = Engine.CreatePrefab(name);
        foreach (var type in components) g.AddComponent(type);
        return g;
    }

    static GameObject ui(string name, Transform parent) => make(name, parent, typeof(RectTransform));
    static T ui<T>(string name, Transform parent) where T : Component => make(name, parent, typeof(RectTransform), typeof(T)).GetComponent<T>();

    static Text text(string name, Transform parent, string s = "") {
        var t = ui<Text>(name, parent);
        t.text = s;
        return t;
    }

    static Button button(string name, Transform parent, UnityAction action) {
        var b = ui<Button>(name, parent);
        b.onClick.AddListener(action);
        return b;
    }

    static AnimationClip clip(string name, float length) => new AnimationClip { name = name, length = length };
    static AudioClip sound(string name, float length = 1) => new AudioClip { name = name, length = length };

    /// <summary>Where the player sees c on screen: its collider's centre, else its position.</summary>
    public static Vector3 screenPoint(Component c) {
        var s = c.GetComponentInChildren<SphereCollider>();
        return Camera.main.WorldToScreenPoint(s ? s.transform.TransformPoint(s.center) : c.transform.position);
    }

    /// <summary>Whether a tap on c's screen point reaches c (nothing on the "Objects" or "BG" layers hides it).</summary>
    public static bool seen(Component c) {
        RaycastHit hit;
        return Physics.Raycast(Camera.main.ScreenPointToRay(screenPoint(c)), out hit, 9999, 1 << 8 | 1 << 9)
            && hit.collider.GetComponentInParent(c.GetType()) == c;
    }

    /// <summary>c's screen point for the status lines, "(hidden)" when a tap there would not reach it.</summary>
    static string at(Component c) {
        Vector3 p = screenPoint(c);
        return $"{p.x:0} {p.y:0}" + (seen(c) ? "" : " (hidden)");
    }
}
