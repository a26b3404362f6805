/*
 * Lazily created singleton that keeps interstitial zones by id. Each zone asks this controller's
 * ProviderSelector for providers. Update runs in one of two modes. While a show task is held, it
 * only waits for the task to finish, then closes it, clears it and raises OnInterstitialEnd.
 * Otherwise it ticks every zone. At most one interstitial shows at a time, because availability
 * reads false while a task is held. A new mediation config replaces the selector and invalidates
 * every zone.
 */
using System;
using System.Collections.Generic;
using Salad.Advertising;
using Salad.Advertising.IronSource;
using Salad.Advertising.Vungle;
using Dalmelor.Mediation;

namespace Salad.Advertising
{
    public class InterstitialAdController
    {
        private static InterstitialAdController _instance;
        public static InterstitialAdController Instance { get { return _instance ?? (_instance = new InterstitialAdController()); } }

        /// <summary>
        /// Drops the instance and its zones, as a new start of the app does.
        /// </summary>
        public static void Reset()
        {
            _instance = null;
        }
        /// <summary>
        /// Null until a config arrives or a caller assigns it; zones read it through the singleton
        /// each time, so an assignment reaches every zone at once.
        /// </summary>
        public IProviderSelector ProviderSelector;

        /// <summary>
        /// Set by ShowInterstitial and cleared only by the Update that sees it finished;
        /// ShowingInterstitialAd reports this field.
        /// </summary>
        private ShowAdTask _showInterstitialTask = null;

        /// <summary>
        /// A zone is created the first time a provider is registered under its id; this class only
        /// adds zones and never removes them.
        /// </summary>
        private readonly Dictionary<int, InterstitialAdZone> _interstitialAdZones = new Dictionary<int, InterstitialAdZone>();

        public event EventHandler OnInterstitialStart;
        public event EventHandler OnInterstitialEnd;

        public bool ShowingInterstitialAd
        {
            get { return _showInterstitialTask != null; }
        }

        public Dictionary<int, InterstitialAdZone> DebugInterstitialAdZones()
        {
            return null;

        }
        /// <summary>
        /// Repeated calls with one id all go to the same zone.
        /// </summary>
        public void RegisterInterstitialAdProvider(int interstitialAdZoneId, AdProvider provider)
        {
            if (!_interstitialAdZones.ContainsKey(interstitialAdZoneId))
            {
                _interstitialAdZones[interstitialAdZoneId] = new InterstitialAdZone();
            }
            _interstitialAdZones[interstitialAdZoneId].RegisterProvider(provider);
        }

        /// <summary>
        /// Replaces any selector set before, a debug selector included, and then invalidates every
        /// zone.
        /// </summary>
        public void OnNewAdMediationConfigRecieved(AdMediationGroup backendMediationOrder)
        {
            ProviderSelector = new BackendMediationProviderSelector(backendMediationOrder);
            ReloadZones();
        }

        public void ReloadZones()
        {
            foreach (var interstitialAdZone in _interstitialAdZones.Values)
            {
                interstitialAdZone.InvalidateAndReloadInterstitials();
            }
        }

        /// <summary>
        /// The Update that closes a finished task does not tick zones; ticking resumes on the next
        /// call.
        /// </summary>
        public void Update(float gameTime)
        {
            if (_showInterstitialTask != null)
            {
                if (_showInterstitialTask.Finished)
                {
                    Logger.Log(this, "finished with " + _showInterstitialTask.Result);
                    // Close runs onClose with the task result; onFinish already ran when the
                    // provider finished the task.
                    _showInterstitialTask.Close();
                    _showInterstitialTask = null;
                    if (OnInterstitialEnd != null) OnInterstitialEnd(this, EventArgs.Empty);
                }
            }
            else
            {
                foreach (var videoAdZone in _interstitialAdZones.Values)
                {
                    videoAdZone.Update(gameTime);
                }
            }
        }

        /// <summary>
        /// Returns false for an unknown id and while any interstitial is showing, even if this zone
        /// has an ad ready.
        /// </summary>
        public bool IsInterstitialAvailable(int interstitialAdZoneId)
        {
            if (_showInterstitialTask != null || !_interstitialAdZones.ContainsKey(interstitialAdZoneId))
            {
                return false;
            }
            return _interstitialAdZones[interstitialAdZoneId].InterstitialAvailable;
        }

        /// <summary>
        /// When no ad is available, nothing happens: no start event is raised and neither callback
        /// is ever called.
        /// </summary>
        public void ShowInterstitial(int interstitialAdZoneId, System.Action<bool> onFinish = null, System.Action<bool> onClose = null)
        {
            if (IsInterstitialAvailable(interstitialAdZoneId))
            {
                // The start event is raised before the task is stored, so ShowingInterstitialAd is
                // still false inside its handlers.
                if (OnInterstitialStart != null) OnInterstitialStart(this, EventArgs.Empty);
                _showInterstitialTask = new ShowAdTask(onFinish, onClose);
                 _interstitialAdZones[interstitialAdZoneId].ShowInterstitial(_showInterstitialTask);
            }
        }

        /// <summary>
        /// Thin AdZone subclass whose methods only rename the base members.
        /// </summary>
        public class InterstitialAdZone : AdZone
        {
            public bool InterstitialAvailable { get { return AdAvailable; } }

            public override IProviderSelector ProviderSelector
            {
                // Goes through Instance, which builds a new controller after Reset, so a zone kept
                // from before Reset reads the new controller's selector.
                get { return InterstitialAdController.Instance.ProviderSelector; }
            }

            public void InvalidateAndReloadInterstitials()
            {
                Invalidate();
            }

            public void ShowInterstitial(ShowAdTask showInterstitialTask)
            {
                Show(showInterstitialTask);
            }
        }
    }
}
