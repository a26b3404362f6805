/*
 * Adapts the IronSource endpoint to AdProvider. LoadAd and ShowAd store their task and send the
 * placement to the endpoint. The endpoint's ready, not-ready and closed callbacks later finish and
 * clear the stored task. Each provider holds one pending load and one pending show, and a new call
 * replaces the stored task without finishing the old one. The video and interstitial subclasses
 * only pass their arguments to this constructor.
 */
using Salad;
using Salad.Advertising;

namespace Salad.Advertising.IronSource
{
    public class IronSourceAdProvider : AdProvider
    {
        string _placement;
        SaladTask _loadTask;
        SaladTask _playTask;
        private LORVIVIO.Advertising.IronSourceEndpoint IronSourceEndpoint;

        /// <summary>
        /// Handlers are attached once here, so every provider built on the same endpoint receives
        /// each reply, whatever placement it asked for.
        /// </summary>
        public IronSourceAdProvider(LORVIVIO.Advertising.IronSourceEndpoint ironSourceEndpoint, string placement) : base(BackendInterstitialAdProvidersList.AndroidGooglePlay.IronSource)
        {
            _placement = placement;
            IronSourceEndpoint = ironSourceEndpoint;
            IronSourceEndpoint.AdReady += AdReady;
            IronSourceEndpoint.AdNotReady += AdNotReady;
            IronSourceEndpoint.AdClosed += AdEnded;
        }

        public override string ToString()
        {
            return "IronSource " + _placement;
        }
        
        public override void LoadAd(SaladTask loadVideoTask)
        {
            Logger.Log(this, "LoadAd");
            // The task is stored before the request is sent, so a reply that arrives straight away
            // still finds it.
            _loadTask = loadVideoTask;
            IronSourceEndpoint.LoadAd(_placement);
        }
        public override void ShowAd(ShowAdTask playVideoTask)
        {
            Logger.Log(this, "ShowAd");
            _playTask = playVideoTask;
            IronSourceEndpoint.ShowAd(_placement);
        }
        
        /// <summary>
        /// A closed ad always counts as success, so the show task finishes with true; without a
        /// stored task, the call only logs.
        /// </summary>
        public void AdEnded()
        {
            Logger.Log(this, "AdEnded");

            if (_playTask != null)
                _playTask.Finish(true);
            _playTask = null;
        }

        /// <summary>
        /// Clears the load task after finishing it, so a second ready reply does nothing.
        /// </summary>
        public void AdReady()
        {
            Logger.Log(this, "AdReady");
            if (_loadTask != null)
                _loadTask.Finish(true);
            _loadTask = null;
        }

        /// <summary>
        /// Finishes with false. Because SaladTask.Finish ignores repeat calls, a reply that comes
        /// after a LoadAdTask has already timed out changes nothing.
        /// </summary>
        public void AdNotReady()
        {
            Logger.Log(this, "AdNotReady");
            if (_loadTask != null)
                _loadTask.Finish(false);
            _loadTask = null;
        }
    }
    public class IronSourceVideoAdProvider : IronSourceAdProvider
    {
        public IronSourceVideoAdProvider(LORVIVIO.Advertising.IronSourceEndpoint ironSourceEndpoint, string placement) : base(ironSourceEndpoint, placement)
        {

        }
    }
    public class IronSourceInterstitialAdProvider : IronSourceAdProvider
    {
        public IronSourceInterstitialAdProvider(LORVIVIO.Advertising.IronSourceEndpoint ironSourceEndpoint, string placement) : base(ironSourceEndpoint, placement)
        {

        }
    }
  
}
