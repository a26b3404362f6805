/*
 * An interstitial endpoint whose init message carries the SDK key it is given.
 */
namespace LORVIVIO.Advertising
{
	public class LeadboltEndpoint : InterstitialEndpoint
	{
        public LeadboltEndpoint() : base("LeadboltEndpoint")
        {
        }

		public override void InitSDK(string key)
		{
			SendMessage(INIT, key);
		}
	}
}
