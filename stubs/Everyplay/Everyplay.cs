// Stand-in for the Everyplay screen-recording SDK: not supported here; calls are accepted and do nothing.
using System.Collections.Generic;

public static class Everyplay {
    public static bool IsSupported() => false;
    public static bool IsRecordingSupported() => false;
    public static void StartRecording() { }
    public static void StopRecording() { }
    public static void PlayLastRecording() { }
    public static void SetMetadata(Dictionary<string, object> data) { }
}
