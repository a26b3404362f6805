/*
 * Shared BackendAdProviderInfo objects, one for each interstitial network on Google Play, each
 * holding the id string given for that network; each is created once, before its class is first
 * used.
 */
namespace Salad.Advertising
{
    /// <summary>
    /// The backend's interstitial networks, per store.
    /// </summary>
    public static class BackendInterstitialAdProvidersList
    {
        public static class AndroidGooglePlay
        {
            public static readonly BackendAdProviderInfo IronSource = new BackendAdProviderInfo("IronSource");
            public static readonly BackendAdProviderInfo Leadbolt = new BackendAdProviderInfo("Leadbolt");
            public static readonly BackendAdProviderInfo Vungle = new BackendAdProviderInfo("Vungle");
        }
    }
}
