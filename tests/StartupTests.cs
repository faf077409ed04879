// Start-up load and the saved-data rules MainData rests on.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartupTests {
    [Fact]
    public void FreshPrefsStartWithDefaults() {
        Play.start();
        string status = Play.run("status");
        Assert.Contains("coins: 300", status);
        Assert.Contains("avatar: poland", status);
        Assert.Contains("weapons: tap, drone, minigun", status);
        Assert.Contains("unlocked: poland", status);
    }

    [Fact]
    public void SavedPrefsSurviveARestart() {
        // Play.start is given Play.prefsPath only at the restart, so this first run begins from
        // whatever state the no-argument start sets up.
        Play.start();
        // A negative amount spends coins, so the default 300 minus 120 is the 180 expected after
        // the restart.
        MainData.earnCoin(-120);
        MainData.unlockCountry(MainData.countrySearchList["germany"]);
        MainData.avatarCountry = MainData.countrySearchList["germany"];
        MainData.saveSelectedAvatar();
        MainData.weaponSelectedList = MainData.weaponList.Where(w => w.name == "nuke" || w.name == "tap").ToList();
        MainData.saveSelectedWeapons();
        // The restart below reloads from Play.prefsPath, so the prefs are written out first for
        // the changes to be seen there.
        PlayerPrefs.Save();

        Play.start(Play.prefsPath);
        string status = Play.run("status");
        Assert.Contains("coins: 180", status);
        Assert.Contains("avatar: germany", status);
        Assert.Contains("unlocked: poland, germany", status);
        // Only the set of selected names is checked, so both sides are sorted before comparing.
        Assert.Equal(new[] { "nuke", "tap" }, MainData.weaponSelectedList.Select(w => w.name).OrderBy(n => n));
    }

    [Fact]
    public void VersionIsStoredAfterTheCompare() {
        Play.start();
        Assert.Equal(Application.version, PlayerPrefs.GetString("version"));
    }

    [Fact]
    public void UnknownSavedWeaponKeepsItsSlotAsNull() {
        Play.start();
        // "laser" is a name the test expects not to match any weapon, so its slot reloads as null.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("selected_weapons", "tap,laser");
        MainData.SelfInit();
        Assert.Equal(2, MainData.weaponSelectedList.Count);
        Assert.Null(MainData.weaponSelectedList[1]);
        MainData.saveSelectedWeapons();
        // The null slot is saved as an empty name after the comma, and reloading that string again
        // gives two slots.
        Assert.Equal("tap,", CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("selected_weapons"));
        MainData.SelfInit();
        Assert.Equal(2, MainData.weaponSelectedList.Count);
    }

    [Fact]
    public void AdTimeInAnotherCulturesFormatIsDropped() {
        Play.start();
        var culture = CultureInfo.CurrentCulture;
        try {
            // Read as the invariant culture reads it, where a German "31.12.2026" does not parse.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // The second date is written by ToString under the invariant culture, so it parses
            // back, while the first does not and is dropped.
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("adMovieTimess", "31.12.2026 00:00:00#" + DateTime.Now.Date.ToString());
            MainData.SelfInit();
        } finally {
            // The finally block restores the culture even if loading throws, so later tests keep
            // their own formatting.
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal(new[] { DateTime.Now.Date }, MainData.adMovieTimes);
    }

    [Fact]
    public void UnlocksAreSavedOnceEach() {
        Play.start();
        var germany = MainData.countrySearchList["germany"];
        MainData.unlockCountry(germany);
        MainData.unlockCountry(germany);
        MainData.unlockContent("ending_obesity");
        MainData.unlockContent("ending_obesity");
        // Reloading makes the counts check the saved lists, not just the lists held in memory.
        MainData.SelfInit();
        Assert.Equal(1, MainData.countryUnlockedList.Count(c => c == germany));
        Assert.Equal(1, MainData.contentUnlockedList.Count(c => c == "ending_obesity"));

        MainData.unlockAllCountrys();
        Assert.Null(MainData.getRandomLockedCountry());
        // The unlocked list ends up as long as both country lists together.
        Assert.Equal(MainData.countryList.Count + MainData.countryExtraList.Count, MainData.countryUnlockedList.Count);
    }

    [Fact]
    public void ClearingWipesEverySave() {
        Play.start();
        MainData.earnCoin(50);
        MainData.unlockAllCountrys();
        MainData.markShownTutor("rioter");
        MainData.cleanPlayerPrefs();
        // After clearing, coins, unlocks and tutor flags read back as the fresh-start values.
        Assert.Equal(300, (int)MainData.coins);
        Assert.Equal(new[] { "poland" }, MainData.countryUnlockedList.Select(c => c.name));
        Assert.False(MainData.didShowTutor("rioter"));
    }
}
