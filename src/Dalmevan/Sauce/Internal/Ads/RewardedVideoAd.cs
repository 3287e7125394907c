/*
 * Wraps one rewarded video ad unit on Android. The constructor loads plugins, subscribes to
 * MoPubManager's static events and, when DalmevanAds.AutoFetch is set, requests an ad. Load and
 * load-failure events update a local flag and forward to OnAdLoaded or OnAdFailed. Reward,
 * failure-to-play and close events all funnel into Complete, which notifies OnComplete once and
 * then clears it. Destroy is the only place the static subscriptions are removed, so an instance
 * keeps receiving events until it is called.
 */
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads
{
    public class RewardedVideoAd
    {
        private const string TAG = "RewardedVideoAd";

        /// <summary>
        /// Receives true when a reward arrives, and false when playback fails or the ad closes. It
        /// is cleared after one call, so callers must assign it again before each Show.
        /// </summary>
        public System.Action<bool> OnComplete;
        public System.Action OnAdLoaded;
        public System.Action OnAdFailed;

        private static bool _rewardedVideoInitialized = false;
        private string _adUnit;
        /// <summary>
        /// Used by IsLoaded only as a fallback when the native query throws, and set true only by
        /// the loaded event.
        /// </summary>
        protected bool _loaded;

        /// <summary>
        /// Handlers are registered before the first Fetch, so they are in place when that request's
        /// result arrives.
        /// </summary>
        public RewardedVideoAd(string adUnit)
        {
            DalmevanLog.Log(TAG, "Creating an rewarded video for ad unit " + adUnit);
            _adUnit = adUnit;

			MoPubWrapper.LoadRewardedVideoPluginsForAdUnits(_adUnit);
            RegisterEvents();

            if (DalmevanAds.AutoFetch)
                this.Fetch();
        }

        protected void Fetch()
        {
            DalmevanLog.Log(TAG, "Fetching rewarded video for ad unit " + _adUnit);
            // Cleared before the request so the fallback flag does not report an older ad while
            // this one is pending.
            _loaded = false;
            									
            MoPubAndroid.RequestRewardedVideo(_adUnit);
        }

        public void Show()
        {
            DalmevanLog.Log(TAG, "Showing rewarded video for ad unit " + _adUnit);
			MoPubAndroid.ShowRewardedVideo(_adUnit);
            // After a show the fallback flag no longer counts this ad as available.
            _loaded = false;
        }

        /// <summary>
        /// With AutoFetch on, Fetch resets the flag and requests the next ad at once. With it off,
        /// the flag is only cleared.
        /// </summary>
        private void Complete(bool complete)
        {
            if (DalmevanAds.AutoFetch)
                this.Fetch();
            else
                _loaded = false;

            if (OnComplete != null)
                OnComplete(complete);

            // Makes each subscription fire at most once. For example, a reward followed by a close
            // delivers true, and the close's false finds no listener.
            OnComplete = null;
        }

        /// <summary>
        /// Asks the native plugin first and falls back to _loaded if that call throws.
        /// </summary>
        public bool IsLoaded()
        {
            try
            {
                return MoPubAndroid.HasRewardedVideo(_adUnit);
            }
            catch (System.Exception ex)
            {
                Debug.Log("HasRewardedVideo-IsLoaded Exception:");
                Debug.Log(ex.InnerException);
                Debug.Log(ex.StackTrace);
                return _loaded;
            }
        }

        /// <summary>
        /// Unsubscribing from the static events is required; otherwise the shared MoPubManager
        /// events keep calling into this instance.
        /// </summary>
        public void Destroy()
        {
            DalmevanLog.Log(TAG, "Rewarded video destroyed for ad unit " + _adUnit);
            UnregisterEvents();

            OnComplete = null;
            OnAdLoaded = null;
            OnAdFailed = null;
        }

        private void RegisterEvents()
        {
            MoPubManager.OnRewardedVideoLoadedEvent += OnMoPubLoadedEvent;
            MoPubManager.OnRewardedVideoFailedEvent += OnMoPubFailedEvent;
            MoPubManager.OnRewardedVideoFailedToPlayEvent += OnMoPubFailedToPlayEvent;
            MoPubManager.OnRewardedVideoExpiredEvent += OnMoPubExpiredEvent;
            MoPubManager.OnRewardedVideoShownEvent += OnMoPubShownEvent;
            MoPubManager.OnRewardedVideoClickedEvent += OnMoPubClickedEvent;
            MoPubManager.OnRewardedVideoClosedEvent += OnMoPubClosedEvent;
            MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnMoPubLeavingApplicationEvent;
            MoPubManager.OnRewardedVideoReceivedRewardEvent += OnMoPubReceivedRewardEvent;
        }

        private void UnregisterEvents()
        {
            MoPubManager.OnRewardedVideoLoadedEvent -= OnMoPubLoadedEvent;
            MoPubManager.OnRewardedVideoFailedEvent -= OnMoPubFailedEvent;
            MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnMoPubFailedToPlayEvent;
            MoPubManager.OnRewardedVideoExpiredEvent -= OnMoPubExpiredEvent;
            MoPubManager.OnRewardedVideoShownEvent -= OnMoPubShownEvent;
            MoPubManager.OnRewardedVideoClickedEvent -= OnMoPubClickedEvent;
            MoPubManager.OnRewardedVideoClosedEvent -= OnMoPubClosedEvent;
            MoPubManager.OnRewardedVideoLeavingApplicationEvent -= OnMoPubLeavingApplicationEvent;
            MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnMoPubReceivedRewardEvent;
        }

        /// <summary>
        /// The MoPubManager events are static and shared by every instance, so each handler ignores
        /// events for other ad units.
        /// </summary>
        private void OnMoPubLoadedEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;

            DalmevanLog.Log(TAG, "Rewarded video ad loaded for ad unit " + _adUnit);
            _loaded = true;

            if (OnAdLoaded != null)
                OnAdLoaded();
        }

        private void OnMoPubFailedEvent(string adUnit, string error)
        {
            if (adUnit != _adUnit)
                return;

            DalmevanLog.Log(TAG, "Rewarded video ad for ad unit " + _adUnit + " failed to load: " + error);

            // Under AutoFetch a failed load is retried at once. When there is no network, the
            // retry is delayed by one second, so repeated offline failures retry about once a
            // second.
            if (DalmevanAds.AutoFetch)
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    DalmevanLog.Log(TAG, "Network is not available, waiting 1 second before fetching another rewarded video ...");
                    DalmevanSauceBehaviour.InvokeAfter(Fetch, 1);
                }
                else Fetch();

            if (OnAdFailed != null)
                OnAdFailed();
        }

        private void OnMoPubFailedToPlayEvent(string adUnit, string error)
        {
            if (adUnit != _adUnit)
                return;

            DalmevanLog.Log(TAG, "Rewarded video failed to play for ad unit " + _adUnit);
            Complete(false);
        }

        /// <summary>
        /// Expiry only triggers a new request under AutoFetch, and no caller callback is invoked.
        /// </summary>
        private void OnMoPubExpiredEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;

            DalmevanLog.Log(TAG, "Rewarded video expired for ad unit " + _adUnit);

            if (DalmevanAds.AutoFetch)
                this.Fetch();
        }

        private void OnMoPubShownEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;

            DalmevanLog.Log(TAG, "Rewarded video shown for ad unit " + _adUnit);
        }

        private void OnMoPubClickedEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;

            DalmevanLog.Log(TAG, "Rewarded video clicked for ad unit " + _adUnit);
        }

        /// <summary>
        /// A close without a prior reward is reported to OnComplete as not completed.
        /// </summary>
        private void OnMoPubClosedEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;

            DalmevanLog.Log(TAG, "Rewarded video closed for ad unit " + _adUnit);
            Complete(false);
        }

        private void OnMoPubLeavingApplicationEvent(string adUnit)
        {
            if (adUnit != _adUnit)
                return;

            DalmevanLog.Log(TAG, "Rewarded video left application for ad unit " + _adUnit);
        }

        /// <summary>
        /// The reward name and amount are not passed on; only the fact that a reward arrived
        /// reaches OnComplete as true.
        /// </summary>
        private void OnMoPubReceivedRewardEvent(string adUnit, string reward, float amount)
        {
            if (adUnit != _adUnit)
                return;

            DalmevanLog.Log(TAG, "Rewarded video ad completed for ad unit " + _adUnit);
            Complete(true); //complete
        }
    }
}
