/*
 * Checks, with the game running as a test app, which ad networks are asked to load and show
 * interstitials, and what the analytics queue sends to Firebase. Each ad test builds the backend
 * mediation order as JSON with Order and starts the app. It then reads the requests the ad
 * networks module recorded, through Sent, and waits with Until for the state it expects.
 * AdNetworksModule.Unfilled is reached through the type, so endpoints marked unfilled stay marked
 * across tests until Dispose clears them. The dialog test gives TestApp a builder for the provider
 * selector scene, so the game's action opens a dialog whose buttons the test can tap.
 */
using System;
using System.Linq;
using Advertising.Backgammon;
using DalmelorServer;
using Firebase.Analytics;
using LORVIVIO.Backgammon;
using LORVIVIO.Backgammon.GameLogic;
using LORVIVIO.StateManagement;
using LORVIVIO.UI;
using Native;
using Salad;
using Salad.Advertising;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Backgammon.Tests
{
    /// <summary>
    /// Ads through the native ad networks stand-in, with the backend's mediation order from the
    /// ad server stand-in by way of the Dalmelor session; and the analytics queue.
    /// </summary>
    public class AdsTests : AdServerTests
    {
        /// <summary>
        /// Clears the unfilled endpoints before the base class cleans up, so one test's failing
        /// networks don't fail the loads of the next.
        /// </summary>
        public override void Dispose()
        {
            AdNetworksModule.Unfilled.Clear();
            base.Dispose();
        }

        private static InterstitialAdController Interstitials
        {
            get { return AdManager.Instance.InterstitialAdController; }
        }

        [Fact]
        public void MatchEndShowsAnInterstitialUnlessAdsAreRemoved()
        {
            // Leadbolt is alone in the order, so each load and show request in this test goes to
            // its endpoint.
            var main = StartWithOrder("Leadbolt");
            Assert.True(Until(InterstitialReady));

            WinMatch(main.GameModel);
            Assert.Equal(new[] { "LeadboltEndpoint" }, Sent("showAd"));
            // Once the shown ad has closed, a fresh one is loaded, which gives the second loadAd
            // to the same endpoint.
            Assert.True(Until(() => !Interstitials.ShowingInterstitialAd && InterstitialReady()));
            Assert.Equal(new[] { "LeadboltEndpoint", "LeadboltEndpoint" }, Sent("loadAd"));

            // StoreModule is set to pay the next purchase, so buying RemoveAds completes and sets
            // Products.AdsRemoved.
            MessageBridge.Module<StoreModule>().PayNextPurchase();
            main.BillingManager.Purchase(Products.RemoveAds);
            Assert.True(Until(() => Products.AdsRemoved));
            WinMatch(main.GameModel);
            Host.RunFrames(5);
            // With ads removed, the second match win, given five frames to act, adds no showAd, so
            // the first one stays the only one.
            Assert.Single(Sent("showAd"));
        }

        [Fact]
        public void BackendOrderDecidesWhichNetworkLoadsFirst()
        {
            StartWithOrder("Vungle", "IronSource");
            Assert.True(Until(InterstitialReady));
            // IronSource is listed second, so only Vungle's endpoint has been asked to load.
            Assert.Equal(new[] { "VungleEndpoint" }, Sent("loadAd"));
        }

        [Fact]
        public void AFailedNetworkGivesWayAtOnceToTheNextInOrder()
        {
            // Vungle and Leadbolt will fail to fill, so the loads have to run through both of them
            // to reach IronSource.
            AdNetworksModule.Unfilled.UnionWith(new[] { "VungleEndpoint", "LeadboltEndpoint" });
            StartWithOrder("Vungle", "Leadbolt", "IronSource");
            Assert.True(Until(() => Sent("loadAd").Length > 0));

            // Well within the load's 60 seconds.
            Assert.True(Host.RunUntil(InterstitialReady, 5, 1f));
            // Each failure moves straight to the next provider in backend order, which gives three
            // loads in that order.
            Assert.Equal(new[] { "VungleEndpoint", "LeadboltEndpoint", "IronSourceEndpoint" }, Sent("loadAd"));
        }

        [Fact]
        public void ProviderSelectionDropsTheLoadedAdAndLimitsTheNetworksUsed()
        {
            ProviderSelectorDialogController dialog = null;
            // IronSource alone is in the backend order and loads the first ad, so the later Vungle
            // load can only come from the selection in the dialog.
            Server.MediationJson = Order("IronSource");
            // The tuple registers a builder for the DebugProviderSelector scene; dialog is set
            // when the game builds that scene.
            var main = TestApp.Start(("DebugProviderSelector", () => dialog = BuildDialog()));
            Assert.True(Until(InterstitialReady));

            main.GameStateManager.FireAction(GameAction.ProvidersDebug);
            // Of the six provider buttons, the first three are shown and the fourth is hidden.
            Assert.Equal(new[] { true, true, true, false }, dialog.ProviderButtons.Take(4).Select(b => b.gameObject.activeSelf));
            // Tapping the second provider button (index 1) selects Vungle for EndRound, marks its
            // label with [x] and drops the ad that had loaded.
            dialog.ProviderButtons[1].onClick.Invoke();
            Assert.Equal("[x] Vungle EndRound", dialog.ProviderButtons[1].GetComponentInChildren<Text>().text);
            Assert.False(InterstitialReady());
            Assert.True(Until(InterstitialReady));
            // The show goes to Vungle, the network selected in the dialog.
            dialog.ShowAdButton.onClick.Invoke();

            Assert.Equal(new[] { "IronSourceEndpoint", "VungleEndpoint" }, Sent("loadAd"));
            Assert.Equal(new[] { "VungleEndpoint" }, Sent("showAd"));
        }

        [Fact]
        public void AnalyticsEventsWaitForFirebaseThenGoOutInOrder()
        {
            Host.Reset();
            FirebaseAnalytics.Logged.Clear();
            SaladAnalytics.Initialize();
            SaladAnalytics.Instance.InterstitialAd.OnInterstitialEvent("VungleEndpoint", "LoadAd");
            SaladAnalytics.Instance.GridPromos.LargeAdImpression("com.example.game", 7);
            // Both events are held back until a frame runs, and the next Host.Frame sends them.
            Assert.Empty(FirebaseAnalytics.Logged);
            Host.Frame();
            Assert.Equal(2, FirebaseAnalytics.Logged.Count);

            // Now that the queue has gone out, this third event is logged at once, with no frame,
            // after the two queued ones.
            SaladAnalytics.Instance.GridPromos.LORVIVIOHomepageClick();
            Assert.Equal(new[]
            {
                "interstitial_LoadAd endpoint=VungleEndpoint",
                "grid_large_ad_impression market_id=com.example.game promo_id=7",
                "grid_homepage_click"
            }, FirebaseAnalytics.Logged);
        }

        private static AdNetworksModule Networks
        {
            get { return MessageBridge.Module<AdNetworksModule>(); }
        }

        /// <summary>
        /// The endpoints that were sent the action, in order.
        /// </summary>
        private static string[] Sent(string action)
        {
            // Filters the recorded requests by action and keeps their endpoints in request order;
            // for example, after one Leadbolt load and one show, Sent("loadAd") is
            // {"LeadboltEndpoint"}.
            return Networks.Requests.Where(r => r.Action == action).Select(r => r.Endpoint).ToArray();
        }

        private static bool InterstitialReady()
        {
            return Interstitials.IsInterstitialAvailable(InterstitialAdZone.EndRound);
        }


        private static string Order(params string[] providerIds)
        {
            // Provider ids are lowercased: Order("Vungle", "IronSource") gives
            // {"interstitial":{"providers":[{"AdMediationProviderMetaData":{"ProviderId":"vungle"}},{"AdMediationProviderMetaData":{"ProviderId":"ironsource"}}]}}.
            return "{\"interstitial\":{\"providers\":[" + string.Join(",", providerIds.Select(id => "{\"AdMediationProviderMetaData\":{\"ProviderId\":\"" + id.ToLower() + "\"}}")) + "]}}";
        }

        private Main StartWithOrder(params string[] interstitialOrder)
        {
            // Set before the app starts, so the app's first session already carries this order.
            Server.MediationJson = Order(interstitialOrder);
            return TestApp.Start();
        }

        /// <summary>
        /// A one-point match that player 2 ends by dropping the cube.
        /// </summary>
        private static void WinMatch(GameModel model)
        {
            model.NewGame();
            model.ScoreToPlayTo = 1;
            model.gameState.DroppingPlayer = 2;
            model.EndGame();
        }

        private static ProviderSelectorDialogController BuildDialog()
        {
            var dialog = TestApp.Add<ProviderSelectorDialogController>(null, "DebugProviderSelector");
            // Local helper: each button is a DialogActionButton made under the dialog's transform
            // with the given name.
            DialogActionButton Button(string name) => TestApp.Button<DialogActionButton>(dialog.transform, name);
            dialog.InterstitialButton = Button("Interstitial");
            dialog.VideoButton = Button("Video");
            dialog.NativeButton = Button("Native");
            dialog.ShowAdButton = Button("ShowAd");
            dialog.CloseButton = Button("Close");
            // Six provider buttons, Provider1 to Provider6, so index 1 in the test is Provider2.
            dialog.ProviderButtons = Enumerable.Range(1, 6).Select(i => Button("Provider" + i)).ToArray();
            return dialog;
        }
    }
}
