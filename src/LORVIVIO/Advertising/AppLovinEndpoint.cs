/*
 * An interstitial endpoint whose init message carries no data; the key passed in is ignored.
 */
namespace LORVIVIO.Advertising
{
    public class AppLovinEndpoint : InterstitialEndpoint
    {
        public AppLovinEndpoint() : base("AppLovinEndpoint")
        {
        }

        public override void InitSDK(string key)
        {
            SendMessage(INIT, null);
        }
    }
}
