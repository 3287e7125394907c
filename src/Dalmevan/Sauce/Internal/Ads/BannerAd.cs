/*
 * Wraps one MoPub banner, identified by its ad unit id. The constructor subscribes to the shared
 * loaded event and requests the banner, while Show and Hide pass visibility on to MoPubAndroid.
 * OnAdShown fires at most once per assignment, when the banner is both loaded and asked to show,
 * whichever of the two happens last, and it receives the loaded height.
 */
namespace Dalmevan.Sauce.Internal.Ads
{
    public class BannerAd
    {
        private const string TAG = "BannerAd";

        /// <summary>
        /// Called once with the banner height when the banner is on screen, then cleared.
        /// </summary>
        public System.Action<float> OnAdShown;

        private string _adUnit;
        private bool _loaded;
        /// <summary>
        /// Remembers a Show that came before loading, so the load event can complete it. Hide
        /// clears it again.
        /// </summary>
        private bool _shouldShow;
        private float _height;

        public BannerAd(string adUnit)
        {
            DalmevanLog.Log(TAG, "Creating a banner for ad unit " + adUnit);
            _adUnit = adUnit;

            MoPubManager.OnAdLoadedEvent += OnMoPubLoadedEvent;
            MoPubAndroid.RequestBanner(_adUnit);
        }

        /// <summary>
        /// Shows the banner now if it is loaded, else as soon as it loads.
        /// </summary>
        public void Show()
        {
            DalmevanLog.Log(TAG, "Showing banner for ad unit " + _adUnit);
            _shouldShow = true;
            MoPubAndroid.ShowBanner(_adUnit, true);

            if (_loaded)
                NotifyShown();
        }

        public void Hide()
        {
            DalmevanLog.Log(TAG, "Hiding banner for ad unit " + _adUnit);
            _shouldShow = false;
            MoPubAndroid.ShowBanner(_adUnit, false);
        }

        public void Destroy()
        {
            DalmevanLog.Log(TAG, "Banner destroyed for ad unit " + _adUnit);
            MoPubManager.OnAdLoadedEvent -= OnMoPubLoadedEvent;
            MoPubAndroid.DestroyBanner(_adUnit);
            OnAdShown = null;
        }

        public void DeleteCallback()
        {
            OnAdShown = null;
        }

        private void OnMoPubLoadedEvent(string adUnit, float height)
        {
            // The loaded event is shared by every banner, so loads for other ad units are ignored.
            if (adUnit != _adUnit)
                return;

            DalmevanLog.Log(TAG, "Banner loaded for ad unit " + _adUnit + " with height " + height);
            _loaded = true;
            _height = height;

            if (_shouldShow)
                NotifyShown();
        }

        /// <summary>
        /// The callback is cleared before it is invoked, so it runs only once. For example, Show
        /// followed by a load with height 50 calls it with 50, and a later Show calls nothing
        /// unless OnAdShown has been set again.
        /// </summary>
        private void NotifyShown()
        {
            System.Action<float> onAdShown = OnAdShown;
            OnAdShown = null;

            if (onAdShown != null)
                onAdShown(_height);
        }
    }
}
