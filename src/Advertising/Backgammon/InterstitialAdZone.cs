/*
 * Defines the one interstitial zone id and its label; AllZones returns a new array on each read.
 */
using Salad.Advertising;
namespace Advertising.Backgammon
{
    public static class InterstitialAdZone
    {
        public const int EndRound = 0;
        public const string EndRoundName = "EndRound";

        public static int[] AllZones
        {
            get { return new int[] { EndRound }; }
        }
    }
}
