using System;
using Dalmevan.Sauce.Internal.Ads;

/// <summary>
/// The game's side of the ads: the rewarded video that offers a continue.
/// </summary>
public static class AdManager
{
    public static bool HasRewardedVideoReady()
    {
        return DalmevanAds.IsRewardedVideoAvailable();
    }

    public static void ShowRewardedVideo(Action<bool> onComplete)
    {
        DalmevanAds.ShowRewardedVideo(onComplete);
    }
}
