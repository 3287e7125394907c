using System.Collections;
using UnityEngine;

using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.Analytics;

namespace Dalmevan.Sauce.Internal
{
    /// <summary>
    /// The SDK's scene object: starts the ads and analytics, and runs delayed calls.
    /// </summary>
    public class DalmevanSauceBehaviour : MonoBehaviour
    {
        private static DalmevanSauceBehaviour _instance;

        public AdUnits adUnits;

        private void Awake()
        {
            _instance = this;
        }

        private void Start()
        {
            DalmevanAds.Init(adUnits);
            StartCoroutine(DalmevanAds.Start());
            TenjinWrapper.Connect();
        }

        /// <summary>
        /// Runs action after the delay, on a coroutine of the instance.
        /// </summary>
        public static void InvokeAfter(System.Action action, float seconds)
        {
            _instance.StartCoroutine(InvokeAfterCoroutine(action, seconds));
        }

        private static IEnumerator InvokeAfterCoroutine(System.Action action, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }
    }
}
