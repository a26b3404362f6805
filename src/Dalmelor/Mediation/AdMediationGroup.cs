using System;
using System.Collections.Generic;

namespace Dalmelor.Mediation
{
    /// <summary>
    /// Ad networks in the order the backend wants them tried.
    /// </summary>
    [Serializable]
    public class AdMediationGroup
    {
        public List<AdMediationProvider> providers = new List<AdMediationProvider>();

        public int GetAdProviderCount()
        {
            return providers.Count;
        }

        public AdMediationProvider GetAdProvider(int index)
        {
            return providers[index];
        }
    }
}
