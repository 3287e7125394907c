using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

using Dalmevan.Sauce.Internal;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.Analytics;
using Dalmevan.Sauce.Internal.CrossPromo.Utils;
using Dalmevan.Sauce.Internal.GDPR;
using Dalmevan.Sauce.Internal.GDPR.UI;
using Dalmevan.Sauce.Internal.IAP;

namespace Game.Tests
{
    public class SdkTests
    {
        /// <summary>
        /// Root of the consent scene built by BuildScene. Find searches only under it.
        /// </summary>
        private GameObject _root;

        public SdkTests()
        {
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            MoPubAndroid.Reset();
            Tenjin.Reset();
            Store.Reset();
            Application.openedURLs.Clear();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // DalmevanAds keeps its ads and banner state in statics that Init does not clear.
            foreach (FieldInfo f in typeof(DalmevanAds).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (!f.IsLiteral)
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            // Set after the loop, so the reset cannot leave automatic fetching at its default.
            DalmevanAds.AutoFetch = true;
        }

        /// <summary>
        /// Both the culture and the UI culture are set, and both are restored in finally even when
        /// the body fails. Changes the body makes, as in the landscape test, are undone too.
        /// </summary>
        private static void InCulture(string name, Action body)
        {
            CultureInfo culture = CultureInfo.CurrentCulture, uiCulture = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(name);
            try { body(); }
            finally { CultureInfo.CurrentCulture = culture; CultureInfo.CurrentUICulture = uiCulture; }
        }

        /// <summary>The sauce behaviour's first frame: ads initialized with units b, i and r.</summary>
        private static void StartAds()
        {
            // The ad units are assigned right after the component is added and before the frame
            // that starts it.
            new GameObject("sauce").AddComponent<DalmevanSauceBehaviour>().adUnits =
                new AdUnits { BannerAdUnit = "b", InterstitialAdUnit = "i", RewardedVideoAdUnit = "r" };
            Engine.Frame(0.02f);
        }

        /// <summary>
        /// Counts exact matches only, so "SendEvent fs_shown" is not confused with other events.
        /// </summary>
        private static int Sent(string call) => Tenjin.sent.Count(s => s == call);

        /// <summary>
        /// An interstitial counts as shown when one more fs_shown event is sent. The call alone
        /// proves nothing, since it may decline.
        /// </summary>
        private static bool InterstitialShows()
        {
            int before = Sent("SendEvent fs_shown");
            DalmevanAds.ShowInterstitial(null);
            return Sent("SendEvent fs_shown") > before;
        }

        private void BuildScene()
        {
            // The root stays inactive while SdkScene builds under it, and the event system is
            // added, so the scene starts with its tree already complete.
            _root = new GameObject("root");
            _root.SetActive(false);
            SdkScene.Build(_root.transform);
            new GameObject("events").AddComponent<EventSystem>();
            _root.SetActive(true);
            Engine.Frame(0.02f);
        }

        /// <summary>
        /// Descendants walks the tree depth first with the parent before its children. First
        /// returns the earliest match and throws if the name is absent.
        /// </summary>
        private GameObject Find(string name) => Descendants(_root.transform).First(t => t.name == name).gameObject;

        private static IEnumerable<Transform> Descendants(Transform t) => new[] { t }.Concat(t.Cast<Transform>().SelectMany(Descendants));

        private void Tap(string name)
        {
            // The touch lands at the object's position, and two frames follow before the test
            // reads the result.
            Input.Touch(Find(name).transform.position);
            Engine.Frame(0.02f);
            Engine.Frame(0.02f);
        }

        [Fact]
        public void AdsHubStartsTheSdkWithConsentAndShowsEachAd() => InCulture("fr-FR", () =>
        {
            // Consent is given and a banner is asked for before the SDK starts. After StartAds the
            // consent reaches MoPub and banner "b" is on screen.
            DalmevanGDPR.GiveConsent(true);
            DalmevanAds.ShowBanner(null);
            StartAds();
            Assert.True(MoPubAndroid.PartnerApi.consent);
            Assert.Contains("b", MoPubAndroid.bannersShown);

            bool? rewarded = null;
            DalmevanAds.ShowRewardedVideo(r => rewarded = r);
            // Conditions of 0 seconds, 60 and 3 let this first interstitial show at once, and its
            // close callback runs once.
            DalmevanAds.SetInterstitialAdsDisplayConditions(0, 60, 3);
            int closed = 0;
            DalmevanAds.ShowInterstitial(() => closed++);
            Assert.True(rewarded);
            Assert.Equal(1, closed);
            // Opting in and connecting come before the two shown-ad events, in this order.
            Assert.Equal(new[] { "OptIn", "Connect", "SendEvent rv_shown", "SendEvent fs_shown" }, Tenjin.sent);

            // Turning off banners and interstitials clears the shown banner and makes
            // interstitials unavailable.
            DalmevanAds.DisableBannerAndInterstitial();
            Assert.Empty(MoPubAndroid.bannersShown);
            Assert.False(DalmevanAds.IsInterstitialAvailable());
        });

        [Fact]
        public void PremiumUserOutsideGdprGetsOnlyRewardedVideosAndNoConsentCall() => InCulture("en-US", () =>
        {
            // A receipt for the premium product makes the user premium. Only the rewarded unit "r"
            // is requested, and a shown banner would fail the test through its callback.
            Store.GiveReceipt(DalmevanPremium.PremiumProductId, "{}", "t1");
            StartAds();
            DalmevanAds.ShowBanner(h => Assert.Fail("banner shown"));
            int closed = 0;
            // No interstitial is shown, yet its close callback still runs once.
            DalmevanAds.ShowInterstitial(() => closed++);
            Assert.Equal(1, closed);
            Assert.Equal(new[] { "r" }, MoPubAndroid.requests);
            Assert.True(DalmevanAds.IsRewardedVideoAvailable());
            // Under en-US no consent is passed to MoPub, so it stays null.
            Assert.Null(MoPubAndroid.PartnerApi.consent);
        });

        [Fact]
        public void RewardedVideoLoadsRewardsOnceAndReloads()
        {
            // No SDK start is needed here. Showing the ad reports a single true result, and the ad
            // is loaded again afterwards.
            var ad = new RewardedVideoAd("r");
            var results = new List<bool>();
            ad.OnComplete = results.Add;
            ad.Show();
            Assert.Equal(new[] { true }, results);
            Assert.True(ad.IsLoaded());
        }

        [Fact]
        public void AnalyticsSendsEventsPurchasesConnectionAndConsent()
        {
            // The receipt's Payload is itself JSON holding json and signature, and those two
            // values end the expected transaction line.
            string payload = System.Text.Json.JsonSerializer.Serialize(new { json = "order", signature = "sig" });
            Store.GiveReceipt("coins", System.Text.Json.JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = "t1", Payload = payload }), "t1");
            Product product = Store.WithID("coins");
            product.metadata.isoCurrencyCode = "EUR";
            product.metadata.localizedPrice = 1.99m;

