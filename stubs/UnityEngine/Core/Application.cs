// Stand-in for UnityEngine's Application (Unity engine): version, Quit and opened URLs recorded, old level API over scenes.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class Application {
        public static string version = "1.0";
        public static bool isPlaying => true;
        public static bool quitRequested;                                  // host: stop when set
        public static readonly List<string> openedURLs = new List<string>();
        public static void Quit() { quitRequested = true; PlayerPrefs.Save(); }
        public static void OpenURL(string url) => openedURLs.Add(url);
        public static void LoadLevel(string name) => SceneManager.LoadScene(name);
        public static bool UnloadLevel(string name) => Engine.Unload(name);
        internal static void Reset() { version = "1.0"; quitRequested = false; openedURLs.Clear(); }
    }
}
