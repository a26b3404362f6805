/*
 * Picks the next ad provider from a mediation order supplied by the backend, which may be null. It
 * walks that order from just after the current provider and returns the first game provider whose
 * provider id matches, ignoring case. It wraps to the head of the order when nothing later
 * matches. With no order, it returns null for the first 30 seconds after construction and
 * afterwards defers to a cycling selector. The cycling selector also handles an empty order and an
 * order with no match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dalmelor.Mediation;

namespace Salad.Advertising{
	public static class Logger{
		public static void Log(object sender, string message){
			
		}
	}
	
	public class BackendMediationProviderSelector : IProviderSelector{
		
		/// <summary>
		/// Only the constructor sets this, so a null order stays null for the life of the selector.
		/// </summary>
		private AdMediationGroup _backendMediationOrder;
		private CyclingProviderSelector _fallbackProvider = new CyclingProviderSelector();

		/// <summary>
		/// Start of the 30-second wait for the backend order.
		/// </summary>
		private DateTime _creationTime = DateTime.Now;
		private const float _maxTimeToWaitForBackendToLoadInSeconds = 30f;
		/// <summary>
		/// Cleared on the first call that uses the backend order. That call ignores the caller's
		/// current provider and searches from the head of the order.
		/// </summary>
		private bool _isFirstPollUsingThisAdProvider = true;
		public BackendMediationProviderSelector(AdMediationGroup nullableBackendMediationOrder){
			_backendMediationOrder = nullableBackendMediationOrder;
		}
		
		
		public AdProvider SelectNext(List<AdProvider> providers, AdProvider current){
			// While no order exists and under 30 seconds have passed, no provider is chosen. At 30
			// seconds or later, the next branch uses the fallback.
			if (_backendMediationOrder == null && ((DateTime.Now - _creationTime).TotalSeconds < _maxTimeToWaitForBackendToLoadInSeconds)){
				return null;
			}
			else if (_backendMediationOrder == null || _backendMediationOrder.GetAdProviderCount() == 0){
				Log("BackendMediationProviderSelector: no mediation loaded, using fallback provider");
				return _fallbackProvider.SelectNext(providers, current);
			}
			else{
				if (_isFirstPollUsingThisAdProvider){
					current = null;
					_isFirstPollUsingThisAdProvider = false;
				}
				// For example, with order [A, B, C], game providers [A, C] and current A, the
				// search starts at B, skips it and returns C. From C it finds nothing past the
				// end, so it wraps and returns A.
				AdProvider nextProvider = GetNextBackendMediationAdProviderToUseBasedOnCurrentProvider(providers, current);
				if (nextProvider != null){
					Log("BackendMediationProviderSelector: using mediation provider: " + nextProvider.GetType().Name);
					return nextProvider;
				}
				else{
					Log("BackendMediationProviderSelector: no game ad provider matching mediation required providers, using fallback provider");
					// current may already have been nulled above, so the cycling selector then
					// returns the first game provider.
					return _fallbackProvider.SelectNext(providers, current);
				}
			}
		}

		static void Log(string message){
			Logger.Log(nameof(BackendMediationProviderSelector), message);
		}

		private AdProvider GetNextBackendMediationAdProviderToUseBasedOnCurrentProvider(List<AdProvider> providers, AdProvider current){
			AdProvider nextAdProvider = null;
			int backendListStartSearchIndex = 0;

			// A current that is absent from the order gives -1 + 1 = 0, so the search starts at
			// the head.
			if (current != null){
				//start one after the current
				backendListStartSearchIndex = GetIndexOfCurrentGameAdProviderInBackendProviders(current) + 1;
			}

			nextAdProvider = GetNextAdProvider(providers, backendListStartSearchIndex);

			//if there is no next provider by this point, go back to the start of the list
			if (nextAdProvider == null){
				// Wrapping is needed because the search above only looks past current. From the
				// head it returns null only when no entry in the order matches any game provider.
				nextAdProvider = GetNextAdProvider(providers, 0);
			}
			


			return nextAdProvider;
		}

		private AdProvider GetNextAdProvider(List<AdProvider> providers, int backendListStartSearchIndex){
			for (int i = backendListStartSearchIndex; i < _backendMediationOrder.GetAdProviderCount(); i++){
				AdMediationProvider backendAdProvider = _backendMediationOrder.GetAdProvider(i);
				AdProvider gameAdProvider = DoesBackendAdProviderExistInGameAdProviders(backendAdProvider, providers);

				if (gameAdProvider != null){
					return gameAdProvider;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns 0 when current is null, and -1 when it is absent from the backend order, so the
		/// caller's +1 starts the search at the head of the order.
		/// </summary>
		private int GetIndexOfCurrentGameAdProviderInBackendProviders(AdProvider current){
			if (current == null){
				return 0;
			}

			int backendMediationGroupCount = _backendMediationOrder.GetAdProviderCount();
			for (int i = 0; i < backendMediationGroupCount; i++){
				AdMediationProvider backendProvider = _backendMediationOrder.GetAdProvider(i);
				// Ids are lowercased on both sides, and CompareTo returning 0 means the strings
				// are equal, so matching ignores case.
				if (backendProvider.AdMediationProviderMetaData.ProviderId.ToLower().CompareTo(current.BackendAdProviderInfo.ProviderId.ToLower()) == 0){
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the first game provider whose id matches, or null. If several share an id, list
		/// order decides which one is returned.
		/// </summary>
		private static AdProvider DoesBackendAdProviderExistInGameAdProviders(AdMediationProvider backendAdProvider, List<AdProvider> gameAdProviders){
			
			for (int i = 0; i < gameAdProviders.Count; i++){
				if (gameAdProviders[i].BackendAdProviderInfo.ProviderId.ToLower().CompareTo(backendAdProvider.AdMediationProviderMetaData.ProviderId.ToLower()) == 0){
					return gameAdProviders[i];
				}
			}
			return null;
		}

	}

}
