using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads
{
    /// <summary>
    /// An interstitial may show once the delay before the first one has passed since these
    /// conditions were made, and, after an ad, once the delay between ads has passed OR the most
    /// games allowed between two ads have been played. A rewarded video counts as an ad here.
    /// </summary>
    public class InterstitialAdDisplayConditions
    {
        private const string TAG = "InterstitialAdDisplayConditions";

        private int _delayBeforeFirst;
        private int _delayBetween;
        private int _maxGamesBetween;
        private float _startTime;
        private bool _adDisplayed;
        private float _lastAdTime;
        private int _gamesSinceLastAd;

        public InterstitialAdDisplayConditions() : this(30, 30, 3)
        {
        }

        public InterstitialAdDisplayConditions(int delayInSecondsBeforeFirstInterstitialAd, int delayInSecondsBetweenInterstitialAds, int maxGamesBetweenInterstitialAds)
        {
            _delayBeforeFirst = delayInSecondsBeforeFirstInterstitialAd;
            _delayBetween = delayInSecondsBetweenInterstitialAds;
            _maxGamesBetween = maxGamesBetweenInterstitialAds;
            _startTime = Time.time;
        }

        public bool AreConditionsMet()
        {
            if (Time.time - _startTime < _delayBeforeFirst)
                return false;

            return !_adDisplayed
                || Time.time - _lastAdTime >= _delayBetween
                || _gamesSinceLastAd >= _maxGamesBetween;
        }

        public void InterstitialDisplayed()
        {
            DalmevanLog.Log(TAG, "Interstitial displayed");
            AdDisplayed();
        }

        /// <summary>
        /// Counts whether or not the video was watched to the end.
        /// </summary>
        public void RewardedVideoDisplayed(bool complete)
        {
            DalmevanLog.Log(TAG, "Rewarded video displayed, complete: " + complete);
            AdDisplayed();
        }

        public void GamePlayed()
        {
            _gamesSinceLastAd++;
        }

        private void AdDisplayed()
        {
            _adDisplayed = true;
            _lastAdTime = Time.time;
            _gamesSinceLastAd = 0;
        }
    }
}
