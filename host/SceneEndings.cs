// Scenes "opening" and "gameover": the plainest object sets their scripts dereference (see Scenes.cs).
using UnityEngine;

public static partial class Scenes {
    static void buildOpening() { }
    static void buildGameOver() { }
}
