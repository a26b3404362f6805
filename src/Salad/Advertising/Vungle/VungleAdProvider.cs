/*
 * Adapts the Vungle endpoint to AdProvider. It keeps one load task and one show task and finishes
 * them from the endpoint callbacks. Ready finishes the load task with true and not-ready with
 * false. Closing finishes the show task with false, and nothing is logged. The interstitial and
 * video subclasses only pass their arguments to this constructor.
 */
using Salad.Advertising;
using Salad.Advertising.Vungle;

namespace Salad.Advertising.Vungle
{
    public class VungleAdProvider : AdProvider
    {
        public LORVIVIO.Advertising.VungleEndpoint VungleEndpoint;
        public string PlacementId;

        public VungleAdProvider(LORVIVIO.Advertising.VungleEndpoint vungleEndPoint, string placementId) : base(BackendInterstitialAdProvidersList.AndroidGooglePlay.Vungle)
        {
            PlacementId = placementId;
            VungleEndpoint = vungleEndPoint;
            // Handlers are attached once, so every provider on the same endpoint receives each of
            // its replies.
            VungleEndpoint.AdReady += AdReady;
            VungleEndpoint.AdNotReady += AdNotReady;
            VungleEndpoint.AdClosed += AdEnded;
        }

        public override string ToString()
        {
            return "Vungle " + PlacementId;
        }


        /// <summary>
        /// Public, so other code can read or replace the pending load task between LoadAd and the
        /// reply.
        /// </summary>
        public SaladTask loadTask;
        public override void LoadAd(SaladTask loadAdTask)
        {
            // Replacing the task does not finish the previous one.
            loadTask = loadAdTask;
            VungleEndpoint.LoadAd(PlacementId);
        }

        public SaladTask showTask;

        public override void ShowAd(ShowAdTask showAdTask)
        {
            showTask = showAdTask;
            VungleEndpoint.ShowAd(PlacementId);
        }

        /// <summary>
        /// Clears the task after finishing it, so later ready replies do nothing.
        /// </summary>
        void AdReady()
        {
            if (loadTask != null)
                loadTask.Finish(true);
            loadTask = null;
        }

        public void AdNotReady()
        {
            if (loadTask != null)
                loadTask.Finish(false);
            loadTask = null;
        }


        /// <summary>
        /// Closing finishes with false, so onFinish and the later Close from the controller both
        /// receive false.
        /// </summary>
        void AdEnded()
        {
            if (showTask != null)
                showTask.Finish(false);
            showTask = null;
        }

    }

    public class VungleInterstitialAdProvider : VungleAdProvider
    {
        public VungleInterstitialAdProvider(LORVIVIO.Advertising.VungleEndpoint vungleEndPoint, string placementId) : base(vungleEndPoint, placementId)
        {
        }
    }
    public class VungleVideoAdProvider : VungleAdProvider
    {
        public VungleVideoAdProvider(LORVIVIO.Advertising.VungleEndpoint vungleEndPoint, string placementId) : base(vungleEndPoint, placementId)
        {
        }
    }
}
