using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Random = System.Random;

namespace Dalmelor {

	/// <summary>
	/// This library contains Promo logic, encapsulated in a static library. Promo actions are
	/// logged on a background task.
	/// </summary>
	public static class DalmelorPromoLib {

		private static readonly String PROMOS_CACHE_DATAFILE = "promoscache.dat";

		// internal delegates 
		internal static event Action<PromoResult> PromosUpdated;


		// we cache promos but do not always show the cached promo
		private static PromoResult cachedTopPromo = null;
		private static int cachedTopPromoHits = 0;

		private static object promoLock = new object();
		private static List<PromoResult> pendingPromos = new List<PromoResult>();
		private static List<PromoResult> readyPromos = new List<PromoResult>();
		private static List<PromoResult> deleteablePromos = new List<PromoResult>();
		private static object _fileLock = new object();
		private static bool hasCacheFinishedLoading = false;
		private static Random rand = new Random();

		private const int CACHE_PROMO_COUNT = 5;

		private class PromoLogInfo {
			public PromoResult promoResult;
			public string action;
		}

		private static List<PromoLogInfo> enqueuedPromoActions = new List<PromoLogInfo>();

		/// <summary>
		/// Checks for promos actions that haven't been logged due to the library not being initialized.
		/// </summary>
		internal static void Update() {

			// Queued actions are sent only once a valid session id exists. Until then they stay
			// queued. The list has no lock and is touched only from Update, LogPromoView and
			// LogPromoClick.
			if (enqueuedPromoActions.Count > 0 && DalmelorLib.IsValidSessionId) {
				for (int i = 0; i < enqueuedPromoActions.Count; ++i) {
					PromoLogInfo logInfo = enqueuedPromoActions[i];
					LogPromoActionAsync(logInfo.promoResult, logInfo.action);
				}

				enqueuedPromoActions.Clear();
			}
		}

		/// <summary>
		/// Loads the locally cached promos, then requests new ones.
		/// </summary>
		internal async static Task Initialize() {

			// A new start of the game begins from its cache, not from what an earlier start held.
			lock (promoLock) {
				pendingPromos.Clear();
				readyPromos.Clear();
				deleteablePromos.Clear();
				hasCacheFinishedLoading = false;
			}
			cachedTopPromo = null;

			await LoadPromoCache();
			await RequestPromos();
		}

