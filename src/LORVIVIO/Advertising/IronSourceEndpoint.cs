/*
 * An interstitial endpoint that sends the SDK key as the data of its init message.
 */
namespace LORVIVIO.Advertising
{
    public class IronSourceEndpoint : InterstitialEndpoint
    {
        public IronSourceEndpoint() : base("IronSourceEndpoint")
        {
        }

        public override void InitSDK(string key)
        {
            SendMessage(INIT, key);
        }
    }
}
