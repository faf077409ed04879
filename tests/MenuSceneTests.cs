// Scene "menu": each job through the host as a player would, then the rules they rest on.
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test begins with Play.start, which points the host at a fresh temporary prefs file, so
/// coins, unlocks and settings from one test never reach the next. The assembly turns off test
/// parallelization, so the static state in MainData, Advertisement and Application is never shared
/// by two running tests.
/// </summary>
public class MenuSceneTests {
    // A fresh start, the setup applied to the saved data, then the menu.
    static void menu(Action setup = null) {
        Play.start();
        setup?.Invoke();
        Play.run("scene menu");
    }
    static string status() => Play.run("status");
    /// <summary>
    /// The 1.5 s wait lets the page's zoom-in finish before status is read, so the returned text
    /// already shows the opened page.
    /// </summary>
    static string open(string page) => Play.run("click " + page + "Button", "wait 1.5", "status");
    /// <summary>
    /// GameObject.Find returns null for an unknown page name, and reading transform on null throws,
    /// so a misspelt page fails here and not at an assertion.
    /// </summary>
    static Vector3 stage(string page) => GameObject.Find("Pages/" + page + "Page/Stage").transform.localPosition;

    [Fact]
    public void PageZoomsInAndOutEscapeQuitsMusicAndBanner() {
        menu();
        Assert.Contains("music: menuMusic", status());
        Assert.NotNull(Play.banner());
        Assert.Contains("page: ShopPage", open("Shop"));
        Assert.Null(GameObject.Find("BaseUI"));
        Assert.Equal(1, GameObject.Find("Pages/ShopPage/UI").GetComponent<CanvasGroup>().alpha);
        Assert.Contains("page: none", Play.run("key Escape", "wait 1.5", "status"));
        Assert.NotNull(GameObject.Find("BaseUI"));
        Assert.Equal(0, GameObject.Find("Pages/ShopPage/UI").GetComponent<CanvasGroup>().alpha);
        Assert.False(Application.quitRequested);
        // Escape during the zoom-in leaves the base menu showing.
        Assert.Contains("page: none", Play.run("click SettingsButton", "wait 0.3", "key Escape", "wait 2", "status"));
        Assert.NotNull(GameObject.Find("BaseUI"));
        // With no page open, the same Escape key requests the application to quit.
        Play.run("key Escape");
        Assert.True(Application.quitRequested);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ScrollingMovesThePagesObjects() {
        menu();
        float before = stage("Avatar").y;
        // Dragging from screen y 200 to y 500 must raise the Avatar stage by more than one unit
        // within 0.2 s.
        Play.run("drag 640 200 640 500", "wait 0.2");
        Assert.True(stage("Avatar").y > before + 1);
        // The Achievements button now reaches below the screen: its camera draws to the visible part.
        var button = GameObject.Find("AchievementsButton").GetComponent<MainMenuButton>();
        Assert.True(button.getScreenRect().yMin < 0);
        Assert.True(button.targetCamera.pixelRect.yMin >= 0 && button.targetCamera.pixelRect.yMax <= Screen.height);
    }

    [Fact]
    public void SettingsChangeControlsTogglesVolumesAndTestMode() {
        menu();
        open("Settings");
        // All four clicks go in one run call, and each setting toggles once: control becomes
        // AxisBased, the tutorial is skipped, recording is switched off and test mode is switched
        // on.
        Play.run("click AxisBasedButton", "click TutorialToggle", "click RecordingToggle", "click TestModeButton");
        GameObject.Find("MusicSlider").GetComponent<Slider>().value = 0.25f;
        GameObject.Find("SoundSlider").GetComponent<Slider>().value = 0.5f;
        Assert.Equal(0.25f, GameObject.Find("MusicSoundController").GetComponents<AudioSource>()[0].volume);
        var s = status();
        Assert.Contains("settings: control AxisBased, skip tutorial True, recording False, music 0.25, sound 0.5, test mode True", s);
        // The chosen control's button is listed as "(off)" and the other button is not.
        Assert.Contains("AxisBasedButton (off), PointBasedButton,", s);
        Assert.Contains("Label=Test Mode On", s);
        PlayerPrefs.Save();
        // Restarting on the same prefs file after Save shows the settings survive. Test mode is
        // left out of the expected text after the restart, so only the other five settings are
        // checked across it.
        Play.start(Play.prefsPath);
        Assert.Contains("settings: control AxisBased, skip tutorial True, recording False, music 0.25, sound 0.5", Play.run("scene menu", "status"));
    }

    [Fact]
    public void ClearDataResetsTheDataAndReloadsTheFirstScene() {
        menu(() => {
            MainData.earnCoin(50);
            MainData.unlockAllCountrys();
            for (int i = 0; i < 3; i++) MainData.registerAdMovieTimes();
        });
        open("Settings");
        var s = Play.run("click ClearDataButton", "status");
        Assert.Contains("scene: opening", s);
        // The cleared save is back to its defaults: 50 earned coins and all unlocks are gone, so
        // coins read 300 and only poland is unlocked.
        Assert.Contains("coins: 300\navatar: poland\nweapons: tap, drone, minigun\nunlocked: poland\n", s);
        Play.run("wait 14");
        open("Shop");
        // The ad is not ready, so the click pays the 2-coin consolation (300 + 2 = 302) and does
        // not show the daily-limit alert. That shows the three earlier views were cleared as well.
        Assert.Contains("CoinText=302 | AlertText=Some error happens. 2 coins for you.", Play.run("click AdButton", "status"));
        PlayerPrefs.Save();
        Play.start(Play.prefsPath);
        Assert.Contains("coins: 302\navatar: poland\nweapons: tap, drone, minigun\nunlocked: poland\n", Play.run("scene menu", "status"));
    }

    [Fact]
    public void EndingTestLoadsGameOverWithTheChosenType() {
        menu();
        open("Settings");
        // The 0.5 s wait gives the gameover scene time to load. The button's type is then read
        // back from MainData.gameoverType.
        Play.run("click EndingTest3", "wait 0.5");
        Assert.Equal("gameover", SceneManager.GetActiveScene().name);
        Assert.Equal(MainData.GameOverType.PlayerDamageTooMuch, MainData.gameoverType);
    }

    [Fact]
    public void AvatarGridLockedCountriesAndHaircutSwapSaved() {
        // Russia is unlocked on top of the default poland, so these two are the only buttons
        // without "(locked)" in the grid.
        menu(() => MainData.unlockCountry(MainData.countrySearchList["russia"]));
        var s = open("Avatar");
        // 400x300 panel, 100 px buttons, margin 18, space 10: 3 columns, 2 rows.
        Assert.Contains("buttons: Avatar_america (locked), Avatar_germany (locked), Avatar_hong_kong (locked), Avatar_poland, Avatar_russia, Avatar_south_korea (locked), AvatarLeft", s);
        Assert.Contains("buttons: Avatar_british_hong_kong (locked), Avatar_sealand (locked), AvatarLeft", Play.run("click AvatarRightButton", "status"));
        Play.run("click AvatarLeftButton", "click Avatar_america", "wait 1");
        Assert.Equal("poland", MainData.avatarCountry.name);
        // 0.3 s after the click the title still reads POLAND, and 1.3 s after it the title reads
        // RUSSIA, so the swap completes between those two times.
        Assert.Contains("AvatarTitle=POLAND", Play.run("click Avatar_russia", "wait 0.3", "status"));
        s = Play.run("wait 1", "status");
        Assert.Contains("AvatarTitle=RUSSIA", s);
        Assert.Contains("AvatarBall=russia", s);
        // Leaving the page stores the choice under "avatarCountry" and shows it on the menu's
        // background ball.
        Play.run("key Escape");
        Assert.Equal("russia", PlayerPrefs.GetString("avatarCountry"));
        Assert.Equal("russia", GameObject.Find("MenuBall").GetComponent<CountryBallBackground>().getCountry().name);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ShopDrawUnlocksAndShowsACountry() {
        menu();
        open("Shop");
        Play.run("click DrawButton");
        // A draw costs 100 coins: 300 to 200. Single throws unless exactly one country other than
        // poland was unlocked, so each draw unlocks one.
        Assert.Equal(200, (int)MainData.coins);
        var drawn = MainData.countryUnlockedList.Single(c => c.name != "poland");
        // The spent coins are also written to ObscuredPrefs under "coins" at once, not only held
        // in memory.
        Assert.Equal(200, ObscuredPrefs.GetInt("coins"));
        Assert.Contains("ResultText=" + drawn.getTitle(), Play.run("wait 6", "status"));
        Assert.DoesNotContain("ResultText", Play.run("click ResultOkayButton", "status"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ShopAlertsWhenPoorOrAllCollected() {
        // 300 − 250 leaves 50, less than the 100 a draw costs.
        menu(() => MainData.earnCoin(-250));
        open("Shop");
        Assert.Contains("AlertText=Not enough money", Play.run("click DrawButton", "status"));
        // The alert is gone by 4.5 s, so alerts clear on their own.
        Assert.DoesNotContain("AlertText", Play.run("wait 4.5", "status"));
        MainData.earnCoin(500);
        MainData.unlockAllCountrys();
        Assert.Contains("AlertText=You already collected all countrys", Play.run("click DrawButton", "status"));
        // 50 + 500 = 550, and with every country already collected the draw is refused without a
        // charge.
        Assert.Equal(550, (int)MainData.coins);
    }

    [Fact]
    public void RewardedAdPaysAndIsCappedAtThreeADay() {
        menu();
        open("Shop");
        // The ad is not ready, so this first click pays 2 coins: 300 → 302.
        Assert.Contains("CoinText=302 | AlertText=Some error happens. 2 coins for you.", Play.run("click AdButton", "status"));
        // testReady and testResult are static, so finally puts them back even when an assertion
        // fails; otherwise a later test would see a ready ad.
        try {
            Advertisement.testReady = true;
            Play.run("click AdButton");
            // A finished ad pays 60: 302 → 362.
            Assert.Equal(362, (int)MainData.coins);
            Advertisement.testResult = ShowResult.Skipped;
            Play.run("click AdButton");
            Assert.Equal(362, (int)MainData.coins);
            Assert.Contains("CoinText=362 | AlertText=Please wait for tomorrow", Play.run("click AdButton", "status"));
        } finally {
            Advertisement.testReady = false;
            Advertisement.testResult = ShowResult.Finished;
        }
    }

    [Fact]
    public void AdCapCountsOnlyTodaysViewsAndSurvivesRestart() {
        menu(() => {
            // Two views at midnight yesterday must not count toward today's cap of three.
            MainData.adMovieTimes.AddRange(new[] { DateTime.Now.Date.AddDays(-1), DateTime.Now.Date.AddDays(-1) });
        });
        Assert.True(MainData.registerAdMovieTimes());
        Assert.True(MainData.registerAdMovieTimes());
        PlayerPrefs.Save();
        Play.start(Play.prefsPath);
        // Two views today were saved before the restart, so this third one is still allowed and
        // the fourth is refused.
        Assert.True(MainData.registerAdMovieTimes());
        Assert.False(MainData.registerAdMovieTimes());
    }

    [Fact]
    public void AchievementLabelsShowSavedTotals() {
        menu(() => {
            MainData.gameTime = 150;
            MainData.worldPeaceTime = 30;
            MainData.problemSolves = 4;
            ObscuredPrefs.SetInt("tapUse", 12);
        });
        var s = open("Achievements");
        // The seconds are divided by 60 for minutes: 150 gives 2.5 and 30 gives 0.5. The tap count
        // is read from ObscuredPrefs "tapUse".
        Assert.Contains("TimeLabel=Played 2.5 min, 0.5 min of world peace | CounterLabel=4 crises solved, 0 innocents hurt | TapLabel=Tapped 12 times | DroneLabel=Drones sent 0 times", s);
    }

    [Fact]
    public void CreditsLinksOpenAndHongKongBallFollowsTheDate() {
        menu();
        var s = open("Credits");
        // Which ball the Credits page shows depends on the run date, so the expected name is
        // worked out from DateTime.Now in the same way.
        bool firstJuly = DateTime.Now.Month == 7 && DateTime.Now.Day == 1;
        Assert.Contains("HongKongBall=" + (firstJuly ? "british_hong_kong" : "hong_kong"), s);
        Play.run("click WebsiteButton", "click TwitterButton", "click FacebookButton");
        // Each link click appends to Application.openedURLs, so the array checks both the targets
        // and the click order.
        Assert.Equal(new[] { "https://example.com/", "https://twitter.com/", "https://www.facebook.com/" }, Application.openedURLs);
    }

    [Fact]
    public void ComicsUnlockByTutorialAndOpenInTheViewer() {
        // Marking the rioter tutorial as shown unlocks its comic, while bomb_vest stays locked.
        menu(() => MainData.markShownTutor("rioter"));
        var s = open("Comics");
        Assert.Contains("Comic_rioter, Comic_bomb_vest (locked)", s);
        Assert.Contains("Ending_Unknown (locked)", s);
        Assert.Contains("ComicImage=rioter1", Play.run("click Comic_rioter", "status"));
        Assert.Contains("ComicImage=rioter2", Play.run("click ComicNextButton", "click ComicNextButton", "status"));
        Assert.Contains("ComicImage=rioter1", Play.run("click ComicLastButton", "status"));
        // Escape first closes only the viewer and stays on the Comics page, whose viewer buttons
        // are gone.
        s = Play.run("key Escape", "status");
        Assert.Contains("page: ComicsPage", s);
        Assert.DoesNotContain("ComicNextButton", s);
        Play.run("click Comic_bomb_vest");
        // A locked comic opens no viewer panel.
        Assert.Null(GameObject.Find("ComicPanel"));
    }

    [Fact]
    public void EndingEntryPlaysAsPreviewOverTheMenu() {
        menu(() => MainData.unlockContent("Obesity"));
        Assert.Contains("Ending_Obesity, Ending_5 (off)", open("Comics"));
        // The ending plays as a preview inside the menu scene. The gameover scene is not loaded,
        // and the Pages stay hidden while it runs.
        Play.run("click Ending_Obesity", "wait 0.5");
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameOverController>());
        Assert.Null(GameObject.Find("Pages"));
        // The preview's length is not fixed here, so the loop polls once a second, for at most 60
        // s, until the Pages come back.
        for (int i = 0; i < 60 && GameObject.Find("Pages") == null; i++) Play.run("wait 1");
        Assert.NotNull(GameObject.Find("Pages"));
        Assert.Null(UnityEngine.Object.FindObjectOfType<GameOverController>());
        Assert.False(MainData.gameoverPreview);
        Assert.Contains("music: menuMusic", status());
    }

    [Fact]
    public void FirstRunTutorialFillsPresetsAndBlocksRemoving() {
        // An empty weapon pick is the first-run case that starts the tutorial.
        menu(() => MainData.weaponSelectedList.Clear());
        open("Weapons");
        Assert.Contains("BubbleText=Welcome, new leader!", Play.run("wait 1", "status"));
        Play.run("wait 19");
        var s = status();
        Assert.Contains("weapons: tap, drone, minigun", s);
        Assert.Contains("buttons: Slot0, Slot1, Slot2,", s);
        // During the tutorial, clicking a filled slot does not remove its weapon, so three stay
        // picked.
        Assert.Contains("BubbleText=Keep these three", Play.run("click Slot0", "wait 2", "status"));
        Assert.Equal(3, MainData.weaponSelectedList.Count);
        Assert.Empty(Engine.errors);
        // From other saved picks, Play tapped during the after-speech starts with the presets.
        menu(() => {
            // Find returns null for an unknown weapon name, so all three names here must be in
            // weaponList.
            MainData.weaponSelectedList = new[] { "nuke", "satellite", "tap" }.Select(n => MainData.weaponList.Find(w => w.name == n)).ToList();
            MainData.saveSelectedWeapons();
        });
        open("Weapons");
        Assert.Contains("BubbleText=Here are three", Play.run("wait 13", "status"));
        s = Play.run("click PlayButton", "wait 1", "status");
        Assert.Contains("scene: main", s);
        // Play pressed during the after-speech starts the game with the presets, not the saved
        // nuke and satellite picks.
        Assert.Contains(" of tap, drone, minigun", s);
    }

    [Fact]
    public void WeaponChoiceKeepsThreeDistinctAndSaves() {
        // With the tutorial skipped, the slots show the saved picks at once.
        menu(() => MainData.skipTutor = true);
        open("Weapons");
        Assert.Contains("Slot2, Weapon_drone", status());
        // Removing Slot0's tap moves the later picks up: drone now sits in Slot1, and with only
        // two picks Play is disabled.
        Play.run("click Slot0");
        Assert.Contains("weapons: drone, minigun", status());
        Assert.Contains("Slot1, Weapon_drone", status());
        Assert.Contains("PlayButton (off)", status());
        // Clicking the already-picked drone adds no duplicate, nuke fills the third slot, and
        // satellite is refused once three are picked.
        Play.run("click Weapon_drone", "click Weapon_nuke", "click Weapon_satellite");
        Assert.Contains("weapons: drone, minigun, nuke", status());
        // Picks are saved at once as names joined by commas with no spaces.
        Assert.Equal("drone,minigun,nuke", ObscuredPrefs.GetString("selected_weapons"));
        Assert.Contains("InfoTitle=" + MainData.weaponList.Find(w => w.name == "satellite").title, Play.run("click Info_satellite", "status"));
        Play.run("click PlayButton");
        Assert.Equal("main", SceneManager.GetActiveScene().name);
    }
}