		/// <summary>
		/// Allows for a forced request for new promos at a later time e.g. calling 
		/// it again after the initialize is done.
		/// </summary>
		internal async static Task RequestPromos() {

			HttpWebRequest webReq = null;
			WebResponse webResponse = null;
			try {
				StringBuilder promoUrlBuilder = new StringBuilder(DalmelorLib.PROMO_REQUEST_URL);
				promoUrlBuilder.Append("?");

				promoUrlBuilder.Append("app=");
				promoUrlBuilder.Append(System.Net.WebUtility.UrlEncode(DalmelorLib.GAME_ID.ToString()));
				promoUrlBuilder.Append("&version=");
				promoUrlBuilder.Append(DalmelorLib.GAME_VERSION);

				promoUrlBuilder.Append("&platform=");
				promoUrlBuilder.Append(DalmelorLib.PLATFORM.ToString().ToLower());

				DateTime lastCacheTime = new DateTime(1, DateTimeKind.Utc);
				lock (promoLock) {
					PromoResult bestPromo = null;
					for (int i = 0; i < readyPromos.Count; ++i) {
						PromoResult promo = readyPromos[i];
						if (promo.priority == 1) {
							bestPromo = promo;
							break;
						}
					}
					if (bestPromo != null) {
						lastCacheTime = bestPromo._retrievedTime;
					}
				}
				int secondsElapsed = (int)(DateTime.Now - lastCacheTime).TotalSeconds;
				promoUrlBuilder.Append("&elapsed=");
				// The clamp keeps elapsed from being negative when the stored retrieved time is
				// later than the local clock.
				promoUrlBuilder.Append(Math.Max(secondsElapsed, 0));
				promoUrlBuilder.Append("&connection=");
				promoUrlBuilder.Append(Application.internetReachability.ToString());

				promoUrlBuilder.Append("&nonce=");
				lock (rand) {
					promoUrlBuilder.Append(rand.Next(1000000));
				}
				if (DalmelorLib.IsDebugModeEnabled) {
					promoUrlBuilder.Append("&debug=1");
				}

				webReq = WebRequest.Create(promoUrlBuilder.ToString()) as HttpWebRequest;
				DalmelorLib.SetRequestHeaders(webReq.Headers);
				webResponse = await webReq.GetResponseAsync();

				DateTime serverDate = DateTime.UtcNow;
				string[] dateLines = webResponse.Headers.GetValues("Date");
				if (dateLines != null && dateLines.Length > 0) {
					// When the Date header is absent, serverDate stays at UtcNow. When the header
					// is present but cannot be parsed, TryParse sets serverDate to
					// DateTime.MinValue.
					DateTime.TryParse(dateLines[0], out serverDate);
				}

				// When the length is unknown (-1) or 0, the stream starts empty and grows as it is
				// copied into.
				MemoryStream memoryStream =
					new MemoryStream(webResponse != null && webResponse.ContentLength > 0 ? (int)webResponse.ContentLength : 0);

				var stream = webResponse.GetResponseStream();
				stream.CopyTo(memoryStream);
				var data = memoryStream.ToArray();
				var json = Encoding.UTF8.GetString(data);

				PromoResult[] promoresults = PromoResult.DecodeMultiple(json);
				List<PromoResult> newAvailablePromos = new List<PromoResult>();
				if (promoresults != null && promoresults.Length > 0) {
					lock (promoLock) {
						for (int i = 0; i < promoresults.Length; ++i) {
							PromoResult promo = promoresults[i];
							promo._retrievedTime = serverDate;
							// before we add this to the available pending promos, make sure it hasn't already been downloaded and waiting
							// to be imaged retrieved
							if (!readyPromos.Contains(promo)) {
								newAvailablePromos.Add(promo);
							}
						}
					}
				}

				lock (promoLock) {
					pendingPromos.AddRange(newAvailablePromos);
				}
			}
			catch (WebException) {
				// there was no connectivity for the request
				// silently do not inform user -- this is a background task
			}
			catch (Exception) {
				if (DalmelorLib.IsDebugModeEnabled) {
					// something went wrong
				}
			}
			finally {
				if (webResponse != null) {
					webResponse.Close();
				}
			}

			await ProcessPendingPromos(true);
			SavePromoCache();
		}

		/// <summary>
		/// Loads a cached version of promos from their respective cache file.
		/// </summary>
		async private static Task LoadPromoCache() {
			try {
				String promosCacheData = null;
				lock (_fileLock) {
					promosCacheData = DalmelorFilePlatformHelpers.ReadFile(PROMOS_CACHE_DATAFILE);
				}

				CachedPromos cachedPromos = JsonUtility.FromJson<CachedPromos>(promosCacheData);
				// A missing or empty cache file gives an empty CachedPromos. An unreadable file
				// instead throws into the catch below.
				if (cachedPromos == null) {
					cachedPromos = new CachedPromos();
				}

				List<PromoResult> pendingPromos = new List<PromoResult>();
				List<PromoResult> deleteablePromos = new List<PromoResult>();
				foreach (var promo in cachedPromos.Promos) {
					pendingPromos.Add(promo);
				}
				// only allow at most the CACHE_PROMO_COUNT
				pendingPromos.Sort(delegate (PromoResult a, PromoResult b) {
					return a.priority.CompareTo(b.priority);
				});
				// This sort leaves the list newest first by _retrievedTime, so the trim below
				// drops the oldest entries.
				pendingPromos.Sort(delegate (PromoResult a, PromoResult b) {
					return -a._retrievedTime.CompareTo(b._retrievedTime);
				});

				// The cache keeps at most CACHE_PROMO_COUNT promos. The extras are queued in
				// deleteablePromos so their images are removed on the next download pass.
				while (pendingPromos.Count > CACHE_PROMO_COUNT) {
					deleteablePromos.Add(pendingPromos[pendingPromos.Count - 1]);
					pendingPromos.RemoveAt(pendingPromos.Count - 1);
				}

				lock (promoLock) {
					DalmelorPromoLib.pendingPromos.AddRange(pendingPromos);
					DalmelorPromoLib.deleteablePromos.AddRange(deleteablePromos);
				}


				if (DalmelorLib.IsDebugModeEnabled) {
				}

				// process pending promos from cache -- do not download images
				await ProcessPendingPromos(false);
			}
			catch (Exception) {
				// this can happen if there is no cache or if the disk is unavailable
				// regardless, we catch it and continue on as normal
				if (DalmelorLib.IsDebugModeEnabled) {
				}
			}

			// This is set even when loading failed. Until it is set, GetReadyPromoResults returns
			// an empty list.
			lock (promoLock) {
				// turn off flag only when we are finished loading the cache up to this point
				DalmelorPromoLib.hasCacheFinishedLoading = true;
			}
		}

