/*
 * Adapts the Leadbolt endpoint to AdProvider. A load or show call keeps its task and sends the
 * placement on. The endpoint callbacks then finish that task and drop it: ready gives true,
 * not-ready gives false, and closed finishes the show task with true. Only the latest load and
 * show tasks are kept. The two subclasses add no behaviour.
 */
using Salad;
using Salad.Advertising;

namespace Salad.Advertising.Leadbolt
{
    public class LeadboltAdProvider : AdProvider
    {
        string _placement;
        SaladTask _loadTask;
        SaladTask _playTask;
        private LORVIVIO.Advertising.LeadboltEndpoint LeadboltEndpoint;

        /// <summary>
        /// Handlers are subscribed once per provider, so providers sharing an endpoint all react to
        /// each of its replies.
        /// </summary>
        public LeadboltAdProvider(LORVIVIO.Advertising.LeadboltEndpoint leadboltEndpoint, string placement) : base(BackendInterstitialAdProvidersList.AndroidGooglePlay.Leadbolt)
        {
            _placement = placement;

    

            LeadboltEndpoint = leadboltEndpoint;
            LeadboltEndpoint.AdReady += AdReady;
            LeadboltEndpoint.AdNotReady += AdNotReady;
            LeadboltEndpoint.AdClosed += AdEnded;
        }

        public override string ToString()
        {
            return "LeadBolt " + _placement;
        }

        public override void LoadAd(SaladTask loadVideoTask)
        {
            Logger.Log(this, "LoadAd");
            // The task is kept before sending, so an immediate reply can still finish it.
            _loadTask = loadVideoTask;
            LeadboltEndpoint.LoadAd(_placement);
        }
        public override void ShowAd(ShowAdTask playVideoTask)
        {
            Logger.Log(this, "ShowAd");
            _playTask = playVideoTask;
            LeadboltEndpoint.ShowAd(_placement);
        }

        /// <summary>
        /// A close finishes the show task with true, so onFinish and the later Close both receive
        /// true.
        /// </summary>
        public void AdEnded()
        {
            Logger.Log(this, "AdEnded");

            if (_playTask != null)
                _playTask.Finish(true);
            _playTask = null;
        }

        /// <summary>
        /// The stored task is cleared after finishing, so later ready replies only log.
        /// </summary>
        public void AdReady()
        {
            Logger.Log(this, "AdReady");
            if (_loadTask != null)
                _loadTask.Finish(true);
            _loadTask = null;
        }

        /// <summary>
        /// Finish ignores calls after the first, so a failure reported after a timeout leaves the
        /// earlier false result in place.
        /// </summary>
        public void AdNotReady()
        {
            Logger.Log(this, "AdNotReady");
            if (_loadTask != null)
                _loadTask.Finish(false);
            _loadTask = null;
        }
    }
    public class LeadboltVideoAdProvider : LeadboltAdProvider
    {
        public LeadboltVideoAdProvider(LORVIVIO.Advertising.LeadboltEndpoint leadboltEndpoint, string placement) : base(leadboltEndpoint, placement)
        {
        }
    }
    public class LeadboltInterstitialAdProvider : LeadboltAdProvider
    {
        public LeadboltInterstitialAdProvider(LORVIVIO.Advertising.LeadboltEndpoint leadboltEndpoint, string placement) : base(leadboltEndpoint, placement)
        {

        }
    }
   
}
