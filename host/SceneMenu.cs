// Scene "menu": the plainest object set its scripts dereference (see Scenes.cs).
using UnityEngine;

public static partial class Scenes {
    static void buildMenu() { }
}
