/*
 * Lazily created singleton that keeps native ad zones by id and shows at most one native ad at a
 * time. Zones take providers from this controller's ProviderSelector, and a new mediation config
 * replaces the selector before every zone is invalidated. Update either waits on the active show
 * task, or, when none is held, ticks every zone. Once the task finishes, Update closes it, clears
 * it and raises OnNativeEnd. ShowNative does nothing unless IsNativeAvailable passes.
 */
using System;
using System.Collections.Generic;
using Salad.Advertising;
using Salad.Advertising.IronSource;
using Salad.Advertising.Leadbolt;
using Dalmelor.Mediation;

namespace Salad.Advertising
{
    public class NativeAdController
    {
        private static NativeAdController _instance;
        public static NativeAdController Instance { get { return _instance ?? (_instance = new NativeAdController()); } }

        /// <summary>
        /// Drops the instance and its zones, as a new start of the app does.
        /// </summary>
        public static void Reset()
        {
            _instance = null;
        }
        /// <summary>
        /// Null until a config arrives or a caller assigns it; zones read it through the singleton
        /// on every access.
        /// </summary>
        public IProviderSelector ProviderSelector;
        /// <summary>
        /// Held from ShowNative until the Update that sees it finished; while it is set, no zone is
        /// ticked and no other native ad can start.
        /// </summary>
        private ShowAdTask _showNativeTask = null;
        /// <summary>
        /// A zone is created on first registration for its id; this class never removes one.
        /// </summary>
        private readonly Dictionary<int, NativeAdZone> _nativeAdZones = new Dictionary<int, NativeAdZone>();

        public event EventHandler OnNativeStart;
        public event EventHandler OnNativeEnd;

        public bool ShowingNativeAd
        {
            get { return _showNativeTask != null; }
        }

        public Dictionary<int, NativeAdZone> DebugNativeAdZones()
        {
            return null;

        }
        /// <summary>
        /// Repeated calls for one id all reach the same zone.
        /// </summary>
        public void RegisterNativeAdProvider(int nativeAdZoneId, AdProvider provider)
        {
            if (!_nativeAdZones.ContainsKey(nativeAdZoneId))
            {
                _nativeAdZones[nativeAdZoneId] = new NativeAdZone();
            }
            _nativeAdZones[nativeAdZoneId].RegisterProvider(provider);

  
        }


        public void OnNewAdMediationConfigRecieved(AdMediationGroup backendMediationOrder)
        {
            ProviderSelector = new BackendMediationProviderSelector(backendMediationOrder);
            ReloadZones();
        }

        public void ReloadZones()
        {
            foreach (var nativeAdZone in _nativeAdZones.Values)
            {
                nativeAdZone.InvalidateAndReloadNatives();
            }
        }

        /// <summary>
        /// The call that closes a finished task skips the zones; they are ticked again from the
        /// next call.
        /// </summary>
        public void Update(float gameTime)
        {
            if (_showNativeTask != null)
            {
                if (_showNativeTask.Finished)
                {
                    Logger.Log(this, "finished with: " + _showNativeTask.Result);
                    // Close passes the stored result to onClose; onFinish ran earlier, when the
                    // provider finished the task.
                    _showNativeTask.Close();
                    _showNativeTask = null;

                    if (OnNativeEnd != null) OnNativeEnd(this, EventArgs.Empty);

                }
            }
            else
            {
                foreach (var nativeAdZone in _nativeAdZones.Values)
                {
                    nativeAdZone.Update(gameTime);
                }
            }
        }

        /// <summary>
        /// The checks short-circuit, so an unknown id never reaches the indexer.
        /// </summary>
        public bool IsNativeAvailable(int nativeAdZoneId)
        {
            if (!_nativeAdZones.ContainsKey(nativeAdZoneId) || _showNativeTask != null)
            {
                return false;
            }
            return _nativeAdZones[nativeAdZoneId].NativeAdAvailable;
        }

        public void ShowNative(int nativeAdZoneId, System.Action<bool> onFinish = null, System.Action<bool> onClose = null)
        {
            if (IsNativeAvailable(nativeAdZoneId))
            {
                // Raised before the task is stored, so ShowingNativeAd still reads false inside
                // the handlers.
                if (OnNativeStart != null) OnNativeStart(this, EventArgs.Empty);
                _showNativeTask = new ShowAdTask(onFinish, onClose);
                _nativeAdZones[nativeAdZoneId].ShowNative(_showNativeTask);
                return;
            }
        }

        /// <summary>
        /// Thin AdZone subclass whose methods only rename the base members.
        /// </summary>
        public class NativeAdZone : AdZone
        {
            public bool NativeAdAvailable { get { return AdAvailable; } }

            public override IProviderSelector ProviderSelector
            {
                // Read through Instance, which rebuilds the controller after Reset, so an old zone
                // sees the new controller's selector.
                get { return NativeAdController.Instance.ProviderSelector; }
            }

            public void InvalidateAndReloadNatives()
            {
                Invalidate();
            }

            public void ShowNative(ShowAdTask showNativeTask)
            {
                Show(showNativeTask);
            }
        }
    }
}