		/// <summary>
		/// Cache promos locally so that they are ready for an uncertain amount of time
		/// in the future. This would probably be right before the promo is shown.
		/// </summary>
		private static void SavePromoCache() {
			CachedPromos cachedPromos = new CachedPromos();
			lock (promoLock) {
				foreach (var promo in readyPromos) {
					cachedPromos.Promos.Add(promo);
				}
			}

			try {
				lock (_fileLock) {
					DalmelorFilePlatformHelpers.WriteContentsToFile(PROMOS_CACHE_DATAFILE,
						Encoding.UTF8.GetBytes(JsonUtility.ToJson(cachedPromos)));
				}
			}
			catch (Exception) {
				// something went wrong -- nothing too bad, we still have the image gifs downloaded, they will just
				// refresh next time SetupPromos is called successfully
				if (DalmelorLib.IsDebugModeEnabled) {
				}
			}
		}

		/// <summary>
		/// Iterates over all pending (not finished loading from file or server) promos. The
		/// promos that have been validated are added to the ready promos.
		/// </summary>
		async private static Task ProcessPendingPromos(bool downloadImages) {
			while (true) {
				// the purpose of this lock is to make sure we pick out a promo uninterrupted by other promos
				PromoResult promo = null;
				bool removedExistingPromo = false;
				lock (promoLock) {
					if (pendingPromos.Count == 0) {
						// normal way to break out of while(true)
						break;
					}
					promo = pendingPromos[0];
					pendingPromos.RemoveAt(0);

					foreach (var readyPromo in readyPromos) {
						if (promo.id == readyPromo.id) {
							removedExistingPromo = true;
							break;
						}
					}

					// A pending promo with this id cancels any earlier queued deletion of its
					// images.
					for (int i = 0; i < deleteablePromos.Count; ++i) {
						if (deleteablePromos[i].id == promo.id) {
							deleteablePromos.RemoveAt(i);
							--i;
						}
					}
				}

				if (!await DownloadOrLoadFromCacheAndSetImage(promo, ImageType.Grid, downloadImages)) {
					MarkStalePromosForDeletion(promo);
					continue;
				}

				if (DalmelorLib.DoesGameSupportPortraitMode) {
					if (!await DownloadOrLoadFromCacheAndSetImage(promo, ImageType.Portrait, downloadImages)) {
						MarkStalePromosForDeletion(promo);
						continue;
					}
				}

				if (DalmelorLib.DoesGameSupportLandscapeMode) {
					if (!await DownloadOrLoadFromCacheAndSetImage(promo, ImageType.Landscape, downloadImages)) {
						MarkStalePromosForDeletion(promo);
						continue;
					}
				}

				lock (promoLock) {
					// A promo with this id was already ready. Its old entry is replaced only now
					// that the new copy's images have passed, so a failed refresh never removes
					// the old entry here.
					if (removedExistingPromo) {
						for (int i = 0; i < readyPromos.Count; ++i) {
							if (readyPromos[i].id == promo.id) {
								readyPromos.RemoveAt(i);
							}
						}
					}

					bool hasInsertedPromo = false;
					for (int i = 0; i < readyPromos.Count; ++i) {
						// Keeps readyPromos sorted ascending by priority. A promo with the same
						// priority as existing ones goes after them.
						if (promo.priority < readyPromos[i].priority) {
							readyPromos.Insert(i, promo);
							hasInsertedPromo = true;
							break;
						}
					}
					if (!hasInsertedPromo) {
						readyPromos.Add(promo);
					}
				}

				if (PromosUpdated != null) {
					PromosUpdated(promo);
				}
			}

			// Stale image files are deleted only on the download path. Loading from the cache
			// therefore never removes files that the trimmed cache entries pointed to before the
			// next fetch.
			if (downloadImages) {
				// only delete promos when the images need to be download i.e. user wants thems
				while (true) {
					PromoResult deleteablePromo = null;
					lock (promoLock) {
						if (deleteablePromos.Count == 0) {
							break;
						}
						deleteablePromo = deleteablePromos[0];
						deleteablePromos.RemoveAt(0);
					}

					// delete stale promos
					MarkStalePromosForDeletion(deleteablePromo);
				}
			}
		}