            TenjinWrapper.TrackTenjinCustomEvent("level_up");
            TenjinWrapper.TrackTenjinPurchase(product);
            TenjinWrapper.Connect();
            TenjinWrapper.SetConsent(true);
            TenjinWrapper.SetConsent(false);
            // Each call sends one record, in call order. Consent true and false become OptIn and
            // OptOut.
            Assert.Equal(new[] { "SendEvent level_up", "Transaction coins EUR 1 1.99 null order sig", "Connect", "OptIn", "OptOut" }, Tenjin.sent);
        }

        [Fact]
        public void GdprPopupAsksForConsentAndSettingsChangeIt() => InCulture("fr-FR", () =>
        {
            // Under fr-FR the popup is shown in French at font size 30.
            BuildScene();
            GameObject popup = Find("popup"), settings = Find("settings");
            Image background = Find("background").GetComponent<Image>();
            Text label = Find("label").GetComponent<Text>();
            Assert.True(popup.activeSelf);
            Assert.Equal("Nous respectons votre vie privée", popup.GetComponent<Text>().text);
            Assert.Equal(30, popup.GetComponent<Text>().fontSize);

            // Opening the policy link does not give consent, and MoPub reads false until accept is
            // tapped.
            Tap("policy");
            Assert.Equal(new[] { "http://policy.example" }, Application.openedURLs);
            Assert.False(MoPubAndroid.PartnerApi.consent);
            Tap("accept");
            Assert.False(popup.activeSelf);
            Assert.True(DalmevanGDPR.HasConsent());
            Assert.True(MoPubAndroid.PartnerApi.consent);
            Assert.False(background.enabled);

            // Switching consent off in the settings sends OptOut and shows the background again.
            DalmevanGDPRUI.ShowSettings();
            Tap("settings-toggle");
            Assert.False(DalmevanGDPR.HasConsent());
            Assert.False(MoPubAndroid.PartnerApi.consent);
            Assert.Equal("OptOut", Tenjin.sent.Last());
            Assert.True(background.enabled);
            // Close is refused while consent is off: the settings stay open with the label faded
            // to alpha 0.3.
            Tap("close");
            Assert.True(settings.activeSelf);
            Assert.Equal(0.3f, label.color.a);

            // Switching consent back on lets close hide the settings, restores the label's full
            // alpha and sends OptIn.
            Tap("settings-toggle");
            Tap("close");
            Assert.False(settings.activeSelf);
            Assert.Equal(1f, label.color.a);
            Assert.True(DalmevanGDPR.HasConsent());
            Assert.Equal("OptIn", Tenjin.sent.Last());
        });

