/*
 * Sends init, load and show requests through the message endpoint under the endpoint's name, and
 * turns the incoming "avail", "fail" and "end" actions into the AdReady, AdNotReady and AdClosed
 * callbacks. Load and show requests are logged to analytics before they are sent. Ready and failed
 * replies are logged only when a callback is attached.
 */
using LORVIVIO.Messages;
using System;
using Salad;

namespace LORVIVIO.Advertising
{
    public class InterstitialEndpoint : LORVIVIOMessageEndpoint
    {
        public const string INIT = "init";
        public const string SHOW_AD = "showAd";
        public const string LOAD_AD = "loadAd";
        public const string AD_READY = "avail";
        public const string AD_NOT_READY = "fail";
        public const string AD_CLOSED = "end";

        /// <summary>
        /// These are multicast delegates, so every handler attached to one endpoint runs on each
        /// reply, whatever placement it asked for.
        /// </summary>
        public Action AdReady;
        public Action AdNotReady;
        public Action AdClosed;
        string Name;

        public InterstitialEndpoint(string name) : base(name)
        {
            Name = name;
        }

        /// <summary>
        /// Sends nothing here; each subclass decides whether the init message carries the key.
        /// </summary>
        public virtual void InitSDK(string key)
        {
        }

        public virtual void ShowAd(string placmentId)
        {
            SaladAnalytics.Instance.InterstitialAd.OnInterstitialEvent(Name, "ShowAd");
            SendMessage(SHOW_AD, placmentId);
        }

        public virtual void LoadAd(string placmentId)
        {
            SaladAnalytics.Instance.InterstitialAd.OnInterstitialEvent(Name, "LoadAd");
            SendMessage(LOAD_AD, placmentId);
        }

        /// <summary>
        /// Actions other than the three listed are ignored. A reply that arrives while its callback
        /// is null is dropped, and no analytics event is logged for it either.
        /// </summary>
        protected override void HandleMessage(string action, string data)
        {
            switch (action) {
            case AD_READY:
                if (AdReady != null) {
                    SaladAnalytics.Instance.InterstitialAd.OnInterstitialEvent(Name, "AdLoaded");
                    AdReady();
                }
                break;

            case AD_NOT_READY:
                if (AdNotReady != null) {
                    SaladAnalytics.Instance.InterstitialAd.OnInterstitialEvent(Name, "AdLoadFailed");
                    AdNotReady();
                }
                break;

            // Closing is passed on to the callback but is not logged to analytics.
            case AD_CLOSED:
                if (AdClosed != null) {
                    AdClosed();
                }
                break;
            }
        }
    }
}
