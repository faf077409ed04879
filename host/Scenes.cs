// The scene builders: in code, the plainest object set each scene's scripts dereference, wired as the scene would wire it.
using System;
using System.Reflection;
using UnityEngine;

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

    /// <summary>Sets a private serialised field, as a scene file would.</summary>
    public static void set(object target, string field, object value) {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy).SetValue(target, value);
    }
}
