// Scenes "gameover" and "opening": each job through the host as a player would, then the rules they rest on.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Every test begins with a fresh Play.start. Engine errors are checked only in the ending theory.
/// </summary>
public class EndingSceneTests {
    // A fresh start with a finished round's records, then the gameover scene for that ending.
    static void gameOver(MainData.GameOverType type, bool preview = false, bool recording = true) {
        Play.start();
        // The ending type and the preview flag are set before the scene loads, because the
        // gameover scene reads them.
        MainData.gameoverType = type;
        MainData.gameoverPreview = preview;
        TempData.startNew();
        // These records give the fixed numbers that the result string below expects: score 250,
        // coins 5, crises solved 3 and time 61.4 seconds.
        TempData.current.scoreRecord = 250;
        TempData.current.coinRecord = 5;
        TempData.current.crisisFixedRecord = 3;
        TempData.current.timeRecord = 61.4f;
        // This flag decides whether the results show the movie button as on or off.
        MainData.everyPlayEnabled = recording;
        // Preview tests load the scene themselves, additively on top of the menu, so the call is
        // skipped for them.
        if (!preview) Play.run("scene gameover");
    }
    /// <summary>
    /// The second AudioSource on the music controller is the one checked for spoken lines.
    /// </summary>
    static bool talking() => GameObject.Find("MusicSoundController").GetComponents<AudioSource>()[1].isPlaying;
    /// <summary>
    /// The time 61.4 shows as 61sec. The "+2 for the score" is 250 / 100 in whole numbers.
    /// </summary>
    const string result = "result: score 250, solved 3, time 61sec, coins 5, extra +20 bonus, +2 for the score, movie button on";

