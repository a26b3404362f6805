using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Globalization;
using UnityEngine;

namespace Dalmelor {
public static class DalmelorPopupLib
{
	public delegate void OnShowPopupDelegate(PopupResult popup);
	internal static OnShowPopupDelegate m_onShowPopup = null;

	private const int CACHE_MAX_NUM_USED_IDS_COUNT = 30;

	private const string POPUPS_CACHE_DATAFILE = "popupscache.dat";

	/// <summary>
	/// LogPopupView and LogPopupClick fill this list, and Update empties it.
	/// </summary>
	private static List<PopupLogInfo>enqueuedPopupActions = new List<PopupLogInfo>();

	[Serializable]
	private class CachedPopups : ISerializationCallbackReceiver
	{
		[SerializeField] public PopupResult CachedPopup = null;
		[SerializeField] public List<long> AlreadyUsedPopups = new List<long>();

		public void OnBeforeSerialize()
		{
		}

		/// <summary>
		/// This keeps the list non-null after parsing JSON that lacks the field, so the AddRange in
		/// LoadPopupCache never receives null.
		/// </summary>
		public void OnAfterDeserialize()
		{
			if (AlreadyUsedPopups == null)
			{
				AlreadyUsedPopups = new List<long>();
			}
		}
	}

	private class PopupLogInfo
	{
		public PopupResult popupResult;
		public string action;
	}

	internal static void Update()
	{
		// Events wait in the queue until a valid session id exists. The queue is cleared right
		// after dispatch, so an event whose request later fails is not retried.
		if (enqueuedPopupActions.Count > 0 && DalmelorLib.IsValidSessionId)
		{
			for (int i = 0; i < enqueuedPopupActions.Count; i++)
			{
				PopupLogInfo popupInfo = enqueuedPopupActions[i];
				LogPopupActionAsync(popupInfo.popupResult, popupInfo.action);
			}
			enqueuedPopupActions.Clear();
		}
	}

	/// <summary>
	/// Exposes if Dalmelor popup functionality is ready to be called from outside of Dalmelor package.
	/// Checks whether popups have been initialized (and cache value can be used).
	/// </summary>
	/// <returns><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</returns>
	public static bool IsInitialized() {
		lock (_lockIsInitialized) {
			return _isInitialized;
		}
	}

	/// <summary>
	/// Checks whether show is required *immediately* (as available).
	/// Should be always called before showing the popup to guarantee proper behaviour.
	/// It checks whether a popup is already ready to be shown and whether it is time to display one, before returning a popup entry.
	/// 
	/// call MarkThatPopupHasBeenShown(popup), which will enqueue logging popup view to back-end.
	/// </summary>
	/// <returns>The popup that should be shown, or <c>null</c> otherwise.</returns>
	/// <param name="debugForceShow">Show the ready popup regardless of its show validity.</param>
	public static PopupResult CheckIfPopupShouldBeShown(bool debugForceShow = false) {

		bool respectOncePerDay = true;

		// Nothing is shown until popup ads are enabled, the session is ready and the cache has
		// loaded.
		if (!DalmelorLib.LoadPopupAds || !DalmelorLib.IsSessionReady || !IsInitialized()) {
			return null;
		}

		DalmelorLib.AssertThatDalmelorWasFullySetup();
		if (DalmelorLib.IsDebugModeEnabled) {
			DalmelorLib.AssertThatDalmelorWasFullySetup();
			DalmelorLib.AssertThatOnActivatedWasCalled();
		}
			
		PopupResult curPopup = GetReadyPopupIfAny();
		// respectOncePerDay is always true, so this needs IsStillValidToShowToUser() to return
		// true. debugForceShow skips that check but still needs a ready popup.
		bool shouldShowPopup = curPopup != null && (debugForceShow || curPopup.IsStillValidToShowToUser() == respectOncePerDay);
		if (shouldShowPopup) {
			return curPopup;
		}

		return null;
	}

	/// <summary>
	/// Marks that popup has been shown to user. Should be called after CheckIfPopupShouldBeShown, when a popup has actualy been displayed to the user.
	/// Will mark the popup as shown to the user and enqueue logging popup view to back-end.
	/// </summary>
	/// <param name="popup">Popup - result of CheckIfPopupShouldBeShown</param>
	public static void MarkThatPopupHasBeenShown(PopupResult popup) {
		
		LogPopupView(popup);

	}