		async private static Task<bool> DownloadOrLoadFromCacheAndSetImage(PromoResult promo, ImageType imageType, bool downloadImage) {
			string imageUrl = null;
			switch (imageType) {
				case ImageType.Grid:
					imageUrl = promo.gridButton;
					break;
				case ImageType.Landscape:
					imageUrl = promo.landscape;
					break;
				case ImageType.Portrait:
					imageUrl = promo.portrait;
					break;
				default:
					if (DalmelorLib.IsDebugModeEnabled) {
						throw new DalmelorException("default case: DalmelorPromoLib::CachePromoImage 1");
					}
					break;
			}

			if (DalmelorLib.IsDebugModeEnabled) {
			}

			bool imageSuccessful = false;
			try {
				// A file that already exists counts as success without a new download, even when
				// downloadImage is true.
				if (DoesPromoImageFileExist(imageUrl)) {
					imageSuccessful = true;
					if (DalmelorLib.IsDebugModeEnabled) {
					}
				}
				else {
					if (downloadImage) {
						if (DalmelorLib.IsDebugModeEnabled) {
						}
						Uri uri = new Uri(imageUrl);
						HttpWebRequest webGet = WebRequest.Create(uri) as HttpWebRequest;
						DalmelorLib.SetRequestHeaders(webGet.Headers);
						using (WebResponse gifResponse = await webGet.GetResponseAsync()) {
							lock (_fileLock) {
								DalmelorFilePlatformHelpers.WriteWebResponseContentToFile(GetPromoImageFileName(imageUrl), gifResponse);
							}
						}
						imageSuccessful = true;
					}
					else {
						// With downloads off and no cached file, the promo fails this check and
						// never becomes ready.
						imageSuccessful = false;
						return imageSuccessful;
					}
				}
			}
			catch (Exception) {
				if (DalmelorLib.IsDebugModeEnabled) {
					// img not downloaded/retrieved
				}
				imageSuccessful = false;
			}

			// A failed read inside this call is swallowed. The image bytes then stay unset while
			// the method still returns true.
			if (imageSuccessful) {
				loadImageFromCacheAndSetImageBytesToPromo(promo, imageType, imageUrl);
			}

			return imageSuccessful;
		}

		/// <summary>
		/// Reads the cached image for the given image url and sets its bytes on the promo.
		/// </summary>
		/// <param name="promo"></param>
		/// <param name="imageType"></param>
		/// <param name="imageUrl"></param>
		private static void loadImageFromCacheAndSetImageBytesToPromo(PromoResult promo, ImageType imageType, String imageUrl) {
			try {
				byte[] imageBytes = null;
				lock (_fileLock) {
					imageBytes = DalmelorFilePlatformHelpers.ReadFileAsBytes(GetPromoImageFileName(imageUrl));
				}

				switch (imageType) {
					case ImageType.Grid:
						promo.gridImageBytes = imageBytes;
						break;
					case ImageType.Landscape:
						promo.landscapeImageBytes = imageBytes;
						break;
					case ImageType.Portrait:
						promo.portraitImageBytes = imageBytes;
						break;
					default:
						if (DalmelorLib.IsDebugModeEnabled) {
							throw new DalmelorException("default case: DalmelorPromoLib::loadImageFromCacheAndSetImageBytesToPromo");
						}
						break;
				}


			}
			catch (Exception) {
				if (DalmelorLib.IsDebugModeEnabled) {
					// img not downloaded/retrieved
				}
			}
		}

		/// <summary>
		/// The image type of <see cref="PromoResult"/>.
		/// </summary>
		private enum ImageType {
			Grid,
			Landscape,
			Portrait,
		}

		private static bool UnCachePromoImage(String urlString) {
			try {
				lock (_fileLock) {
					return DalmelorFilePlatformHelpers.DeleteFileIfExists(GetPromoImageFileName(urlString));
				}
			}
			catch {
				return false;
			}
		}

		/// <summary>
		/// Only the last URL segment is used as the file name. Two image URLs ending in the same
		/// segment share one cached file, and deleting either promo's images removes it.
		/// </summary>
		internal static String GetPromoImageFileName(String urlString) {
			Uri uri = new Uri(urlString);
			String fileName = uri.Segments[uri.Segments.Length - 1];
			return fileName;
		}

