/*
 * Wraps the MoPub Android SDK behind one static API for banner, interstitial and rewarded video
 * ads. Init only stores the three ad unit strings and default interstitial display conditions. The
 * Start coroutine then initializes the SDK, waits for it, applies GDPR consent, builds the ad
 * objects through SetAdUnit and replays any banner request made too early. Init must run before
 * Start, since Start reads the stored units and both Show methods use the display conditions
 * object Init creates. Each Show method checks availability, premium status and display
 * conditions, and on refusal calls the caller's callback at once.
 */
using System;
using System.Collections;
using UnityEngine;

using Dalmevan.Sauce.Internal.Analytics;
using Dalmevan.Sauce.Internal.GDPR;
using Dalmevan.Sauce.Internal.IAP;

namespace Dalmevan.Sauce.Internal.Ads
{
    internal static class DalmevanAds
    {
        private const string TAG = "DalmevanAds";
        private static BannerAd _bannerAd;
        private static InterstitialAd _interstitialAd;
        private static RewardedVideoAd _rewardedVideoAd;
        private static InterstitialAdDisplayConditions _interstitialAdDisplayConditions;
        private static bool _isMopubInitializing;
        /// <summary>
        /// True between a ShowBanner that reached Show and the next HideBanner or banner rebuild;
        /// it keeps Show from running twice.
        /// </summary>
        private static bool _bannerShown;
        /// <summary>
        /// Together with _bannerCallback this holds a banner request made before the SDK was ready;
        /// Start replays it.
        /// </summary>
        private static bool _bannerShouldShow;
        private static Action<float> _bannerCallback;
        private static string _bannerAdUnit;
        private static string _interstitialAdUnit;
        private static string _rewardedVideoAdUnit;
        public static bool AutoFetch = true;
        /// <summary>
        /// Must be run as a coroutine after Init; WaitUntil re-checks IsSdkInitialized each frame,
        /// so the steps below run only once the SDK reports ready.
        /// </summary>
        public static IEnumerator Start()
        {
            DalmevanLog.Log(TAG, "Initializing Mopub with adUnit: " + _rewardedVideoAdUnit);
            // The rewarded video unit is the one handed to SDK initialization; if Init was not
            // called it is still null here.
            MoPubAndroid.InitializeSdk(_rewardedVideoAdUnit);
            AdZoneInit.Initialize();
            yield return new WaitUntil(() => MoPubAndroid.IsSdkInitialized);
            DalmevanLog.Log(TAG, "Mopub Initialized");
            DalmevanLog.Log(TAG, $"Granting consent to MoPub: applicable: {DalmevanGDPR.IsGdprApplicable()} - consent: {DalmevanGDPR.HasConsent()}");
            // When GDPR does not apply, neither GrantConsent nor RevokeConsent is called.
            if (DalmevanGDPR.IsGdprApplicable())
            {
                if (DalmevanGDPR.HasConsent())
                {
                    MoPubAndroid.PartnerApi.GrantConsent();
                }
                else
                {
                    MoPubAndroid.PartnerApi.RevokeConsent();
                }
            }

            //Update ads unit after init
            SetAdUnit(AdUnitType.Banner, _bannerAdUnit);
            SetAdUnit(AdUnitType.Interstitial, _interstitialAdUnit);
            SetAdUnit(AdUnitType.RewardedVideo, _rewardedVideoAdUnit);

            //Ad showing after
            if (_bannerShouldShow)
            {
                DalmevanLog.Log(TAG, "Showing banner called before initialization ...");
                // ShowBanner now passes its initialization check, so it shows the banner if one
                // was built; the pending flag and callback are then cleared so the request is not
                // replayed.
                ShowBanner(_bannerCallback);
                _bannerShouldShow = false;
                _bannerCallback = null;
            }
        }
        /// <summary>
        /// Stores the units without creating any ad objects; that happens in Start. It also resets
        /// display conditions to the parameterless defaults, replacing any set earlier with
        /// SetInterstitialAdsDisplayConditions.
        /// </summary>
        public static void Init(AdUnits adUnits)
        {
            DalmevanLog.Log(TAG, $"Initializing Ads with: {adUnits.BannerAdUnit}, {adUnits.InterstitialAdUnit}, {adUnits.RewardedVideoAdUnit}");

            // Set banner ad unit
            _bannerAdUnit = adUnits.BannerAdUnit;
            _interstitialAdUnit = adUnits.InterstitialAdUnit;
            _rewardedVideoAdUnit = adUnits.RewardedVideoAdUnit;

            _interstitialAdDisplayConditions = new InterstitialAdDisplayConditions();
        }

