/*
 * An interstitial endpoint named "VungleEndpoint"; InitSDK passes the key to it as an INIT
 * message.
 */
namespace LORVIVIO.Advertising
{
    /// <summary>
    /// Endpoint for VungleEndpoint messages.
    /// </summary>
    public class VungleEndpoint : InterstitialEndpoint
    {
        public VungleEndpoint() : base("VungleEndpoint")
        {
        }

        public override void InitSDK(string key)
        {
            SendMessage(INIT, key);
        }
    }
}
