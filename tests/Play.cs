// Drives the host as a player would: a fresh start on its own prefs file, then typed commands.
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play {
    public static string prefsPath;

    /// <summary>Starts the host on a new prefs file (or the given one, kept from an earlier start).</summary>
    public static void start(string prefs = null, int seed = 0) {
        prefsPath = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Path.GetRandomFileName());
        Program.start(prefsPath, seed);
    }

    /// <summary>A tap on the bare ground: the first point from x 400 along the screen's middle line where the globe shows.</summary>
    public static string groundTap() {
        RaycastHit hit;
        for (int x = 400; ; x += 7)
            if (Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(x, 360)), out hit, 9999, 1 << 8 | 1 << 9) && hit.collider.gameObject.layer == 9)
                return $"tap {x} 360";
    }

    /// <summary>AdManager's banner, a private static field of the game's.</summary>
    public static object banner() => typeof(AdManager).GetField("bannerView", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    /// <summary>Runs the commands and returns what they printed.</summary>
    public static string run(params string[] commands) {
        var output = new StringWriter();
        foreach (var command in commands) Program.run(command, output);
        return output.ToString();
    }
}