	public static void DoPopupClick(PopupResult popup) {

		LogPopupClick(popup);

		if (popup.marketId != null) {
			DalmelorLib.DetectAndLaunchStore(popup.marketId);
		} else {
			// Direct link to the game GP/AS page - need to avoid having it automatically opened in the app.
			DalmelorLib.OpenFullURLInNativeOSBrowser(popup.clickUrl);
		}
	}

	/// <summary>
	/// Invalidates the popup image cached on the disk. This forces a popup image to be redownloaded (if one required next time).
	/// </summary>
	public static void InvalidatePopupImage(PopupResult popup) {

		// The null check keeps a Uri from being built from a null key.
		if (popup != null && popup.imageKey != null) {
			DeletePopupImagesFromCache(popup.imageKey);
		}

	}

	#region private
	private static int _numSessions = 0;

	internal static async Task Initialize() {

		await LoadPopupCache();

	}

	internal static bool GetIsFirstGameSession() {
		return _numSessions == 0;
	}

	internal static void NewSessionStarted() {
	}
			
	internal static PopupResult GetReadyPopupIfAny() {
		lock (_lockIsInitialized) {
			if (!_isInitialized) {
				return null;
			}
		}

		return _cachedPopup;
	}
			
	private static async Task LoadPopupCache() {
		
		LogPlatform("LoadPopupCache start");

		try {
			
			string fileContents = null;
			// Every disk access in this class takes _fileLock so that reads, writes and deletes of
			// cache files never overlap.
			lock (_fileLock) {
				fileContents = DalmelorFilePlatformHelpers.ReadFile(POPUPS_CACHE_DATAFILE);
			}

			CachedPopups cachedPopups = JsonUtility.FromJson<CachedPopups>(fileContents);
			// If parsing yields null, this falls back to an empty cache, so loading can still
			// complete.
			if (cachedPopups == null)  {
				cachedPopups = new CachedPopups();
			}

			lock (_lockCachedAlreadyUsedPopups) {
				_cachedAlreadyUsedPopups.AddRange(cachedPopups.AlreadyUsedPopups);
			}

			_cachedPopup = cachedPopups.CachedPopup;

			if (_cachedPopup != null) {
				await DownloadAndCachePopupImagesIfNeeded(_cachedPopup);
			}

			if (DalmelorLib.IsDebugModeEnabled) {
				LogPlatform("lorvivio cache: popup json loaded from cache");
			}

			// This runs only after the image step has finished. Until then, and whenever loading
			// throws (such as when there is no file), no popup is returned.
			lock (_lockIsInitialized) {
				_isInitialized = true;
			}
		} catch (Exception e) {
			LogPlatform("LoadPopupCacheAsync: no file most likely");
			if (DalmelorLib.IsDebugModeEnabled) {
				LogPlatform("ex LoadPopupCache: " + e.ToString());
				LogPlatform("No cached popups: " + e.Message);
			}
		}

	}

	private static async Task<bool> IsCachedPopupStillValid() {

		// Loading all prerequisites.
		await LoadPopupCache();

		// The local copy means the validity check and the image download use the same instance
		// even if _cachedPopup is reassigned meanwhile.
		PopupResult cachedPopup = _cachedPopup;
		if (cachedPopup != null && cachedPopup.IsStillValidForCache()) {
			await DownloadAndCachePopupImagesIfNeeded(cachedPopup);

			return true;
		}

		return false;

	}

