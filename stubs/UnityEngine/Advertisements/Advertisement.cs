// Stand-in for UnityEngine.Advertisements (Unity Ads): no ad is ever ready unless a test sets testReady.
using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        public static bool testReady;
        public static ShowResult testResult = ShowResult.Finished;

        public static void Initialize(string gameId) { }
        public static bool IsReady(string placementId) => testReady;

        public static void Show(string placementId, ShowOptions options) {
            if (testReady) options?.resultCallback?.Invoke(testResult);
        }
    }
}
