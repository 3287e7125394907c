// Stand-in for the MoPub ad SDK (a plain stand-in): a request loads at once and raises its loaded
// event, a show raises the events a watched ad would; nothing is displayed but a log line.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MoPubAndroid
{
    private const float BannerHeight = 50;
    private static readonly HashSet<string> Loaded = new HashSet<string>();

    /// <summary>The ad unit of every request made, in order.</summary>
    public static readonly List<string> requests = new List<string>();

    /// <summary>The banners on screen.</summary>
    public static readonly HashSet<string> bannersShown = new HashSet<string>();

    public static bool IsSdkInitialized { get; private set; }

    public static class PartnerApi
    {
        /// <summary>The consent last granted (true) or revoked (false); null when never given.</summary>
        public static bool? consent { get; internal set; }

        public static void GrantConsent()
        {
            Debug.Log("[MoPub] Consent granted");
            consent = true;
        }

        public static void RevokeConsent()
        {
            Debug.Log("[MoPub] Consent revoked");
            consent = false;
        }
    }

    /// <summary>
    /// Initialization finishes at once here, whereas the MoPub SDK initializes asynchronously and
    /// reports it through a callback.
    /// </summary>
    public static void InitializeSdk(string adUnit)
    {
        Debug.Log("[MoPub] SDK initialized with ad unit " + adUnit);
        IsSdkInitialized = true;
    }

    public static void RequestRewardedVideo(string adUnit)
    {
        Request(adUnit);
        MoPubManager.OnRewardedVideoLoadedEvent?.Invoke(adUnit);
    }

    public static bool HasRewardedVideo(string adUnit)
    {
        return Loaded.Contains(adUnit);
    }

    public static void ShowRewardedVideo(string adUnit)
    {
        if (!Loaded.Remove(adUnit))
        {
            Debug.Log("[MoPub] No rewarded video loaded for ad unit " + adUnit);
            MoPubManager.OnRewardedVideoFailedToPlayEvent?.Invoke(adUnit, "no ad loaded");
            return;
        }

        Debug.Log("[MoPub] Rewarded video shown for ad unit " + adUnit);
        MoPubManager.OnRewardedVideoShownEvent?.Invoke(adUnit);
        // Every show here grants the same reward label and amount, whatever the ad unit.
        MoPubManager.OnRewardedVideoReceivedRewardEvent?.Invoke(adUnit, "reward", 1);
        MoPubManager.OnRewardedVideoClosedEvent?.Invoke(adUnit);
    }

    public static void RequestInterstitialAd(string adUnit)
    {
        Request(adUnit);
        MoPubManager.OnInterstitialLoadedEvent?.Invoke(adUnit);
    }

    public static void ShowInterstitialAd(string adUnit)
    {
        if (!Loaded.Remove(adUnit))
        {
            Debug.Log("[MoPub] No interstitial loaded for ad unit " + adUnit);
            return;
        }

        Debug.Log("[MoPub] Interstitial shown for ad unit " + adUnit);
        MoPubManager.OnInterstitialShownEvent?.Invoke(adUnit);
        MoPubManager.OnInterstitialDismissedEvent?.Invoke(adUnit);
    }

    public static void DestroyInterstitialAd(string adUnit)
    {
        Debug.Log("[MoPub] Interstitial destroyed for ad unit " + adUnit);
        Loaded.Remove(adUnit);
    }

    public static void RequestBanner(string adUnit)
    {
        Request(adUnit);
        // Every banner here reports the fixed height of 50, whatever the ad.
        MoPubManager.OnAdLoadedEvent?.Invoke(adUnit, BannerHeight);
    }

    public static void ShowBanner(string adUnit, bool shouldShow)
    {
        Debug.Log("[MoPub] Banner " + (shouldShow ? "shown" : "hidden") + " for ad unit " + adUnit);
        if (shouldShow)
            bannersShown.Add(adUnit);
        else
            bannersShown.Remove(adUnit);
    }

    public static void DestroyBanner(string adUnit)
    {
        Debug.Log("[MoPub] Banner destroyed for ad unit " + adUnit);
        bannersShown.Remove(adUnit);
        Loaded.Remove(adUnit);
    }

    /// <summary>Back to a fresh SDK: not initialized, nothing loaded or recorded, no handlers.</summary>
    public static void Reset()
    {
        IsSdkInitialized = false;
        PartnerApi.consent = null;
        Loaded.Clear();
        requests.Clear();
        bannersShown.Clear();
        MoPubManager.Reset();
    }

    private static void Request(string adUnit)
    {
        Debug.Log("[MoPub] Ad loaded for ad unit " + adUnit);
        requests.Add(adUnit);
        Loaded.Add(adUnit);
    }
}

/// <summary>The SDK's events; a test may raise any of them.</summary>
public static class MoPubManager
{
    public static Action<string> OnRewardedVideoLoadedEvent;
    public static Action<string, string> OnRewardedVideoFailedEvent;
    public static Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static Action<string> OnRewardedVideoExpiredEvent;
    public static Action<string> OnRewardedVideoShownEvent;
    public static Action<string> OnRewardedVideoClickedEvent;
    public static Action<string> OnRewardedVideoClosedEvent;
    public static Action<string> OnRewardedVideoLeavingApplicationEvent;
    public static Action<string, string, float> OnRewardedVideoReceivedRewardEvent;

    public static Action<string> OnInterstitialLoadedEvent;
    public static Action<string, string> OnInterstitialFailedEvent;
    public static Action<string> OnInterstitialShownEvent;
    public static Action<string> OnInterstitialDismissedEvent;

    /// <summary>A banner loaded, with its height.</summary>
    public static Action<string, float> OnAdLoadedEvent;

    internal static void Reset()
    {
        OnRewardedVideoLoadedEvent = null;
        OnRewardedVideoFailedEvent = null;
        OnRewardedVideoFailedToPlayEvent = null;
        OnRewardedVideoExpiredEvent = null;
        OnRewardedVideoShownEvent = null;
        OnRewardedVideoClickedEvent = null;
        OnRewardedVideoClosedEvent = null;
        OnRewardedVideoLeavingApplicationEvent = null;
        OnRewardedVideoReceivedRewardEvent = null;
        OnInterstitialLoadedEvent = null;
        OnInterstitialFailedEvent = null;
        OnInterstitialShownEvent = null;
        OnInterstitialDismissedEvent = null;
        OnAdLoadedEvent = null;
    }
}

public static class MoPubWrapper
{
    public static void LoadRewardedVideoPluginsForAdUnits(string adUnit)
    {
        Debug.Log("[MoPub] Rewarded video plugins loaded for ad unit " + adUnit);
    }
}

public static class AdZoneInit
{
    public static void Initialize()
    {
        Debug.Log("[MoPub] Ad zones initialized");
    }
}
