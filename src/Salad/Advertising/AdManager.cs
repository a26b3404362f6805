using System.Collections.Generic;
using Advertising.Backgammon;
using Dalmelor.Mediation;
using LORVIVIO.Advertising;
using Salad.Advertising.IronSource;
using Salad.Advertising.Leadbolt;
using Salad.Advertising.Vungle;

namespace Salad.Advertising
{
    /// <summary>
    /// Sets up the game's ads: the networks' endpoints and providers, registered with the zones,
    /// and one selector per kind of ad that follows the debug dialog's selection, else the
    /// backend's mediation order.
    /// </summary>
    public class AdManager
    {
        private const string IronSourceAppKey = "backgammon-ironsource";
        private const string VungleAppId = "backgammon-vungle";
        private const string LeadboltApiKey = "backgammon-leadbolt";

        private DebugProviderSelector _interstitialSelector;
        private DebugProviderSelector _videoSelector;
        private DebugProviderSelector _nativeSelector;

        public static AdManager Instance { get; } = new AdManager();

        public InterstitialAdController InterstitialAdController
        {
            get { return InterstitialAdController.Instance; }
        }

        /// <summary>
        /// The providers of each kind of ad, in the order their zones hold them.
        /// </summary>
        public Dictionary<AdType, List<AdProvider>> Providers { get; private set; }

        /// <summary>
        /// Starts analytics and the networks and builds the zones afresh, as at a start of the app.
        /// </summary>
        public void Initialize()
        {
            SaladAnalytics.Initialize();
            InterstitialAdController.Reset();
            VideoAdController.Reset();
            NativeAdController.Reset();
            DebugProviderSelector.Providers.Clear();
            DebugProviderSelector.SelectedProviders.Clear();

            var ironSource = new IronSourceEndpoint();
            var vungle = new VungleEndpoint();
            var leadbolt = new LeadboltEndpoint();
            ironSource.InitSDK(IronSourceAppKey);
            vungle.InitSDK(VungleAppId);
            leadbolt.InitSDK(LeadboltApiKey);

            var interstitial = InterstitialAdZone.EndRoundName;
            var video = VideoAdZone.EndRoundName;
            Providers = new Dictionary<AdType, List<AdProvider>>
            {
                { AdType.Interstiatial, new List<AdProvider> { new IronSourceInterstitialAdProvider(ironSource, interstitial), new VungleInterstitialAdProvider(vungle, interstitial), new LeadboltInterstitialAdProvider(leadbolt, interstitial) } },
                { AdType.Video, new List<AdProvider> { new IronSourceVideoAdProvider(ironSource, video), new VungleVideoAdProvider(vungle, video), new LeadboltVideoAdProvider(leadbolt, video) } },
                { AdType.Native, new List<AdProvider>() }
            };
            Providers[AdType.Interstiatial].ForEach(p => InterstitialAdController.RegisterInterstitialAdProvider(InterstitialAdZone.EndRound, p));
            Providers[AdType.Video].ForEach(p => VideoAdController.Instance.RegisterVideoAdProvider(VideoAdZone.EndRound, p));

            InterstitialAdController.ProviderSelector = _interstitialSelector = new DebugProviderSelector();
            VideoAdController.Instance.ProviderSelector = _videoSelector = new DebugProviderSelector();
            NativeAdController.Instance.ProviderSelector = _nativeSelector = new DebugProviderSelector();
        }

        public void Update(float gameTime)
        {
            InterstitialAdController.Update(gameTime);
            VideoAdController.Instance.Update(gameTime);
            NativeAdController.Instance.Update(gameTime);
        }

        /// <summary>
        /// The backend's order for each kind of ad, from Dalmelor; the zones load again by it.
        /// </summary>
        public void OnAdMediationLoaded(AdMediationConfig config)
        {
            _interstitialSelector.UpdateMediationProviderSelector(config.interstitial);
            _videoSelector.UpdateMediationProviderSelector(config.video);
            _nativeSelector.UpdateMediationProviderSelector(config.native);
            ReloadZones();
        }

        public void ReloadZones()
        {
            InterstitialAdController.ReloadZones();
            VideoAdController.Instance.ReloadZones();
            NativeAdController.Instance.ReloadZones();
        }
    }
}