    [Theory]
    [InlineData(MainData.GameOverType.PlayerDamageTooMuch, "UNJudge", "Order!", "You hurt")]
    [InlineData(MainData.GameOverType.TooDepressive, "Vault", "The world was", "So you")]
    [InlineData(MainData.GameOverType.NotEnoughPopulation, "NoMan", "Hello?", "Only you")]
    [InlineData(MainData.GameOverType.Obesity, "Obesity", "One more", "My heart!")]
    [InlineData(MainData.GameOverType.Unknown, "NoMan", "Hello?", "Only you")]
    public void EachEndingShowsItsLinesAdvancesOnTapAndEndsInResults(MainData.GameOverType type, string root, string first, string second) {
        // The timeline for each ending runs as follows. After 3 seconds the first line shows and
        // the results do not. A tap moves on to the second line. After 20 more seconds the results
        // are on screen. TooDepressive is the one ending where the voice is silent at the second
        // line. Unknown shows the same lines as NotEnoughPopulation.
        gameOver(type);
        var s = Play.run("wait 3", "status");
        Assert.Contains("ending: " + root + ": " + first, s);
        Assert.DoesNotContain("result:", s);
        s = Play.run("tap 10 10", "status");
        Assert.Contains("ending: " + root + ": " + second, s);
        Assert.Equal(type != MainData.GameOverType.TooDepressive, talking());
        Assert.Contains(result, Play.run("wait 20", "status"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void RealRoundPaysOnceUnlocksAndBackButtonGoesToMenu() {
        gameOver(MainData.GameOverType.TooDepressive);
        // 300 at start + round coins 5 + extraCoin 20 + 250 / 100 points.
        Assert.Equal(327, (int)MainData.coins);
        Assert.Equal(3, MainData.problemSolves);
        Assert.Equal(61.4f, MainData.gameTime, 3);
        Assert.Contains("TooDepressive", MainData.contentUnlockedList);
        // Leaving through the back button must not pay a second time: coins and solves read the
        // same before and after.
        Assert.Contains(result, Play.run("wait 11", "status"));
        Assert.Contains("scene: menu", Play.run("click BackButton", "status"));
        Assert.Equal(327, (int)MainData.coins);
        Assert.Equal(3, MainData.problemSolves);
    }

    [Fact]
    public void EscapeSkipsToResultsThenLeaves() {
        gameOver(MainData.GameOverType.PlayerDamageTooMuch);
        // Escape pressed 2 seconds in jumps straight to the results, with no ending line left. A
        // second Escape leaves for the menu.
        var s = Play.run("wait 2", "key Escape", "status");
        Assert.Contains(result, s);
        Assert.DoesNotContain("ending:", s);
        Assert.Contains("scene: menu", Play.run("key Escape", "status"));
    }

    [Fact]
    public void MovieButtonOffWhenRecordingIsOff() {
        gameOver(MainData.GameOverType.Obesity, recording: false);
        Assert.Contains("movie button off", Play.run("wait 10", "status"));
    }

    [Fact]
    public void PreviewPaysNothingDisablesMovieAndHandsBackThroughFallback() {
        // In preview the helper does not load the scene. The menu is loaded first, then gameover
        // on top of it, the way a preview is opened over the menu.
        gameOver(MainData.GameOverType.TooDepressive, true);
        bool back = false;
        MainData.gameoverPreviewFallback = () => back = true;
        Play.run("scene menu");
        SceneManager.LoadScene("gameover", LoadSceneMode.Additive);
        Assert.False(Object.FindObjectOfType<GameOverController>().resultPanel.movieButton.interactable);
        // After 12 seconds the fallback has run, the preview flag is cleared and the gameover
        // controller is gone. The menu is still the active scene. Coins stay at 300 and solves at
        // 0, so a preview pays nothing.
        Play.run("wait 12");
        Assert.True(back);
        Assert.False(MainData.gameoverPreview);
        Assert.Null(Object.FindObjectOfType<GameOverController>());
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
        Assert.Equal(300, (int)MainData.coins);
        Assert.Equal(0, MainData.problemSolves);
    }

    [Fact]
    public void EscapeInObesityPreviewEndsThePreview() {
        gameOver(MainData.GameOverType.Obesity, true);
        Play.run("scene menu");
        SceneManager.LoadScene("gameover", LoadSceneMode.Additive);
        // In the Obesity preview, Escape ends the whole preview instead of skipping to results.
        Play.run("wait 2", "key Escape");
        Assert.Null(Object.FindObjectOfType<GameOverController>());
        Assert.False(MainData.gameoverPreview);
    }

    [Fact]
    public void OpeningPlaysOnceThenMenu() {
        Play.start();
        // A fresh start plays the opening, which is still running at 11 seconds. Two seconds later
        // the menu is up and "opening" is unlocked.
        Assert.Contains("scene: opening", Play.run("wait 11", "status"));
        Assert.Equal("usa", Object.FindObjectOfType<Opening>().forceName.name);
        Assert.Contains("scene: menu", Play.run("wait 2", "status"));
        Assert.Contains("opening", MainData.contentUnlockedList);
        // The prefs are saved and the game is restarted from that file. With the opening already
        // recorded, the start goes straight to the menu.
        PlayerPrefs.Save();
        Play.start(Play.prefsPath);
        Assert.Contains("scene: menu", Play.run("status"));
    }

    [Fact]
    public void OpeningPreviewFromComicsReturnsToThePage() {
        Play.start();
        // The route is: wait for the menu, open the comics page, then pick the Ending_Unknown
        // entry. This plays the opening as a preview while the comics page is hidden behind it.
        Play.run("wait 13", "click ComicsButton", "wait 1.5", "click Ending_Unknown", "wait 1");
        Assert.NotNull(Object.FindObjectOfType<Opening>());
        Assert.Contains("page: ComicsPage (hidden)", Play.run("status"));
        var s = Play.run("wait 13", "status");
        // Carriage returns are stripped so that "\n" straight after the page name proves the
        // "(hidden)" mark is gone.
        Assert.Contains("page: ComicsPage\n", s.Replace("\r", ""));
        Assert.Null(Object.FindObjectOfType<Opening>());
        Assert.False(MainData.gameoverPreview);
        Assert.True(MainData.openingPlayed);
    }
}
