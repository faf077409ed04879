// Localisation and ads: the components on the plainest objects, then their rules.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test resets the engine itself. Dispose only checks that no errors were collected.
/// </summary>
public class LocalisationAdsTests : IDisposable {
    public void Dispose() => Assert.Empty(Engine.errors);

    /// <summary>
    /// Counts how often the localisation calls update() on it.
    /// </summary>
    public class Counted : LocalisedElement {
        public int updates;
        public override void update() => updates++;
    }

    // As a scene holds them: the fields are set before the object wakes.
    static void language(string name, bool editorOnly = false) {
        // The object is switched on only after Language and editorOnly are set, so the behaviour
        // reads both when it wakes.
        var g = new GameObject("Language");
        g.SetActive(false);
        var b = g.AddComponent<LocalisationBehaviour>();
        b.Language = name;
        b.editorOnly = editorOnly;
        g.SetActive(true);
    }
    static Text label(string key, Text target = null) {
        var g = new GameObject(key);
        g.SetActive(false);
        var t = g.AddComponent<LocalisedText>();
        // With no target, a Text holding the key is added to the same object, and t.text stays
        // null. The value returned is read only after the object wakes.
        if (target == null) g.AddComponent<Text>().text = key;
        t.text = target;
        t.textKey = key;
        g.SetActive(true);
        return t.text;
    }

    [Fact]
    public void SwitchingLanguageUpdatesEveryRegisteredTextAndElement() {
        Engine.Reset();
        language("en");
        // "play" localises its own Text. "music" drives the Text on "Kept", which sits on another
        // object.
        var play = label("play");
        var kept = new GameObject("Kept").AddComponent<Text>();
        label("music", kept);
        var element = new GameObject("Flag").AddComponent<Counted>();
        var gone = new GameObject("Gone").AddComponent<Counted>();
        // The element has been updated once when it was created, with "en" already active.
        Assert.Equal(("Play", "Music", 1), (play.text, kept.text, element.updates));
        // Destroying the "music" object removes its localiser. After the switch to "ja", "Kept"
        // still reads "Music".
        Object.Destroy(GameObject.Find("music"));
        Object.Destroy(gone.gameObject);
        // Destroy takes effect at the end of a frame, so a frame passes before the language is
        // switched.
        Engine.Frame();
        language("ja");
        // "Gone" was destroyed, so it stays at one update while the live element reaches two.
        Assert.Equal(("プレイ", "Music", 2, 1), (play.text, kept.text, element.updates, gone.updates));
        language("en");
        Assert.Equal("Play", play.text);
    }

    [Fact]
    public void EscapedLineBreaksSplitAndUnknownKeysOrLanguagesKeepTheText() {
        Engine.Reset();
        language("ja");
        var tutorial = label("tutorial");
        var unknown = label("nokey");
        // The "ja" entry for "tutorial" contains an escaped line break, which comes out as a real
        // newline. An unknown key leaves the text as the key itself.
        Assert.Equal(("チュートリアルを\n飛ばす", "nokey"), (tutorial.text, unknown.text));
        // Neither an unknown language code nor an editor-only "en" changes the text already shown
        // in "ja".
        language("xx");
        language("en", editorOnly: true);
        Assert.Equal("チュートリアルを\n飛ばす", tutorial.text);
    }

    [Fact]
    public void BannerAndInterstitialRequestsLogOnlyTheFailedLoads() {
        Engine.Reset();
        new GameObject("Ads").AddComponent<AdManager>();
        // Each broadcast of OnGUI redraws the log. GUI.lastLabel then holds the most recent label
        // text.
        string log() { Engine.Broadcast("OnGUI"); return GUI.lastLabel; }
        const string failed = "HandleFailedToReceiveAd event received with message: [^\n]*\n";
        // After clearing, the log must match this pattern: whatever was shown before, then
        // "RequestBanner" with one failure line, then a second "RequestBanner" at the very end.
        // The interstitial requests add nothing to it.
        AdManager.clearAdRequest();
        string before = log();
        AdManager.RequestBanner();
        AdManager.RequestBanner();
        AdManager.RequestInterstitial();
        AdManager.RequestInterstitial();
        Assert.Matches("^" + Regex.Escape(before) + "RequestBanner" + failed + "RequestBanner$", log());
        // After a second clear, a single banner request ends the log with its request and one
        // failure line.
        AdManager.clearAdRequest();
        AdManager.RequestBanner();
        Assert.Matches("RequestBanner" + failed + "$", log());
        Assert.Equal(Color.black, GUI.color);
    }
}