	internal static void SavePopupCache(PopupResult popup) {
		
		// The file is rewritten in full, and the new popup replaces any previously cached one.
		// Only the used-id list carries over.
		CachedPopups cachedPopups = new CachedPopups();
		cachedPopups.CachedPopup = popup;

		lock (_lockCachedAlreadyUsedPopups) {
			// A duplicate id is not added again, so it keeps its place in the eviction order.
			if (!_cachedAlreadyUsedPopups.Contains(popup.id)) {
				_cachedAlreadyUsedPopups.Add(popup.id);
			}
			// Ids are appended at the end, so RemoveAt(0) drops the oldest. For example, with 30
			// stored, adding a 31st evicts the first, leaving 30.
			while (_cachedAlreadyUsedPopups.Count > CACHE_MAX_NUM_USED_IDS_COUNT) { 
				_cachedAlreadyUsedPopups.RemoveAt(0);
			}
			foreach (long id in _cachedAlreadyUsedPopups) {
				cachedPopups.AlreadyUsedPopups.Add(id);
			}
		}
			
		try {
			lock (_fileLock) {
				DalmelorFilePlatformHelpers.WriteContentsToFile(POPUPS_CACHE_DATAFILE, Encoding.UTF8.GetBytes(JsonUtility.ToJson(cachedPopups)));
			}
		} catch (Exception e) {
			LogPlatform("SavePopupCache exception");
			if (DalmelorLib.IsDebugModeEnabled) {
				LogPlatform("ex SavePopupToJsonCache: " + e.ToString());
			}
		}
	}

	private static void DeletePopupImagesFromCache(string imageKey) {
		UnCachePopupImage(imageKey);
	}

	private static object _fileLock = new object();
	private static async Task DownloadAndCachePopupImagesIfNeeded(PopupResult popup) {
		
		LogPlatform("DownloadAndCachePopupImagesIfNeeded start");

		if (popup != null) {

			LogPlatform("ProcessPopupImages called");

			// A failed download is swallowed there, so the read below then fails and imageBytes
			// ends up null.
			await DownloadPopupImageAndCacheIt(popup.imageKey);

			try {
				lock (_fileLock) {
					popup.imageBytes = DalmelorFilePlatformHelpers.ReadFileAsBytes(GetPopupImageFileName(popup.imageKey));
				}
			} catch (Exception e) {
				if (DalmelorLib.IsDebugModeEnabled) {
					LogPlatform("ex DownloadAndCachePopupImagesIfNeeded: " + e.ToString());
				}
				popup.imageBytes = null;
				LogPlatform("DownloadAndCachePopupImagesIfNeeded exception");
			}
			LogPlatform("DownloadAndCachePopupImagesIfNeeded: " + (popup.imageBytes == null ? "null img bytes" : "ok"));

		} else {
			LogPlatform("DownloadAndCachePopupImagesIfNeeded: null popup");
		}
	}

	private static async Task DownloadPopupImageAndCacheIt(string urlString) {
		
		LogPlatform("DownloadPopupImageAndCacheIt start");

		try {
			if (DoesPopupImageFileExists(urlString)) {
				
				// popup image already exists on the disk.
				if (DalmelorLib.IsDebugModeEnabled) {
					LogPlatform("lorvivio cache: popup image exists in cache");
				}
				
			} else {
				
				if (DalmelorLib.IsDebugModeEnabled) {
					LogPlatform("lorvivio cache: popup image DOWNLOADING");
				}
				
				// Downloading one image.
				Uri uri = new Uri(urlString);
				
				HttpWebRequest request = HttpWebRequest.Create(uri) as HttpWebRequest;
				DalmelorLib.SetRequestHeaders(request.Headers);

				using (WebResponse response = await request.GetResponseAsync()) {
					lock (_fileLock) {
						DalmelorFilePlatformHelpers.WriteWebResponseContentToFile(GetPopupImageFileName(urlString), response);
					}
				}

				LogPlatform("DownloadPopupImageAndCacheIt done");
			}
		} catch (Exception e) {
			LogPlatform("DownloadPopupImageAndCacheIt failed");
			if (DalmelorLib.IsDebugModeEnabled) {
				LogPlatform("DownloadPopupImageAndCacheIt: download failed: " + e.ToString());
			}
		}

	}

	private static void UnCachePopupImage(string urlString) {
		try {
			lock (_fileLock) {
				DalmelorFilePlatformHelpers.DeleteFileIfExists(GetPopupImageFileName(urlString));
			}

			if (DalmelorLib.IsDebugModeEnabled) {
				LogPlatform("UnCachePopupImage: image deleted");
			}
        } catch {
		}
	}