		internal static bool DoesPromoImageFileExist(string urlString) {
			try {
				return DalmelorFilePlatformHelpers.DoesFileExists(GetPromoImageFileName(urlString));
			}
			catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Returns all the current ready promo results.
		/// </summary>
		public static List<PromoResult> GetReadyPromoResults() {
			const bool TRUE = true;
			lock (promoLock) {
				List<PromoResult> results = new List<PromoResult>();

				// Returns nothing until the cache load has finished. Only promos valid for the
				// game's supported orientations are returned.
				if (hasCacheFinishedLoading) {
					foreach (var promo in readyPromos) {
						if (promo.IsValidToShow(DalmelorLib.DoesGameSupportLandscapeMode == TRUE, DalmelorLib.DoesGameSupportPortraitMode == TRUE))
							results.Add(promo);
					}
				}

				return results;
			}
		}

		/// <summary>
		/// Returns the best promo to show assuming the local compiled game is
		/// in landscape/portrait mode (as the game can support both if it wants to).
		/// </summary>
		/// <returns>
		/// Returns null if there are no valid promos available to show e.g. a user does not have internet access
		/// or the locally game cached promo cache does not have any valid promos to show.
		/// </returns>
		public static PromoResult GetTopPromoResult() {
			DalmelorLib.AssertThatDalmelorWasFullySetup();

			// A generated promo is reused for 5 further calls, so the same promo comes back from 6
			// calls in a row. A null result is never reused, so every call retries until something
			// is ready.
			if (cachedTopPromo != null && cachedTopPromoHits < CACHE_PROMO_COUNT) {
				++cachedTopPromoHits;
				return cachedTopPromo;
			}

			cachedTopPromoHits = 0;
			cachedTopPromo = GenerateTopPromoResult();
			return cachedTopPromo;
		}

		/// <summary>
		/// Directs the user's native operating to visit the given promo's
		/// click through URL.
		/// </summary>
		/// <param name="promo"></param>
		public static void DoPromoClick(PromoResult promo) {
			DalmelorPromoLib.LogPromoClick(promo);

			// The click is logged before leaving the game. A market id takes precedence over the
			// click URL.
			if (promo.marketId != null) {
				DalmelorLib.DetectAndLaunchStore(promo.marketId);
			}
			else {
				DalmelorLib.OpenFullURLInNativeOSBrowser(promo.clickUrl);
			}
		}

		/// <summary>
		/// Redirects the user to the studio homepage.
		/// </summary>
		public static void RedirectToLorvivioHomepage() {
			DalmelorLib.OpenFullURLInNativeOSBrowser("http://www.studio-home.example");
		}

		/// <summary>
		/// Removes the promo from memory and sets it up for deletion.
		/// </summary>
		/// <param name="result"></param>
		public static void InvalidatePromo(PromoResult result) {
			if (result != null) {
				DalmelorPromoLib.MarkStalePromosForDeletion(result);
			}
		}

		private static void MarkStalePromosForDeletion(PromoResult promo) {
			UnCachePromoImage(promo.landscape);
			UnCachePromoImage(promo.portrait);
			UnCachePromoImage(promo.gridButton);
		}

		/// <summary>
		/// Returns null if there are no valid promos available to show e.g. a user does not have internet access
		/// or the locally game cached promo cache does not have any valid promos to show.
		/// </summary>
		private static PromoResult GenerateTopPromoResult() {
			List<PromoResult> results = GetReadyPromoResults();
			if (results.Count == 0) {
				return null;
			}

			double totalProbability = 0;
			foreach (var promo in results) {
				// this is possbily the quickest way to scale numbers within a range if each promo's priority doesn't matter -- who cares the game is
				// ultimately about the users
				totalProbability += Math.Exp(-promo.priority / 10d);
			}

			// these are tweakable -- dampen will add to the count and give low priority promos a better shot
			int dampen = (100 + results.Count);
			int roll;
			lock (rand) {
				roll = rand.Next(dampen);
			}
			if (roll >= 100) {
				return results[roll - 100];
			}

			foreach (var promo in results) {
				// see how 100 * (exp(priority)/totalPotential)
				roll -= (int)Math.Round((Math.Exp(-promo.priority / 10d) / totalProbability) * 100);
				if (roll <= 0) {
					return promo;
				}
			}

			// just return the last promo i.e. fallback case
			return results[results.Count - 1];
		}

		/// <summary>
		/// Log a promo view event to the promo server. Once a promo view event is sent for a given promo
		/// that same promo will not be able to log another view event.
		/// </summary>
		/// <param name="promo"></param>
		public static void LogPromoView(PromoResult promo) {
			// The flag is set when the view is queued, not when it is sent. A PromoResult instance
			// queues at most one view even if the later send fails.
			if (promo != null && !promo._sentViewLog) {
				enqueuedPromoActions.Add(new PromoLogInfo() { action = "view", promoResult = promo });
				promo._sentViewLog = true;
			}
		}

		/// <summary>
		/// Log a promo click event to the promo server. Once a promo click event is sent for a given promo
		/// that same promo will not be able to log another click event.
		/// </summary>
		/// <param name="promo"></param>
		private static void LogPromoClick(PromoResult promo) {
			if (promo != null && !promo._sentClickLog) {
				enqueuedPromoActions.Add(new PromoLogInfo() { action = "click", promoResult = promo });
				promo._sentClickLog = true;
			}
		}

		/// <summary>
		/// Spawns a new thread to asynchronously log a promo action e.g. a click or view event.
		/// </summary>
		/// <param name="promo"></param>
		/// <param name="action"></param>
		private static void LogPromoActionAsync(PromoResult promo, String action) {
			LogPlatform("LogPromoActionAsync: " + action);

			if (DalmelorLib.IsDebugModeEnabled) {
				DalmelorLib.AssertThatDalmelorWasFullySetup();
				DalmelorLib.AssertThatOnActivatedWasCalled(); // session id required for logging logic
			}

			if(!DalmelorLib.IsValidSessionId) {
				LogPlatform("LogPromoActionAsync: Invalid session id, will not log");
				return;
			}
			// This task is fire and forget. Nothing awaits it, and every exception inside it is
			// swallowed.
			Task promoActionTask = Task.Run(async () => {
				HttpWebRequest webRequest = null;
				WebResponse webResponse = null;
				try {
					StringBuilder logUrlBuilder = new StringBuilder(DalmelorLib.PROMO_LOG_URL);
					logUrlBuilder.Append("?");

					logUrlBuilder.Append("session=");
					logUrlBuilder.Append(System.Net.WebUtility.UrlEncode(DalmelorLib.GetSessionId().ToString(System.Globalization.CultureInfo.InvariantCulture)));

					logUrlBuilder.Append("&promo=");
					logUrlBuilder.Append(System.Net.WebUtility.UrlEncode(promo.id.ToString()));

					logUrlBuilder.Append("&action=");
					logUrlBuilder.Append(System.Net.WebUtility.UrlEncode(action));

					logUrlBuilder.Append("&nonce=");
					lock (rand) {
						logUrlBuilder.Append(rand.Next(1000000));
					}

					webRequest = WebRequest.Create(logUrlBuilder.ToString()) as HttpWebRequest;
					DalmelorLib.SetRequestHeaders(webRequest.Headers);

					using (webResponse = await webRequest.GetResponseAsync()) {
						// check for error in message
						using (var streamReader = new StreamReader(webResponse.GetResponseStream())) {

							string line = String.Empty;
							while ((line = streamReader.ReadLine()) != null) {
								// Any response line containing "error", in any case, is shown to
								// the player as a popup.
								if (line != null && line.ToLower().Contains("error")) {
									DalmelorLib.ShowPlatformPopupMessage("Promo click failed: " + line);
								}
							}
						}
					}
					LogPlatform("LogPromoActionAsync: " + action + ": Done");
				} catch (WebException) {
					// ignore network login exceptions
				}
				catch (Exception) {
					// ignore all exceptions -- if things go really bad, dalmelor library should still work
				}
			});
		}


		/// <summary>
		/// Android/Unity/Combined Promo Data Serialization Deserialization Workaround Class
		/// 
		/// Unity does not allow C# Collections to be directly serialized using it's serialization
		/// library. As such, we must put it inside another class.
		/// </summary>
		[Serializable]
		public class CachedPromos : ISerializationCallbackReceiver {
			[SerializeField]
			public List<PromoResult> Promos = new List<PromoResult>();

			public void OnBeforeSerialize() {
			}
			/// <summary>
			/// Unity can leave the list null. Restoring it keeps the foreach in LoadPromoCache from
			/// throwing.
			/// </summary>
			public void OnAfterDeserialize() {
				// initialize a null list
				if (Promos == null) {
					Promos = new List<PromoResult>();
				}
			}
		}

		private static void LogPlatform(String message) {
			DalmelorLib.LogPlatform("dalmelor_promos: " + message);
		}


	}

}
