/*
 * Lazily created singleton that keeps video ad zones by id and plays at most one video at a time.
 * Zones take providers from this controller's ProviderSelector, which a new mediation config
 * replaces before every zone is invalidated. While a play task is held, Update only waits for it
 * to finish, then closes it, clears it and raises OnVideoEnd. With no task held, Update ticks
 * every zone instead.
 */
using System;
using System.Collections.Generic;
using Salad.Advertising;
using Dalmelor.Mediation;

namespace Salad.Advertising
{
    public class VideoAdController
    {
        private static VideoAdController _instance;
        public static VideoAdController Instance { get { return _instance ?? (_instance = new VideoAdController()); } }

        /// <summary>
        /// Drops the instance and its zones, as a new start of the app does.
        /// </summary>
        public static void Reset()
        {
            _instance = null;
        }

        /// <summary>
        /// Null until set; each zone reads it through the singleton, so one assignment reaches all
        /// zones.
        /// </summary>
        public IProviderSelector ProviderSelector { get; set; }

        /// <summary>
        /// Set by PlayVideo and cleared only by the Update that finds it finished; ShowingVideoAd
        /// reports it.
        /// </summary>
        private ShowAdTask _playVideoTask = null;

        /// <summary>
        /// A zone is created on first registration for its id; this class never removes one.
        /// </summary>
        private readonly Dictionary<int, VideoAdZone> _videoAdZones = new Dictionary<int, VideoAdZone>();

        public event EventHandler OnVideoStart;
        public event EventHandler OnVideoEnd;

        public bool ShowingVideoAd
        {
            get { return _playVideoTask != null; }
        }

        public Dictionary<int, VideoAdZone> DebugVideoAdZones()
        {
            return null;

        }
        /// <summary>
        /// Repeated calls with one id go to the same zone.
        /// </summary>
        public void RegisterVideoAdProvider(int videoAdZoneId, AdProvider provider)
        {
            if (!_videoAdZones.ContainsKey(videoAdZoneId))
            {
                _videoAdZones[videoAdZoneId] = new VideoAdZone();
            }
            _videoAdZones[videoAdZoneId].RegisterProvider(provider);
       
        }

        
        /// <summary>
        /// Replaces whatever selector was set, a debug one included, and then invalidates every
        /// zone.
        /// </summary>
        public void OnNewAdMediationConfigRecieved(AdMediationGroup backendMediationOrder)
        {
            ProviderSelector = new BackendMediationProviderSelector(backendMediationOrder);
            ReloadZones();
        }

        public void ReloadZones()
        {
            foreach (var videoAdZone in _videoAdZones.Values)
            {
                videoAdZone.InvalidateAndReloadVideos();
            }
        }

        /// <summary>
        /// Zones are not ticked while a video plays, nor on the call that closes it.
        /// </summary>
        public void Update(float gameTime)
        {
            if (_playVideoTask != null)
            {
                if (_playVideoTask.Finished)
                {
                    Logger.Log(this, "finished with " + _playVideoTask.Result);
                    // Close hands the task result to onClose, after onFinish already ran when the
                    // provider finished the task.
                    _playVideoTask.Close();
                    _playVideoTask = null;
                    if (OnVideoEnd != null) OnVideoEnd(this, EventArgs.Empty);

                }
            }
            else
            {
                foreach (var videoAdZone in _videoAdZones.Values)
                {
                    videoAdZone.Update(gameTime);
                }
            }

        }

        /// <summary>
        /// Returns false for an unknown id, and for every zone while any video is playing.
        /// </summary>
        public bool IsVideoAvailable(int videoAdZoneId)
        {
            if (_playVideoTask != null || !_videoAdZones.ContainsKey(videoAdZoneId))
            {
                return false;
            }
            else
            {
                return _videoAdZones[videoAdZoneId].VideoAvailable;
            }
        }

        public void PlayVideo(int videoAdZoneId, System.Action<bool> onFinish = null, System.Action<bool> onClose = null)
        {
            if (IsVideoAvailable(videoAdZoneId))
            {
                // Raised before the task is stored, so ShowingVideoAd is still false inside its
                // handlers.
                if (OnVideoStart != null) OnVideoStart(this, EventArgs.Empty);

                _playVideoTask = new ShowAdTask(onFinish, onClose);
                _videoAdZones[videoAdZoneId].PlayVideo(_playVideoTask);
            }
        }

        /// <summary>
        /// Thin AdZone subclass whose methods only rename the base members.
        /// </summary>
        public class VideoAdZone : AdZone
        {
            public bool VideoAvailable { get { return AdAvailable; } }

            public override IProviderSelector ProviderSelector
            {
                // Read through Instance, so after Reset an old zone sees the new controller's
                // selector.
                get { return VideoAdController.Instance.ProviderSelector; }
            }

            public void InvalidateAndReloadVideos()
            {
                Invalidate();
            }

            public void PlayVideo(ShowAdTask playVideoTask)
            {
                Show(playVideoTask);
            }
        }
    }
}
