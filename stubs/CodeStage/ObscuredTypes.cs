// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredTypes: a plain int and prefs kept under their own keys, no encryption.
using System.Collections.Generic;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes {
    public struct ObscuredInt {
        int value;
        public static implicit operator ObscuredInt(int v) => new ObscuredInt { value = v };
        public static implicit operator int(ObscuredInt v) => v.value;
        public override string ToString() => value.ToString();
    }

    // Keys live in PlayerPrefs as "ObscuredPrefs.<key>"; the list of them is kept under "ObscuredPrefs".
    public static class ObscuredPrefs {
        const string Index = "ObscuredPrefs";

        static string K(string key) {
            var keys = Keys();
            if (!keys.Contains(key)) {
                keys.Add(key);
                PlayerPrefs.SetString(Index, string.Join("\n", keys));
            }
            return Index + "." + key;
        }

        static List<string> Keys() {
            string s = PlayerPrefs.GetString(Index, "");
            return s.Length == 0 ? new List<string>() : new List<string>(s.Split('\n'));
        }

        public static int GetInt(string key, int d = 0) => PlayerPrefs.GetInt(Index + "." + key, d);
        public static void SetInt(string key, int v) { PlayerPrefs.SetInt(K(key), v); }
        public static float GetFloat(string key, float d = 0) => PlayerPrefs.GetFloat(Index + "." + key, d);
        public static void SetFloat(string key, float v) { PlayerPrefs.SetFloat(K(key), v); }
        public static string GetString(string key, string d = "") => PlayerPrefs.GetString(Index + "." + key, d);
        public static void SetString(string key, string v) { PlayerPrefs.SetString(K(key), v); }
        public static bool GetBool(string key, bool d = false) => PlayerPrefs.GetInt(Index + "." + key, d ? 1 : 0) != 0;
        public static void SetBool(string key, bool v) { PlayerPrefs.SetInt(K(key), v ? 1 : 0); }

        public static void DeleteAll() {
            foreach (var k in Keys()) PlayerPrefs.DeleteKey(Index + "." + k);
            PlayerPrefs.DeleteKey(Index);
        }
    }
}
