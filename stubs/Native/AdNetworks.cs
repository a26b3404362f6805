// Stand-in for the ad networks' SDKs on the phone's native side (IronSource, Vungle, Leadbolt),
// which the game's ad endpoints reach. A load fills ("avail") unless a run or test has left that
// network without ads ("fail"); a shown ad closes at once ("end"). Every request is kept, in
// order, for a run or test to read. Written from the game's calls only.
using System.Collections.Generic;

namespace Native
{
    public class AdNetworksModule : NativeModule
    {
        /// <summary>
        /// Each request as it came: the endpoint, the action ("init", "loadAd", "showAd") and its
        /// data (key or placement).
        /// </summary>
        public readonly List<(string Endpoint, string Action, string Data)> Requests = new List<(string, string, string)>();

        /// <summary>
        /// The networks, by endpoint name, that have no ad to give. Their servers' state, so it
        /// outlasts a new start of the app.
        /// </summary>
        public static readonly HashSet<string> Unfilled = new HashSet<string>();

        public override IEnumerable<string> Endpoints
        {
            get { return new[] { "IronSourceEndpoint", "VungleEndpoint", "LeadboltEndpoint" }; }
        }

        public override void OnMessage(string endpoint, string action, string data)
        {
            Requests.Add((endpoint, action, data));
            if (action == "loadAd")
            {
                Answer(endpoint, Unfilled.Contains(endpoint) ? "fail" : "avail", null);
            }
            else if (action == "showAd")
            {
                Answer(endpoint, "end", null);
            }
        }
    }
}
