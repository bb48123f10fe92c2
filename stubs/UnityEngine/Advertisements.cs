// Stand-in for the engine's ads service (UnityEngine.Advertisements): a rewarded ad that shows nothing and counts as watched.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        // Placement id of every ad shown, in order; the host prints each new one.
        public static readonly List<string> Shown = new List<string>();

        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId, ShowOptions options)
        {
            Shown.Add(placementId);
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public enum ShowResult { Failed, Skipped, Finished }
}
