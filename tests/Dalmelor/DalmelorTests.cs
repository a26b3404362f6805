/*
 * Runs the game's ad-server client against the test server and checks what it requests, stores and
 * shows. Tests fill the server's promos or mediation JSON, start the app (with a built cross-promo
 * dialog where one is needed), then wait with Until for requests, cache files or ready promos.
 * Promo state is checked two ways: in DalmelorPromoLib's ready list and in the files under
 * persistentDataPath/dalmelor. The no-server test instead points the client at a raw TcpListener
 * that takes the session request and closes it unanswered.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Dalmelor;
using DalmelorServer;
using LORVIVIO.Backgammon;
using LORVIVIO.StateManagement;
using LORVIVIO.UI;
using Salad.Advertising;
using Salad.Advertising.Vungle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Backgammon.Tests
{
    /// <summary>
    /// The game's ad-server library (Dalmelor) against the server stand-in: the session, the
    /// promos with their cache, and the cross-promotion dialog.
    /// </summary>
    public class DalmelorTests : AdServerTests
    {
        /// <summary>
        /// Landscape parts of the built dialog, kept by BuildDialog so tests can tap the promo
        /// button, count pages and see the homepage panel.
        /// </summary>
        private Button _promoButton;
        private Transform _promoPages;
        private GameObject _homepage;

        [Fact]
        public void SessionWithTheServerHasAValidIdAndHandsItsMediationConfigToTheGame()
        {
            Server.MediationJson = "{\"interstitial\":{\"providers\":[{\"AdMediationProviderMetaData\":{\"ProviderId\":\"vungle\"}}]}}";
            TestApp.Start();
            // The device limits ad tracking and gives no advertising id.
            Application.AdvertisingIdentifier = ("", false, "limited");
            // Restarting opens a new session under the limited-tracking identity; its session
            // request is the one checked at the end.
            TestApp.Restart();

            // The ads try the networks in the config's order: Vungle first.
            var interstitials = AdManager.Instance.Providers[AdType.Interstiatial];
            // SelectNext with no previous provider gives the first in order; Until waits for the
            // config to reach the game.
            Assert.True(Until(() => AdManager.Instance.InterstitialAdController.ProviderSelector.SelectNext(interstitials, null) is VungleInterstitialAdProvider));
            Assert.True(DalmelorLib.IsSessionReady);
            // The client's id is the one the server issued last, that is, the restarted session's.
            Assert.Equal(Server.Sessions.Last(), DalmelorLib.GetSessionId());
            Assert.Contains("appkey=backgammon-googleplay-staging", Server.Requests.First());
            // The pattern demands a non-empty userid followed by more parameters, so a userid is
            // still sent with tracking limited.
            Assert.Matches("^/session\\?userid=[^&]+&", Server.Requests.Last(r => r.StartsWith("/session?")));
        }

        [Fact]
        public void ServerPromosAreCachedOfferedShownAndClickedOnce()
        {
            AddPromo(7, AdServer.Png(1040, 630));
            StartWithDialog();
            // Cached checks both the ready list and the cache file, so the promo has been fetched
            // and saved.
            Assert.True(Until(() => Cached(7)));
            Assert.True(File.Exists(CacheFile("7-grid.png")) && File.Exists(CacheFile("7-landscape.png")));
            Assert.Equal(7, DalmelorPromoLib.GetTopPromoResult().id);

            // Opening the grid shows the cross-promo dialog; after five frames one promo page sits
            // under the landscape mask and a view is reported.
            Main.Instance.GameStateManager.FireAction(GameAction.Grid);
            Host.RunFrames(5);
            Assert.Equal(1, _promoPages.childCount);
            Assert.True(Until(() => Server.Requests.Any(r => r.Contains("promo=7&action=view"))));

            // Tapping the promo opens its market page, closes the dialog and reports the click to
            // the server.
            _promoButton.onClick.Invoke();
            Assert.Equal(new[] { "market://details?id=com.example.game7" }, Application.OpenedURLs);
            Assert.Null(Main.Instance.DialogStateManager.CurrentState);
            Assert.True(Until(() => Server.Requests.Any(r => r.Contains("promo=7&action=click"))));
        }

        [Fact]
        public void WithoutServerTheSessionIsInvalidAndTheQueuedAdRequestFails()
        {
            // Port 0 lets the system pick a free port, and the client is pointed at it through the
            // server setting before start.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Environment.SetEnvironmentVariable(ServerSetting, "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            TestApp.Start();
            AdData ad = null;
            bool? hasAd = null;
            // While the session request waits for an answer, an ad request is queued; then the
            // server goes away without answering.
            while (SpinWait.SpinUntil(listener.Pending, 5000))
            {
                // Leaving the using block closes the connection, so each call, the session one
                // included when the loop breaks, ends with no reply.
                using (TcpClient call = listener.AcceptTcpClient())
                {
                    if (new StreamReader(call.GetStream()).ReadLine().StartsWith("GET /session?"))
                    {
                        // The ad request is made while the session is still pending, so its
                        // callback must not have run yet.
                        DalmelorLib.RequestAd((data, ok) => { ad = data; hasAd = ok; }, DalmelorAdType.MoreBannerRectangle);
                        Assert.Null(hasAd);
                        break;
                    }
                }
            }
            listener.Stop();
            // The callback comes once the session has failed, with no ad and the connection error.
            Assert.True(SpinWait.SpinUntil(() => hasAd.HasValue, 5000));
            Assert.False(hasAd.Value);
            Assert.Equal("Cannot connect to ad dalmelor", ad.Error);
            Assert.False(DalmelorLib.IsValidSessionId);
            Assert.False(DalmelorLib.IsSessionReady);
        }

        [Fact]
        public void CachedPromosSurviveARestart()
        {
            AddPromo(7, AdServer.Png(1040, 630));
            TestApp.Start();
            Assert.True(Until(() => Cached(7)));

            // With the server's promos gone, only the cache can supply promo 7 after the restart.
            Server.Promos.Clear();
            TestApp.Restart();
            // Two promo requests mean the restarted app has asked the empty server too.
            Assert.True(Until(() => Server.Requests.Count(r => r.StartsWith("/promo?")) >= 2));
            PromoResult promo = DalmelorPromoLib.GetReadyPromoResults().Single();
            Assert.Equal(7, promo.id);
            // The landscape bytes equal the original image, so the cache kept the file's contents.
            Assert.Equal(AdServer.Png(1040, 630), promo.landscapeImageBytes);
        }

        [Fact]
        public void PromoWithAMissingImageIsDroppedAndOneWithABrokenImageInvalidated()
        {
            // Promo 8 has no landscape image, and promo 9 has three bytes that are not an image.
            AddPromo(8, null);
            AddPromo(9, new byte[] { 1, 2, 3 });
            StartWithDialog();
            Assert.True(Until(() => Cached(9)));
            // Promo 9 counts as ready at first; only promo 8 is left out and has no files.
            Assert.Equal(9, DalmelorPromoLib.GetReadyPromoResults().Single().id);
            Assert.False(File.Exists(CacheFile("8-grid.png")));
            Assert.True(File.Exists(CacheFile("9-landscape.png")));

            Main.Instance.GameStateManager.FireAction(GameAction.Grid);
            Host.RunFrames(5);
            // Once the dialog has opened with promo 9, both of its image files are gone.
            Assert.False(File.Exists(CacheFile("9-landscape.png")) || File.Exists(CacheFile("9-grid.png")));
        }

        [Fact]
        public void WithoutPromosTheDialogOffersTheHomepage()
        {
            // No promos are added, so the dialog has nothing to page through.
            StartWithDialog();
            Main.Instance.GameStateManager.FireAction(GameAction.Grid);
            Host.RunFrames(5);
            Assert.True(_homepage.activeInHierarchy);

            // The promo button then opens the studio homepage instead of a market page.
            _promoButton.onClick.Invoke();
            Assert.Equal(new[] { "http://www.studio-home.example" }, Application.OpenedURLs);
        }


        /// <summary>
        /// Whether the promo is ready and saved in the promo cache.
        /// </summary>
        private static bool Cached(long id)
        {
            string cache = CacheFile("promoscache.dat");
            // The id is matched with its trailing comma, so id 7 finds "id":7, but not "id":70,; a
            // promo ready only in memory fails the file check.
            return DalmelorPromoLib.GetReadyPromoResults().Any(p => p.id == id) && File.Exists(cache) && File.ReadAllText(cache).Contains("\"id\":" + id + ",");
        }

        private static string CacheFile(string name)
        {
            // Cache files live under persistentDataPath/dalmelor; for example, 7-grid.png holds
            // promo 7's grid image.
            return Path.Combine(Application.persistentDataPath, "dalmelor", name);
        }

        private void AddPromo(long id, byte[] landscapeImage)
        {
            // The market id is com.example.game plus the id (com.example.game7 for promo 7), which
            // the click test expects in its market URL; the grid image is always a 256 by 256 PNG.
            Server.Promos.Add(new AdServer.Promo
            {
                Id = id, MarketId = "com.example.game" + id, GridImage = AdServer.Png(256, 256), LandscapeImage = landscapeImage,
                LandscapeButton = "{\"rect\":[700,500,300,100],\"textColor\":\"fff\",\"buttonColor1\":\"393\"}",
            });
        }

        private void StartWithDialog()
        {
            // Registers BuildDialog for the CrossPromoDialog scene, so the game finds the dialog
            // when it opens it.
            TestApp.Start(("CrossPromoDialog", BuildDialog));
        }

        /// <summary>
        /// The dialog's scene: per orientation a root with the overlay, the page mask, the texts,
        /// the loading and homepage panels and the buttons the controller is given.
        /// </summary>
        private void BuildDialog()
        {
            var dialog = TestApp.Add<DalmelorCrossPromoDialogController>(null, "CrossPromoDialog");
            T Set<T>(string field, T value)
            {
                // Assigns private fields by name; a misspelt name makes GetField return null and
                // SetValue throw a NullReferenceException. Set returns the value so that parts can
                // be placed under it.
                typeof(DalmelorCrossPromoDialogController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, value);
                return value;
            }
            // Field names are built per side, for example ButtonLandscapeArrowLeftClick and
            // OverlayPortrait.
            foreach (var side in new[] { "Landscape", "Portrait" })
            {
                var root = Set(side + "Root", TestApp.Add<Image>(dialog.transform, side + "Root").gameObject);
                Set("Overlay" + side, TestApp.Add<AtlasImage>(root.transform, "Overlay").gameObject);
                var pages = Set(side + "RectMask", TestApp.Add<RectMask2D>(root.transform, "Pages"));
                Set("TitleText" + side, TestApp.Add<Text>(root.transform, "Title"));
                Set("LoadingBackground" + side, TestApp.Add<Image>(root.transform, "Loading").gameObject);
                Set("TextLoading" + side, TestApp.Add<Text>(root.transform, "LoadingText"));
                var homepage = Set("HomepagePanel" + side, TestApp.Add<Image>(root.transform, "Homepage").gameObject);
                Set("HomepageText" + side, TestApp.Add<Text>(homepage.transform, "Text"));
                var promo = Set("ButtonAdClick" + side, TestApp.Button<Button>(root.transform, "Promo"));
                Set("Button" + side + "ArrowLeftClick", TestApp.Button<Button>(root.transform, "Left"));
                Set("Button" + side + "ArrowRightClick", TestApp.Button<Button>(root.transform, "Right"));
                Set("ButtonClose" + side, TestApp.Button<Button>(root.transform, "Close"));
                // Only the landscape parts are kept, since the tests check that side alone.
                if (side == "Landscape")
                {
                    _promoButton = promo;
                    _promoPages = pages.transform;
                    _homepage = homepage;
                }
            }
        }
    }
}