	/// <summary>
	/// new Uri throws on a relative or null string, and callers rely on their own try blocks for
	/// that case.
	/// </summary>
	internal static string GetPopupImageFileName(string urlString) {
		
		Uri uri = new Uri(urlString);
		string fileName = uri.Segments[uri.Segments.Length-1];
        
		return fileName;
	}

	internal static bool DoesPopupImageFileExists(string urlString) {
		string fileName = GetPopupImageFileName(urlString);
		return DalmelorFilePlatformHelpers.DoesFileExists(fileName);
	}

	private static List<long> _cachedAlreadyUsedPopups = new List<long>();
	private static object _lockCachedAlreadyUsedPopups = new object();

	private static object _lockIsInitialized = new object();
	private static bool _isInitialized = false;

	private static PopupResult _cachedPopup = null;

	private static System.Random _rand = new System.Random();

	internal static void LogPopupView(PopupResult popup) {
		LogPlatform("LogPopupView");
		if (popup != null) {
			enqueuedPopupActions.Add(new PopupLogInfo(){action = "view", popupResult = popup});

			popup.MarkWasShownToUser();
		}
	}

	internal static void LogPopupClick(PopupResult popup) {
		LogPlatform("LogPopupClick");
		if (popup != null) {
			enqueuedPopupActions.Add(new PopupLogInfo(){action = "click", popupResult = popup});
		}
	}
		
	private static void LogPopupActionAsync(PopupResult popup, string action) {

		LogPlatform("LogPopupAction: " + action);
		if (DalmelorLib.IsDebugModeEnabled) {
			DalmelorLib.AssertThatDalmelorWasFullySetup();
			DalmelorLib.AssertThatOnActivatedWasCalled();
		}
		if (!DalmelorLib.IsValidSessionId) {
			LogPlatform("LogPopupAction: Invalid session id, will not log");
			return;
		}

		// The async lambda binds to Task(Action), so t completes at the lambda's first await.
		// Nothing can observe when the request actually finishes, and any error must be handled
		// inside the lambda.
		Task t = new Task( async () => {
			try {
				StringBuilder url = new StringBuilder(DalmelorLib.POPUP_LOG_URL);
				url.Append("?");
				url.Append("session=");
				url.Append(WebUtility.UrlEncode(DalmelorLib.GetSessionId().ToString(CultureInfo.InvariantCulture)));
				url.Append("&popup=");
				url.Append(WebUtility.UrlEncode(popup.id.ToString()));
				url.Append("&action=");
				url.Append(WebUtility.UrlEncode(action));
				url.Append("&nonce=");
				// The random value from 0 to 999999 makes repeated reports of the same popup and
				// action use different URLs. The generator is shared by parallel reports, so it is
				// locked.
				lock (_rand) {
					url.Append(_rand.Next(1000000));
				}

				HttpWebRequest request = HttpWebRequest.Create(url.ToString()) as HttpWebRequest;
				DalmelorLib.SetRequestHeaders(request.Headers);
				using (WebResponse response = await request.GetResponseAsync()) {
					using (StreamReader sr = new StreamReader (response.GetResponseStream())) {
						string nextLine = string.Empty;
						while((nextLine = sr.ReadLine()) != null) {
							// Any response line containing "error", in any letter case, is shown
							// to the user as a platform message.
							if (nextLine != null && nextLine.ToLower().Contains("error")) {
								DalmelorLib.ShowPlatformPopupMessage("Popup click failed: " + nextLine);
							}
						}
					}
				}
				LogPlatform("LogPopupAction finished url call: " + action);
			} catch (WebException) {
			} catch (Exception e) {
				LogPlatform("LogPopupAction: Error Logging: " + e.Message);
			}
		});
		t.Start();

	}

	private static string convertLongArrayToStringList(List<long> ids) {
		StringBuilder stringId = new StringBuilder();
		for (int i = 0; i < ids.Count; i++) {
			if (i + 1 < ids.Count) {
				stringId.Append(ids[i] + ",");
			} else {
				stringId.Append(ids[i]);
			}
		}
		return stringId.ToString();
	}

	private static void LogPlatform(String message) {
		DalmelorLib.LogPlatform("dalmelor_popups: " + message);
	}

	#endregion
}
}
