using System;

namespace Dalmelor.Mediation
{
    [Serializable]
    public class AdMediationProviderMetaData
    {
        /// <summary>
        /// The network's id, matched without regard to case against the game's providers.
        /// </summary>
        public string ProviderId;
    }
}
