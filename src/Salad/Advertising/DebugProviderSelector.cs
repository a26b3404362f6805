/*
 * A provider selector for testing. Every provider list it is asked about is merged into a static
 * catalogue. While the static selection is non-empty, it cycles through those selected providers
 * that the current zone offers; otherwise it defers to the backend mediation order. Both lists are
 * static, so every instance shares them and they survive a controller Reset.
 */
using System.Collections.Generic;
using Salad;
using Salad.Advertising;
using Dalmelor.Mediation;

namespace Salad.Advertising
{
    public class DebugProviderSelector : IProviderSelector
    {
        public static List<AdProvider> Providers { get; private set; } = new List<AdProvider>();
        public static List<AdProvider> SelectedProviders { get; private set; } = new List<AdProvider>();
        public static bool IsProviderSelected { get { return SelectedProviders.Count > 0; } }

        /// <summary>
        /// Starts with a null order until UpdateMediationProviderSelector supplies one.
        /// </summary>
        BackendMediationProviderSelector _backendMediationProviderSelector = new BackendMediationProviderSelector(null);
        CyclingProviderSelector _cyclingProviderSelector = new CyclingProviderSelector();

        /// <summary>
        /// Only the backend selector is replaced; the cycling selector and both static lists stay
        /// as they are.
        /// </summary>
        public void UpdateMediationProviderSelector(AdMediationGroup nullableBackendMediationOrder)
        {
            _backendMediationProviderSelector = new BackendMediationProviderSelector(nullableBackendMediationOrder);
        }

        public AdProvider SelectNext(List<AdProvider> providers, AdProvider current)
        {
            // Providers already known are skipped, so the catalogue keeps the order in which they
            // were first seen.
            foreach (var provider in providers)
            {
                if (!Providers.Contains(provider))
                    Providers.Add(provider);
            }
            if (IsProviderSelected)
            {
                Logger.Log(this, "ProviderSelected: " + current);
                // If no selected provider belongs to this zone, the cycling selector receives an
                // empty list.
                return _cyclingProviderSelector.SelectNext(GetSelectedProvidersForCurrentZone(providers), current);
            }
            else
            {
                Logger.Log(this, "ProviderNotSelected: " + current);
                return _backendMediationProviderSelector.SelectNext(providers, current);
            }
        }

        /// <summary>
        /// The result follows the order of SelectedProviders, not the zone's order: selection [B,
        /// A] with zone [A, B, C] gives [B, A].
        /// </summary>
        List<AdProvider> GetSelectedProvidersForCurrentZone(List<AdProvider> zoneProviders)
        {
            var newproviders = new List<AdProvider>();
            foreach (var selectedProvider in SelectedProviders)
            {
                if (zoneProviders.Contains(selectedProvider))
                {
                    newproviders.Add(selectedProvider);
                }
            }
            return newproviders;
        }
    }
}
