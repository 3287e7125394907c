namespace Dalmevan.Sauce.Internal.Analytics
{
    internal static class DalmevanAnalytics
    {
        /// <summary>
        /// An interstitial (full screen) ad was shown.
        /// </summary>
        public static void OnFsShown()
        {
            TenjinWrapper.TrackTenjinCustomEvent("fs_shown");
        }

        /// <summary>
        /// A rewarded video ad was shown.
        /// </summary>
        public static void OnRvShown()
        {
            TenjinWrapper.TrackTenjinCustomEvent("rv_shown");
        }
    }
}
