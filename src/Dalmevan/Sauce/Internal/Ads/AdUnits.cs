/*
 * A serializable holder of the ad unit id string for each ad kind.
 */
using System;

namespace Dalmevan.Sauce.Internal.Ads
{
    [Serializable]
    public class AdUnits
    {
        public string BannerAdUnit;
        public string InterstitialAdUnit;
        public string RewardedVideoAdUnit;
    }
}
