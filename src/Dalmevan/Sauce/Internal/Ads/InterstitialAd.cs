/*
 * Wraps one MoPub interstitial, identified by its ad unit id, and tracks whether it is loaded.
 * Event handlers are subscribed to MoPubManager in the constructor and removed in Destroy, and
 * each handler ignores other ad units. With DalmevanAds.AutoFetch on, a new ad is requested at
 * construction, after each failed load and after each dismissal. OnComplete runs once when a shown
 * ad is dismissed and is then cleared.
 */
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads
{
    public class InterstitialAd
    {
        private const string TAG = "InterstitialAd";

        /// <summary>
        /// Called once when the shown ad closes, then cleared.
        /// </summary>
        public System.Action OnComplete;

        private string _adUnit;
        /// <summary>
        /// True only from a loaded event until the next Fetch, Show or Destroy, or until a
        /// dismissal while AutoFetch is off.
        /// </summary>
        private bool _loaded;

        public InterstitialAd(string adUnit)
        {
            DalmevanLog.Log(TAG, "Creating an interstitial for ad unit " + adUnit);
            _adUnit = adUnit;

            RegisterEvents();

            if (DalmevanAds.AutoFetch)
                this.Fetch();
        }

        public bool IsLoaded
        {
            get { return _loaded; }
        }

        private void Fetch()
        {
            DalmevanLog.Log(TAG, "Fetching interstitial for ad unit " + _adUnit);
            // The flag is reset before the request, so IsLoaded stays false until the loaded event
            // arrives.
            _loaded = false;

            MoPubAndroid.RequestInterstitialAd(_adUnit);
        }

        public void Show()
        {
            DalmevanLog.Log(TAG, "Showing interstitial for ad unit " + _adUnit);
            // Cleared before the show call: the SDK may close the ad, and a new one load, within it.
            _loaded = false;
            MoPubAndroid.ShowInterstitialAd(_adUnit);
        }

        public void Destroy()
        {
            DalmevanLog.Log(TAG, "Interstitial destroyed for ad unit " + _adUnit);
            // Events are removed first, so no loaded or dismissed event can reach an ad that is
            // being destroyed.
            UnregisterEvents();
            MoPubAndroid.DestroyInterstitialAd(_adUnit);

            _loaded = false;
            OnComplete = null;
        }

        private void RegisterEvents()
        {
            MoPubManager.OnInterstitialLoadedEvent += OnMoPubLoadedEvent;
            MoPubManager.OnInterstitialFailedEvent += OnMoPubFailedEvent;
            MoPubManager.OnInterstitialShownEvent += OnMoPubShownEvent;
            MoPubManager.OnInterstitialDismissedEvent += OnMoPubDismissedEvent;
        }

        private void UnregisterEvents()
        {
            MoPubManager.OnInterstitialLoadedEvent -= OnMoPubLoadedEvent;
            MoPubManager.OnInterstitialFailedEvent -= OnMoPubFailedEvent;
            MoPubManager.OnInterstitialShownEvent -= OnMoPubShownEvent;
            MoPubManager.OnInterstitialDismissedEvent -= OnMoPubDismissedEvent;
        }

        private void OnMoPubLoadedEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;

            DalmevanLog.Log(TAG, "Interstitial loaded for ad unit " + _adUnit);
            _loaded = true;
        }

        /// <summary>
        /// When AutoFetch is off, a failure requests nothing more and IsLoaded stays false.
        /// </summary>
        private void OnMoPubFailedEvent(string adUnit, string error)
        {
            if (adUnit != _adUnit)
                return;

            DalmevanLog.Log(TAG, "Interstitial for ad unit " + _adUnit + " failed to load: " + error);

            // When offline, the next request waits one second instead of going out at once.
            if (DalmevanAds.AutoFetch)
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    DalmevanLog.Log(TAG, "Network is not available, waiting 1 second before fetching another interstitial ...");
                    DalmevanSauceBehaviour.InvokeAfter(Fetch, 1);
                }
                else Fetch();
        }

        private void OnMoPubShownEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;

            // The shown event only logs; the loaded flag was already cleared in Show.
            DalmevanLog.Log(TAG, "Interstitial shown for ad unit " + _adUnit);
        }

        private void OnMoPubDismissedEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;

            DalmevanLog.Log(TAG, "Interstitial closed for ad unit " + _adUnit);

            // With AutoFetch on, the next ad is requested as soon as this one closes. Otherwise
            // the ad is only marked as not loaded.
            if (DalmevanAds.AutoFetch)
                this.Fetch();
            else
                _loaded = false;

            // Cleared before the call, so a callback that shows another ad can set its own.
            System.Action onComplete = OnComplete;
            OnComplete = null;

            if (onComplete != null)
                onComplete();
        }
    }
}
