/*
 * Cycles through the list in order and wraps from the last provider to the first. A null current
 * gives the first provider, and an empty list gives null.
 */
using System.Collections.Generic;

namespace Salad.Advertising{
	public class CyclingProviderSelector : IProviderSelector{
		public AdProvider SelectNext(List<AdProvider> providers, AdProvider current){
			if (providers.Count > 0){
				if (current == null){
					current = providers[0];
				}
				else{
					// A current not in the list gives -1 + 1 = 0, so the first provider is
					// returned.
					int foundProviderIndex = providers.IndexOf(current) + 1;

					if (foundProviderIndex >= providers.Count){
						foundProviderIndex = 0;
					}

					current = providers[foundProviderIndex];
				}
				return current;
			}
			else{
				return null;
			}
		}
	}
}
