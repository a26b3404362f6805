/*
 * Wraps each Firebase Analytics call in a closure, packs it into a Message and hands it to the
 * SaladAnalyticsMessageEnqueuer owned by the instance. Initialize must run first: it creates a new
 * instance, publishes it as Instance and starts Firebase's dependency check, whose main-thread
 * continuation opens that instance's queue. The nested event groups keep a reference back to the
 * instance so their typed methods can reach the private LogEvent, which uses the same Send path as
 * user properties.
 */
using System;
using Firebase;
using Firebase.Analytics;
using Firebase.Extensions;

namespace Salad
{
    /// <summary>
    /// The game's analytics, logged to Firebase Analytics. Events wait in the message queue until
    /// Firebase is ready and then go out in the order they came.
    /// </summary>
    public class SaladAnalytics
    {
        /// <summary>
        /// Each instance has its own queue, so a second Initialize starts an empty one, and
        /// anything already queued stays with the earlier instance.
        /// </summary>
        private readonly SaladAnalyticsMessageEnqueuer _queue = new SaladAnalyticsMessageEnqueuer();

        private SaladAnalytics()
        {
            InterstitialAd = new InterstitialAdEvents(this);
            GridPromos = new GridPromoEvents(this);
        }

        /// <summary>
        /// Null until Initialize has run, so calls through Instance, such as
        /// DalmelorSaladEventLogger's, need Initialize first.
        /// </summary>
        public static SaladAnalytics Instance { get; private set; }

        public InterstitialAdEvents InterstitialAd { get; private set; }

        public GridPromoEvents GridPromos { get; private set; }

        /// <summary>
        /// A new instance, whose queue opens once Firebase's dependency check has passed.
        /// </summary>
        public static void Initialize()
        {
            // The continuation captures this local rather than reading Instance, so a finished
            // check opens the queue of the instance that started it, even if Initialize ran again
            // in the meantime.
            var analytics = Instance = new SaladAnalytics();
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(check =>
            {
                // With any status but Available, this callback does not open the queue.
                if (check.Result == DependencyStatus.Available)
                {
                    analytics._queue.OnAnalyticsInitialized();
                }
            });
        }

        public void SetUserProperty(string name, string value)
        {
            // The lambda captures name and value now; Firebase is called only when the queue
            // executes the message.
            Send(() => FirebaseAnalytics.SetUserProperty(name, value));
        }

        private void LogEvent(string name, params Parameter[] parameters)
        {
            Send(() => FirebaseAnalytics.LogEvent(name, parameters));
        }

        private void Send(Action call)
        {
            _queue.AddNewAnalyticsMessageAndTryExecuting(new Message(call));
        }

        private class Message : SaladAnalyticsMessageEnqueuer.AnalyticsMessageBase
        {
            private readonly Action _call;

            public Message(Action call)
            {
                _call = call;
            }

            public override void Execute()
            {
                _call();
            }
        }

        public class InterstitialAdEvents
        {
            private readonly SaladAnalytics _analytics;

            internal InterstitialAdEvents(SaladAnalytics analytics)
            {
                _analytics = analytics;
            }

            /// <summary>
            /// One step of an interstitial (LoadAd, AdLoaded, AdLoadFailed, ShowAd) on a network's
            /// endpoint.
            /// </summary>
            public void OnInterstitialEvent(string endpointName, string eventName)
            {
                // Example: endpoint "VungleEndpoint" with event "AdLoaded" logs the event
                // interstitial_AdLoaded with the parameter endpoint set to VungleEndpoint.
                _analytics.LogEvent("interstitial_" + eventName, new Parameter("endpoint", endpointName));
            }
        }

        public class GridPromoEvents
        {
            private readonly SaladAnalytics _analytics;

            internal GridPromoEvents(SaladAnalytics analytics)
            {
                _analytics = analytics;
            }

            public void LargeAdImpression(string marketId, long promoId)
            {
                _analytics.LogEvent("grid_large_ad_impression", new Parameter("market_id", marketId), new Parameter("promo_id", promoId));
            }

            public void LargeAdclick(string marketId, long promoId)
            {
                _analytics.LogEvent("grid_large_ad_click", new Parameter("market_id", marketId), new Parameter("promo_id", promoId));
            }

            public void LORVIVIOHomepageClick()
            {
                // With no parameters, params hands LogEvent an empty array.
                _analytics.LogEvent("grid_homepage_click");
            }
        }
    }
}
