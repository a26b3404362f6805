/*
 * One ad network entry of a mediation group, with its metadata.
 */
using System;

namespace Dalmelor.Mediation
{
    [Serializable]
    public class AdMediationProvider
    {
        public AdMediationProviderMetaData AdMediationProviderMetaData;
    }
}
