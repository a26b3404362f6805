using System;

namespace Dalmelor.Mediation
{
    /// <summary>
    /// The backend's ad mediation for a session: the order in which to try the ad networks, one
    /// group per kind of ad. A group the backend leaves out is null.
    /// </summary>
    [Serializable]
    public class AdMediationConfig
    {
        public AdMediationGroup interstitial;
        public AdMediationGroup video;
        public AdMediationGroup native;
    }
}
