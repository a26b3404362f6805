using System.Collections.Generic;

namespace Salad.Advertising
{
    public interface IProviderSelector
    {
        /// <summary>
        /// The provider a zone loads from next, after current (null: none loaded yet); null when
        /// none is to be used now.
        /// </summary>
        AdProvider SelectNext(List<AdProvider> providers, AdProvider current);
    }
}
