// Stand-in for Unity Ads (UnityEngine.Advertisements): headless, no ad is shown; every video counts as
// watched to the end, so Show reports ShowResult.Finished to the caller's resultCallback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static void Show(string placementId, ShowOptions showOptions) => showOptions?.resultCallback?.Invoke(ShowResult.Finished);
    }
}