        /// <summary>
        /// Calls made before SDK initialization are dropped, and the unit passed is not stored in
        /// the fields Start reads. For example, DisableBannerAndInterstitial called before init has
        /// no effect, and Start still builds the banner and interstitial from the units given to
        /// Init.
        /// </summary>
        internal static void SetAdUnit(AdUnitType adUnitType, string adUnit)
        {
            if (MoPubAndroid.IsSdkInitialized)
            {
                DalmevanLog.Log(TAG, $"Mopub is initialized - Setting {adUnitType.ToString()} adunit {adUnit}");
                if (AdUnitType.Banner == adUnitType)
                {
                    // For premium users the existing banner or interstitial object is left as it
                    // is, neither rebuilt nor destroyed; rewarded video is updated regardless of
                    // premium status.
                    if (!DalmevanPremium.IsPremium())
                    {
                        UpdateBannerAdUnit(adUnit);
                    }
                }
                else if (AdUnitType.Interstitial == adUnitType)
                {
                    if (!DalmevanPremium.IsPremium())
                    {
                        UpdateInterstitialAdUnit(adUnit);
                    }
                }
                else if (AdUnitType.RewardedVideo == adUnitType)
                {
                    UpdateRewardedVideoAdUnit(adUnit);
                }
            }
            else
            {
                DalmevanLog.Log(TAG, $"Mopub is not initialized. Ignoring ad unit {adUnitType.ToString()} {adUnit}");
            }
        }

        /// <summary>
        /// Replaces the conditions object; a later Init call replaces it again with the defaults.
        /// </summary>
        public static void SetInterstitialAdsDisplayConditions(int delayInSecondsBeforeFirstInterstitialAd, int delayInSecondsBetweenInterstitialAds, int maxGamesBetweenInterstitialAds)
        {
            DalmevanLog.Log(TAG, $"Setting interstitial ad display conditions to : {delayInSecondsBeforeFirstInterstitialAd}s before the first interstitial, {delayInSecondsBetweenInterstitialAds}s OR {maxGamesBetweenInterstitialAds} max games between two interstitial ads.");
            _interstitialAdDisplayConditions = new InterstitialAdDisplayConditions(delayInSecondsBeforeFirstInterstitialAd, delayInSecondsBetweenInterstitialAds, maxGamesBetweenInterstitialAds);
        }
        /// <summary>
        /// Premium users get nothing, not even the callback. Before SDK init the request and
        /// callback are queued for Start. After that it does nothing without a banner object or
        /// while one is already shown.
        /// </summary>
        public static void ShowBanner(Action<float> onBannerDisplayed)
        {
            if (DalmevanPremium.IsPremium())
                return;

            if (!MoPubAndroid.IsSdkInitialized)
            {
                DalmevanLog.Log(TAG, "Banner will show after MoPub init");
                _bannerShouldShow = true;
                _bannerCallback = onBannerDisplayed;
                return;
            }

            if (_bannerAd == null || _bannerShown)
            {
                return;
            }

            _bannerShown = true;
            // The callback stays subscribed until HideBanner calls DeleteCallback or the banner is
            // rebuilt.
            _bannerAd.OnAdShown += onBannerDisplayed;
            DalmevanLog.Log(TAG, "Showing banner ...");
            _bannerAd.Show();
        }

        /// <summary>
        /// Before SDK init this cancels a queued request and clears callbacks on any banner object;
        /// after init it only hides a banner that ShowBanner marked as shown.
        /// </summary>
        public static void HideBanner()
        {
            if (!MoPubAndroid.IsSdkInitialized)
            {
                DalmevanLog.Log(TAG, "Banner will no longer show after MoPub init");
                _bannerShouldShow = false;
                if (_bannerAd != null)
                {
                    _bannerAd.DeleteCallback();
                }
                return;
            }

            if (_bannerAd == null || !_bannerShown)
            {
                return;
            }

            _bannerShown = false;
            _bannerAd.DeleteCallback();
            DalmevanLog.Log(TAG, "Hiding banner ...");
            _bannerAd.Hide();
        }

        /// <summary>
        /// Checks only that an interstitial exists and is loaded, not premium status or display
        /// conditions, so a true result does not mean ShowInterstitial will display it.
        /// </summary>
        internal static bool IsInterstitialAvailable()
        {
            return _interstitialAd != null && _interstitialAd.IsLoaded;
        }