        [Fact]
        public void GdprPopupStaysHiddenOutsideGdprOrOnceAnsweredAndLandscapeLeansToHeight() => InCulture("en-US", () =>
        {
            // A landscape screen is used only while the scene is built and is restored in finally.
            // Under it the scaler's match is 0.82.
            Screen.width = 1920;
            Screen.height = 1080;
            try { BuildScene(); }
            finally { Screen.width = 1080; Screen.height = 1920; }
            GameObject popup = Find("popup");
            Assert.False(popup.activeSelf);
            Assert.Equal("We respect your privacy", popup.GetComponent<Text>().text);
            Assert.Equal(0.82f, Find("gdpr").GetComponent<CanvasScaler>().matchWidthOrHeight);

            // en-GB makes GDPR apply, but an answer already given keeps the popup hidden when Init
            // runs again.
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            Assert.True(DalmevanGDPR.IsGdprApplicable());
            DalmevanGDPR.GiveConsent(false);
            DalmevanGDPR.Init();
            Assert.False(popup.activeSelf);
        });

        [Fact]
        public void RequestsGetSucceedsOn200And204AndFailsOn404()
        {
            // Listening on port 0 lets the system choose a free port, which is freed again for
            // HttpListener to bind.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            string token = null;
            // The server loop ends when GetContextAsync throws after server.Close in finally. Each
            // request records its X-Token header and content type.
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext c;
                    try { c = await server.GetContextAsync(); }
                    catch (Exception) { return; }
                    token = c.Request.Headers["X-Token"] + " " + c.Request.ContentType;
                    string path = c.Request.Url.AbsolutePath;
                    // /ok gets 200 with body "hi", /empty gets 204, and any other path gets 404.
                    c.Response.StatusCode = path == "/ok" ? 200 : path == "/empty" ? 204 : 404;
                    if (path == "/ok")
                        c.Response.OutputStream.Write(new byte[] { (byte)'h', (byte)'i' });
                    c.Response.Close();
                }
            });
            try
            {
                // Requests needs its component in the scene before Get is called.
                new GameObject("requests").AddComponent<Requests>();
                var results = new Dictionary<string, string>();
                foreach (string path in new[] { "ok", "empty", "missing" })
                    Requests.Get($"http://127.0.0.1:{port}/{path}", new Dictionary<string, string> { { "X-Token", "abc" }, { "Content-Type", "text/plain" } },
                        r => results[path] = r.responseCode + " " + r.downloadHandler.text, r => results[path] = "error " + r.responseCode);
                // Frames are pumped until all three replies arrive, or until 10 seconds pass, so a
                // hung request fails the assertions instead of blocking.
                for (var clock = Stopwatch.StartNew(); results.Count < 3 && clock.Elapsed.TotalSeconds < 10; Thread.Sleep(5))
                    Engine.Frame(0.02f);
                Assert.Equal("200 hi", results["ok"]);
                // The 204 reply goes to the success callback with an empty body, while the 404
                // goes to the error callback.
                Assert.Equal("204 ", results["empty"]);
                Assert.Equal("error 404", results["missing"]);
                Assert.Equal("abc text/plain", token);
            }
            finally
            {
                server.Close();
            }
        }

        [Fact]
        public void PlayerPrefsKeyIsTheFileDirectoryJoinedToItsName()
        {
            string path = Path.Combine("cache", "promo", "video.mp4");
            // A path keeps its directories joined by the platform separator, and a bare file name
            // is returned as it is.
            Assert.Equal(path, PlayerPrefsUtils.GetKey(path));
            Assert.Equal("video.mp4", PlayerPrefsUtils.GetKey("video.mp4"));
        }

        [Fact]
        public void InterstitialWaitsForTheDelayBeforeTheFirstThenForTheDelayOrGamesBetween()
        {
            StartAds();
            // With conditions 10, 20 and 2, nothing shows before the first 10 seconds.
            DalmevanAds.SetInterstitialAdsDisplayConditions(10, 20, 2);
            Assert.False(InterstitialShows());
            Engine.Frame(10);
            // After one interstitial, a second is refused at once, but two games played allow
            // another.
            Assert.True(InterstitialShows());
            Assert.False(InterstitialShows());
            DalmevanAds.OnGamePlayed();
            DalmevanAds.OnGamePlayed();
            Assert.True(InterstitialShows());

            // A rewarded video shown after 20 seconds blocks the next interstitial, which shows
            // only after 20 more.
            Engine.Frame(20);
            DalmevanAds.ShowRewardedVideo(null);
            Assert.False(InterstitialShows());
            Engine.Frame(20);
            Assert.True(InterstitialShows());
        }

        [Fact]
        public void FailedRewardedVideoLoadIsFetchedAgainOneSecondLaterWhenOffline()
        {
            StartAds();
            // StartAds made one request for "r". A no-fill failure fetches again at once, making
            // two.
            Func<int> fetches = () => MoPubAndroid.requests.Count(u => u == "r");
            MoPubManager.OnRewardedVideoFailedEvent("r", "no fill");
            Assert.Equal(2, fetches());

            // While offline, the retry waits: none has happened after 0.5 s, and one has after 1.1
            // s, making three.
            Application.internetReachability = NetworkReachability.NotReachable;
            MoPubManager.OnRewardedVideoFailedEvent("r", "offline");
            Engine.Frame(0.5f);
            Assert.Equal(2, fetches());
            Engine.Frame(0.6f);
            Assert.Equal(3, fetches());
            Assert.True(DalmevanAds.IsRewardedVideoAvailable());
        }
    }
}
