// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredTypes: a plain int and prefs kept under their own keys, no encryption.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes {
    /// <summary>
    /// In this stub the struct keeps the number as a plain int in memory, while the toolkit's
    /// ObscuredInt holds it only in encrypted form, together with its crypto key.
    /// </summary>
    public struct ObscuredInt {
        int value;
        public static implicit operator ObscuredInt(int v) => new ObscuredInt { value = v };
        public static implicit operator int(ObscuredInt v) => v.value;
        public override string ToString() => value.ToString();
    }

    // Keys live in PlayerPrefs as "ObscuredPrefs.<key>".
    public static class ObscuredPrefs {
        static string K(string key) => "ObscuredPrefs." + key;

        public static int GetInt(string key, int d = 0) => PlayerPrefs.GetInt(K(key), d);
        public static void SetInt(string key, int v) { PlayerPrefs.SetInt(K(key), v); }
        public static float GetFloat(string key, float d = 0) => PlayerPrefs.GetFloat(K(key), d);
        public static void SetFloat(string key, float v) { PlayerPrefs.SetFloat(K(key), v); }
        public static string GetString(string key, string d = "") => PlayerPrefs.GetString(K(key), d);
        public static void SetString(string key, string v) { PlayerPrefs.SetString(K(key), v); }
        public static bool GetBool(string key, bool d = false) => PlayerPrefs.GetInt(K(key), d ? 1 : 0) != 0;

        public static void DeleteAll() => PlayerPrefs.DeleteKeys(k => k.StartsWith(K("")));
    }
}