        /// <summary>
        /// Checks run in order: ad present, not premium, loaded, conditions met. On any refusal
        /// onComplete runs synchronously; otherwise it runs through the ad's OnComplete event.
        /// </summary>
        public static void ShowInterstitial(Action onComplete)
        {
            if (_interstitialAd == null)
            {
                DalmevanLog.Log(TAG, "No registered interstitial ad unit.");
            }
            else if (DalmevanPremium.IsPremium())
            {
                DalmevanLog.Log(TAG, "User is premium, not displaying ad");
            }
            else if (!_interstitialAd.IsLoaded)
            {
                DalmevanLog.Log(TAG, "Interstitial ad is not loaded yet.");
            }
            else if (!_interstitialAdDisplayConditions.AreConditionsMet())
            {
                DalmevanLog.Log(TAG, "Interstitial ad display conditions not met.");
            }
            else
            {
                DalmevanLog.Log(TAG, "Displaying an interstitial ad ...");
                // Subscribed before the caller's callback, so the display conditions record the ad
                // first when the event fires.
                _interstitialAd.OnComplete += _interstitialAdDisplayConditions.InterstitialDisplayed;
                if (onComplete != null)
                {
                    _interstitialAd.OnComplete += onComplete;
                }
                DalmevanAnalytics.OnFsShown();
                _interstitialAd.Show();
                return;
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }

        public static bool IsRewardedVideoAvailable()
        {
            return _rewardedVideoAd != null && _rewardedVideoAd.IsLoaded();
        }

        /// <summary>
        /// Unlike interstitials, this ignores premium status and display conditions. On refusal the
        /// callback gets false; when shown, the value comes from the ad's OnComplete event. It uses
        /// the display conditions object, so Init must have run.
        /// </summary>
        public static void ShowRewardedVideo(Action<bool> onComplete)
        {
            if (_rewardedVideoAd == null)
            {
                DalmevanLog.Log(TAG, "No registered rewarded video ad unit.");
            }
            else if (!_rewardedVideoAd.IsLoaded())
            {
                DalmevanLog.Log(TAG, "Rewarded video ad is not loaded yet.");
            }
            else
            {
                DalmevanLog.Log(TAG, "Displaying a rewarded video ad ...");
                _rewardedVideoAd.OnComplete += _interstitialAdDisplayConditions.RewardedVideoDisplayed;
                if (onComplete != null)
                {
                    _rewardedVideoAd.OnComplete += onComplete;
                }
                DalmevanAnalytics.OnRvShown();
                _rewardedVideoAd.Show();
                return;
            }

            if (onComplete != null)
            {
                onComplete(false);
            }
        }

        /// <summary>
        /// The null check lets games report plays before Init without failing.
        /// </summary>
        public static void OnGamePlayed()
        {
            if (_interstitialAdDisplayConditions != null)
            {
                _interstitialAdDisplayConditions.GamePlayed();
            }
        }

        /// <summary>
        /// Destroys any current banner and clears _bannerShown so a later ShowBanner can show the
        /// new one. A null or empty unit leaves no banner, which disables banners until a non-empty
        /// unit is set.
        /// </summary>
        private static void UpdateBannerAdUnit(string adUnit)
        {
            if (_bannerAd != null)
            {
                _bannerAd.Destroy();
                _bannerAd = null;
                _bannerShown = false;
            }

            if (string.IsNullOrEmpty(adUnit))
            {
                DalmevanLog.Log(TAG, "Banner ad unit is empty, no banners will be fetched or displayed.");
                return;
            }

            _bannerAd = new BannerAd(adUnit);
        }

        /// <summary>
        /// Same rebuild pattern as the banner: destroy first, then create only for a non-empty
        /// unit.
        /// </summary>
        private static void UpdateInterstitialAdUnit(string adUnit)
        {
            if (_interstitialAd != null)
            {
                _interstitialAd.Destroy();
                _interstitialAd = null;
            }

            if (string.IsNullOrEmpty(adUnit))
            {
                DalmevanLog.Log(TAG, "Interstitial ad unit is empty, no interstitial ad will be fetched or displayed.");
                return;
            }

            _interstitialAd = new InterstitialAd(adUnit);
        }

        /// <summary>
        /// A null or empty unit leaves no rewarded video ad, so IsRewardedVideoAvailable returns
        /// false.
        /// </summary>
        private static void UpdateRewardedVideoAdUnit(string adUnit)
        {
            if (_rewardedVideoAd != null)
            {
                _rewardedVideoAd.Destroy();
                _rewardedVideoAd = null;
            }

            if (string.IsNullOrEmpty(adUnit))
            {
                DalmevanLog.Log(TAG, "Rewarded video ad unit is empty, no rewarded video ad will be fetched or displayed.");
                return;
            }

            _rewardedVideoAd = new RewardedVideoAd(adUnit);
        }

        /// <summary>
        /// Passing null destroys the objects through the update methods, but only after SDK init
        /// and only for non-premium users, since SetAdUnit skips otherwise.
        /// </summary>
        public static void DisableBannerAndInterstitial()
        {
            SetAdUnit(AdUnitType.Banner, null);
            SetAdUnit(AdUnitType.Interstitial, null);
        }
    }
}
