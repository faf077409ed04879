/*
 * Holds the game's persistent player state as static members and loads it once at startup.
 * SelfInit runs automatically on load: it stores the app version, loads country, weapon,
 * decoration and equipment assets from Resources, then restores coins, selected weapons, the
 * avatar, unlocked countries and unlocked contents from PlayerPrefs and ObscuredPrefs. The country
 * name lookup must be built before the avatar and unlocked countries are resolved, since both look
 * names up in it. Later calls such as unlockCountry, earnCoin and registerAdMovieTimes change the
 * in-memory state and write it back at once, and cleanPlayerPrefs wipes both stores and reruns
 * SelfInit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text;

public partial class MainData : MonoBehaviour {
    public static float talkSpeed = 5;
    public static float EarthRadius = 62;
    /// <summary>
    /// Filled from the "country" Resources folder, with countryExtraList from "country_out";
    /// unlocked countries and random unlocks draw from both.
    /// </summary>
    public static List<CountryData> countryList;
    public static List<CountryData> countryExtraList;
    public static List<CountryData> countryUnlockedList;

    public static List<PlayerWeaponData> weaponList;
    public static List<PlayerWeaponData> weaponUnlockedList;
    /// <summary>
    /// Can hold null entries for saved names that matched no weapon asset.
    /// </summary>
    public static List<PlayerWeaponData> weaponSelectedList;

    public enum ControlType {
        AxisBased,
        PointBased,
    }

    public enum GameOverType {
        Unknown,
        NotEnoughPopulation,
        TooDepressive,
        PlayerDamageTooMuch,
        Obesity,
    }

    [RuntimeInitializeOnLoadMethod]
    public static void SelfInit() {

        // The previous launch's version ("0" on a first run) is turned into a single number for
        // logging, then overwritten with the current one.
        string localVersion = PlayerPrefs.GetString("version", "0");
        string currentVersion = Application.version;
        string[] localSplit = localVersion.Split('.');
        string[] currentSplit = currentVersion.Split('.');
        float localV = 0;
        for(int i=0; i<localSplit.Length; i++) {
            // Each dot-separated part is scaled down by a further factor of 100, so "1.2.3" gives
            // 1 + 2×0.01 + 3×0.0001 = 1.0203; a part that is not a number makes float.Parse throw.
            localV += float.Parse(localSplit[i]) * Mathf.Pow(0.1f, i * 2);
        }
        float currentV = 0;
        for(int i=0; i<currentSplit.Length; i++) {
            currentV += float.Parse(currentSplit[i]) * Mathf.Pow(0.1f, i * 2);
        }
        print("version compare: " + localV + "->" + currentV);

        PlayerPrefs.SetString("version", currentVersion);

        countryList = new List<CountryData>();
        // Asset names in these folders are the keys that the saved unlock and avatar strings refer
        // to.
        countryList.AddRange(Resources.LoadAll<CountryData>("country"));

        countryExtraList = new List<CountryData>();
        countryExtraList.AddRange(Resources.LoadAll<CountryData>("country_out"));

        weaponList = new List<PlayerWeaponData>();
        weaponList.AddRange(Resources.LoadAll<PlayerWeaponData>("weapon"));

        decorationList = new List<ObjectData>();
        decorationList.AddRange(Resources.LoadAll<ObjectData>("decoration"));
        equipmentList = new List<ObjectData>();
        equipmentList.AddRange(Resources.LoadAll<ObjectData>("equipment"));

        adMovieTimes = new List<System.DateTime>();
        // Ad view times are stored as DateTime strings joined with '#', and are written back in
        // that form by registerAdMovieTimes.
        if(!string.IsNullOrEmpty(ObscuredPrefs.GetString("adMovieTimess", string.Empty))) {
            string[] adTimeStrArray = ObscuredPrefs.GetString("adMovieTimess", string.Empty).Split('#');
            for(int i=0; i<adTimeStrArray.Length; i++) {
                // A time saved under another culture's date format may not parse; it is dropped.
                System.DateTime adTime;
                if(System.DateTime.TryParse(adTimeStrArray[i], out adTime)) {
                    adMovieTimes.Add(adTime);
                }
            }
        }

        // New players start with 300 coins.
        coins = ObscuredPrefs.GetInt("coins", 300);

        string[] unlockWeaponStr = ObscuredPrefs.GetString("unlocked_weapons").Split(',');
        // Each saved name is matched against weapon asset names, and Find yields null for a name
        // with no asset, so the list keeps one slot per saved name.
        string[] selectWeaponStr = ObscuredPrefs.GetString("selected_weapons", "tap,drone,minigun").Split(',');
        weaponSelectedList = new List<PlayerWeaponData>();
        foreach(var weapon in selectWeaponStr) {
            weaponSelectedList.Add(weaponList.Find(obj => obj.name == weapon));
        }

        // Country names must be unique across both folders, because Dictionary.Add throws on a
        // repeated key and would stop the rest of SelfInit.
        countrySearchList = new Dictionary<string, CountryData>();
        foreach(CountryData c in countryList) {
            countrySearchList.Add(c.name, c);
        }
        foreach(CountryData c in countryExtraList) {
            countrySearchList.Add(c.name, c);
        }

        // Must come after the lookup is built, since loadSelectedAvatar indexes it.
        loadSelectedAvatar();
        countryUnlockedList = new List<CountryData>();
        // Names not in the lookup, such as the empty piece from splitting an empty string, are
        // skipped rather than added as null.
        string[] countryUnlockStr = ObscuredPrefs.GetString("unlocked_countrys").Split(',');
        foreach(var country in countryUnlockStr) {
            CountryData value;
            countrySearchList.TryGetValue(country, out value);
            if(value != null) {
                countryUnlockedList.Add(value);
            }
        }
        // Poland is always unlocked, so the list is never empty after loading; this indexer throws
        // if no country asset is named "poland".
        if(!countryUnlockedList.Contains(countrySearchList["poland"])) {
            countryUnlockedList.Add(countrySearchList["poland"]);
        }

        // Decorations and equipment not marked ballOnly are copied into the ForNotBall lists in
        // load order.
        decorationListForNotBall = new List<ObjectData>();
        foreach(var deco in decorationList) {
            if(!deco.ballOnly) {
                decorationListForNotBall.Add(deco);
            }
        }

        equipmentListForNotBall = new List<ObjectData>();
        foreach(var equipment in equipmentList) {
            if(!equipment.ballOnly) {
                equipmentListForNotBall.Add(equipment);
            }
        }

        // Splitting an empty saved string yields one empty entry, so the list may hold "".
        contentUnlockedList = new List<string>();
        contentUnlockedList.AddRange(ObscuredPrefs.GetString("unlocked_contents").Split(','));

        Debug.LogFormat("load flags: {0}", countryList.Count);
    }

    /// <summary>
    /// Each of these properties reads or writes the store on every access, so "gameTime += x" is
    /// one read followed by one write of the key.
    /// </summary>
    public static float gameTime {
        get { return ObscuredPrefs.GetFloat("gameTime", 0); }
        set { ObscuredPrefs.SetFloat("gameTime", value); }
    }

    public static float worldPeaceTime {
        get { return ObscuredPrefs.GetFloat("worldPeaceTime", 0); }
        set { ObscuredPrefs.SetFloat("worldPeaceTime", value); }
    }

    public static int problemSolves {
        get { return ObscuredPrefs.GetInt("problemSolves", 0); }
        set { ObscuredPrefs.SetInt("problemSolves", value); }
    }

    public static int innocentKills {
        get { return ObscuredPrefs.GetInt("innocentKills", 0); }
        set { ObscuredPrefs.SetInt("innocentKills", value); }
    }

    /// <summary>
    /// Settings from here on go to plain PlayerPrefs, while the progress values above use
    /// ObscuredPrefs; control defaults to PointBased.
    /// </summary>
    public static ControlType controlType {
        get { return (ControlType)PlayerPrefs.GetInt("controlType", (int)ControlType.PointBased); }
        set { PlayerPrefs.SetInt("controlType", (int)value); }
    }

    public static bool testMode {
        get { return PlayerPrefs.GetInt("testMode", 0) == 1; }
        set { PlayerPrefs.SetInt("testMode", value ? 1 : 0); }
    }

    public static void loadSelectedAvatar() {
        // The saved name, or "poland" when none is saved, goes through the dictionary indexer,
        // which throws KeyNotFoundException for a name not in the lookup.
        string str = PlayerPrefs.GetString("avatarCountry", "poland");
        avatarCountry = countrySearchList[str];
    }

    public static void saveSelectedAvatar() {
        // Uses Unity's object truth test, so a null or destroyed avatar is saved as "poland".
        PlayerPrefs.SetString("avatarCountry", avatarCountry ? avatarCountry.name : "poland");
    }

    public static bool soundEnable {
        get { return PlayerPrefs.GetInt("soundEnable", 1) == 1; }
        set { PlayerPrefs.SetInt("soundEnable", value ? 1 : 0); }
    }

    public static bool musicEnable {
        get { return PlayerPrefs.GetInt("musicEnable", 1) == 1; }
        set { PlayerPrefs.SetInt("musicEnable", value ? 1 : 0); }
    }

    public static bool openingPlayed {
        get { return PlayerPrefs.GetInt("openingPlayed", 0) == 1; }
        set { PlayerPrefs.SetInt("openingPlayed", value ? 1 : 0); }
    }

    public static bool skipTutor {
        get { return PlayerPrefs.GetInt("skipTutor", 0) == 1; }
        set { PlayerPrefs.SetInt("skipTutor", value ? 1 : 0); }
    }

    public static bool everyPlayEnabled {
        get { return PlayerPrefs.GetInt("everyplay", 1) == 1; }
        set { PlayerPrefs.SetInt("everyplay", value ? 1 : 0); }
    }

    /// <summary>
    /// Stored in PlayerPrefs under its own key with default "0,1,2", separate from the
    /// ObscuredPrefs "selected_weapons" list that SelfInit and saveSelectedWeapons use.
    /// </summary>
    public static string[] selectedWeapons {
        get { return PlayerPrefs.GetString("selectedWeapons", "0,1,2").Split(','); }
        set { PlayerPrefs.SetString("selectedWeapons", string.Join(",", value)); }
    }

    /// <summary>
    /// Picks uniformly among countries from both folders that are not unlocked, or returns null
    /// when every one is unlocked.
    /// </summary>
    public static CountryData getRandomLockedCountry() {
        List<CountryData> lockedCountryCanUnlockList = new List<CountryData>();
        lockedCountryCanUnlockList.AddRange(countryList);
        lockedCountryCanUnlockList.AddRange(countryExtraList);
        print(countryUnlockedList);
        for(int i=0; i<lockedCountryCanUnlockList.Count; i++) {
            if(countryUnlockedList.Contains(lockedCountryCanUnlockList[i])) {
                lockedCountryCanUnlockList.RemoveAt(i);
                // Stepping i back after RemoveAt makes the next pass look at the item that shifted
                // into slot i; without it that item would be skipped.
                i--;
            }
        }
        if(lockedCountryCanUnlockList.Count == 0) {
            return null;
        }
        // The integer Random.Range excludes its upper bound, so the index stays within the list.
        return lockedCountryCanUnlockList[UnityEngine.Random.Range(0, lockedCountryCanUnlockList.Count)];
    }

    public static void unlockContent(string content) {
        // Returns quietly if SelfInit has not yet built the list.
        if(contentUnlockedList == null) {
            return;
        }
        if(!contentUnlockedList.Contains(content)) {
            // Only a new name triggers a save, and the whole list is rewritten as one comma-joined
            // string.
            contentUnlockedList.Add(content);
            List<string> names = new List<string>();
            foreach(var c in contentUnlockedList) {
                names.Add(c.ToString());
            }
            string joined = String.Join(",", names.ToArray());
            print(joined);
            ObscuredPrefs.SetString("unlocked_contents", joined);
        }
    }

    public static void unlockCountry(CountryData country) {
        // Ignores a country already unlocked, so the list holds no duplicates; new unlocks are
        // saved at once.
        if(!countryUnlockedList.Contains(country)) {
            countryUnlockedList.Add(country);
            saveUnlockCountry();
        }
    }

    public static void saveUnlockCountry() {
        // Overwrites the saved string with all unlocked names joined by commas, the form SelfInit
        // splits on load.
        List<string> names = new List<string>();
        foreach(var c in countryUnlockedList) {
            names.Add(c.name);
        }
        string joined = String.Join(",", names.ToArray());
        print(joined);
        ObscuredPrefs.SetString("unlocked_countrys", joined);
    }



    public static void saveSelectedWeapons() {
        List<string> names = new List<string>();
        // A null slot (a saved name that matched no weapon) is saved as an empty name, so it stays
        // a slot.
        foreach(var c in weaponSelectedList) {
            names.Add(c ? c.name : string.Empty);
        }
        string joined = String.Join(",", names.ToArray());
        print(joined);
        ObscuredPrefs.SetString("selected_weapons", joined);
    }

    public static void cleanPlayerPrefs() {
        PlayerPrefs.DeleteAll();
        ObscuredPrefs.DeleteAll();
        // With both stores empty, SelfInit reloads the defaults: 300 coins, the default weapon
        // selection, Poland as avatar and only Poland unlocked.
        SelfInit();
    }

    public static void testAddCoins() {
        earnCoin(100);
    }

    public static void unlockAllCountrys() {
        if(countryUnlockedList!=null) {
            // Clearing first keeps countries from being listed twice when some were already
            // unlocked.
            countryUnlockedList.Clear();
        } else {
            countryUnlockedList = new List<CountryData>();
        }
        foreach(var c in countryList) {
            countryUnlockedList.Add(c);
        }
        foreach(var c in countryExtraList) {
            countryUnlockedList.Add(c);
        }
        saveUnlockCountry();
    }

    public static bool didShowTutor(string id) {
        // Each tutorial id has its own flag key, set to 1 by markShownTutor.
        return PlayerPrefs.GetInt("didShowTutor_" + id, 0) == 1;
    }

    public static void markShownTutor(string id) {
        PlayerPrefs.SetInt("didShowTutor_" + id, 1);
    }

    public static void earnCoin(int addValue) {
        // Both overloads update the in-memory count and save it right away.
        coins = coins + addValue;
        ObscuredPrefs.SetInt("coins", coins);
    }

    public static void earnCoin() {
        coins = coins + 1;
        ObscuredPrefs.SetInt("coins", coins);
    }

    public static bool hasCountry(string key) {
        // Reads a bool stored under the given key itself; it does not consult countryUnlockedList.
        return ObscuredPrefs.GetBool(key, false);
    }

    /// <summary>
    /// Records one ad view for today and returns true, or returns false without saving when three
    /// views are already logged for today.
    /// </summary>
    public static bool registerAdMovieTimes() {
        // Only the date is stored, at midnight, so entries from today differ from today by zero
        // days.
        DateTime today = System.DateTime.Now.Date;
        int todayCount = 0;
        for(int i=0; i<adMovieTimes.Count; i++) {
            if((today - adMovieTimes[i]).Days == 0) {
                todayCount++;
            }
        }
        // With three entries all dated today the count is 3 and the call is refused.
        if(todayCount >= 3) {
            return false;
        }

        adMovieTimes.Add(today);
        // At most three entries are kept, dropping the oldest first, which is all the daily limit
        // of three needs.
        while(adMovieTimes.Count>3) {
            adMovieTimes.RemoveAt(0);
        }

        string[] str = new string[adMovieTimes.Count];
        for(int i = 0; i < adMovieTimes.Count; i++) {
            // SelfInit reads these strings back with DateTime.TryParse.
            str[i] = adMovieTimes[i].ToString();
        }

        string resultStr = string.Join("#", str);
        ObscuredPrefs.SetString("adMovieTimess", resultStr);
        return true;
    }
}
