using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Dalmelor.Mediation;

namespace Dalmelor
{
    public static class DalmelorLib
    {
        private static readonly string GENERAL_SESSION_ERROR = "GENERAL_SESSION_ERROR";
        private class URLsProductionServer
        {
            public const string SESSION_URL = "https://data.adserver.example/session";
            public const string ADREQ_URL = "https://data.adserver.example/adrequest";
            public const string PROMO_REQUEST_URL = "https://data.adserver.example/promo";
            public const string PROMO_LOG_URL = "https://data.adserver.example/promolog";
            public const string POPUP_REQUEST_URL = "https://data.adserver.example/popup";
            public const string POPUP_LOG_URL = "https://data.adserver.example/popuplog";
            public const string PUSH_TOKEN_REGISTER_URL = "https://data.adserver.example/push/register";
            public const string PUSH_LOG_URL = "https://data.adserver.example/push/log";
        }

        private class URLsTestServer
        {
            public const string SESSION_URL = "http://test.adserver.example/session";
            public const string ADREQ_URL = "http://test.adserver.example/adrequest";
            public const string PROMO_REQUEST_URL = "http://test.adserver.example/promo";
            public const string PROMO_LOG_URL = "http://test.adserver.example/promolog";
            public const string POPUP_REQUEST_URL = "http://test.adserver.example/popup";
            public const string POPUP_LOG_URL = "http://test.adserver.example/popuplog";
            public const string PUSH_TOKEN_REGISTER_URL = "http://test.adserver.example/push/register";
            public const string PUSH_LOG_URL = "http://test.adserver.example/push/log";
        }

        internal static string SESSION_URL;
        internal static string ADREQ_URL;
        internal static string PROMO_REQUEST_URL;
        internal static string PROMO_LOG_URL;
        internal static string POPUP_REQUEST_URL;
        internal static string POPUP_LOG_URL;
        internal static string PUSH_TOKEN_REGISTER_URL;
        internal static string PUSH_LOG_URL;

        /// <summary>
        /// What the promo request tells about the game; valid once the session has started.
        /// </summary>
        internal static string GAME_ID { get { return applicationKey; } }
        internal static string GAME_VERSION { get { return stateData.AppVersion; } }
        internal static PlatformType PLATFORM { get { return stateData.Platform; } }

        private const int STARTUP_DELAY_MS = 15;
        private const int BANNER_AD_REQUEST_DEFAULT_REFRESH_TIME = 31;
        private const int SESSION_RESTART_IN_HOURS = 12;
        private const long UNKNOWN_SESSION = 0;
        private const long INVALID_SESSION = -1;

        private static readonly Dictionary<DalmelorAdType, List<Capability>> BANNER_AD_CAPABILITIES = new Dictionary<DalmelorAdType, List<Capability>>
        {
            { DalmelorAdType.MoreBannerRectangle,  new List<Capability>
            {
                Capability.Banner_WIDTH_3_0__HEIGHT_1_0,
                Capability.FullPage_WIDTH_0_1_HEIGHT_0_7,
            }
            },
            { DalmelorAdType.MoreBanner320_50, new List<Capability>
            {
                Capability.Banner_WIDTH_6_4__HEIGHT_1_0,
            }
            },
            { DalmelorAdType.MoreInterstitial, new List<Capability>
            {
                Capability.FullPage_WIDTH_0_5_HEIGHT_0_8,
                Capability.FullPage_WIDTH_0_1_HEIGHT_0_7,
                Capability.FullPage_WIDTH_0_8_HEIGHT_0_3,
            }
            },
            { DalmelorAdType.MoreVideoRectangle, new List<Capability>
            {
                Capability.Banner_WIDTH_3_0__HEIGHT_1_0,
                Capability.FullPage_WIDTH_0_1_HEIGHT_0_7,
                Capability.Video,
            }
            },
        };

        public static bool LoadBannerAds { get; private set; }
        public static bool LoadCrossPromoAds { get; private set; }
        public static bool LoadPopupAds { get; private set; }
        public static bool DoesGameSupportPortraitMode { get; private set; }
        public static bool DoesGameSupportLandscapeMode { get; private set; }

        internal static DalmelorCommonCache _commonCache;

        internal static bool WasInitializedUsingInitializedHelperClass = false;
        internal static bool WasInitialized { get; private set; }
        private static OnNewSessionStarted _onNewSessionStarted;
        private static OnAdMediationLoaded _onAdMediationLoadedGameThreadCallback;

        private static List<Action> _gameThreadCallbacks = new List<Action>();
        private static object _lockForUpdateFunction = new object();
        internal static DalmelorState stateData { get; private set; }
        private static DateTime _timeWhenToForceStartNewSession;

        private static bool _wasActivatedCalled = false;

        private static AdDalmelorMode mode;
        private static System.Random rand = new System.Random();
        private static System.Net.HttpWebRequest sessionReq;
        private static string sessionError;
        public static long sessionId;
        internal static string applicationKey { get; private set; }

        private static object adRequestLock = new object();
        private static List<AdRequestQueueObject> adRequestQueue = new List<AdRequestQueueObject>();

        private static Type experimentType;

        internal class DebugMode
        {
            internal bool IsDebugModeEnabled;

            private bool _hasUpdateFunctionBeenCalled = false;
            private object _lock = new object();

            internal DebugMode(bool isDebugModeEnabled = false)
            {
                IsDebugModeEnabled = isDebugModeEnabled;

                if (IsDebugModeEnabled && !_hasUpdateFunctionBeenCalled)
                {
                    Task.Run(async delegate
                    {
                        await Task.Delay(10 * 1000);

                        lock (_lock)
                        {
                            if (IsDebugModeEnabled && !_hasUpdateFunctionBeenCalled)
                            {
                                // This can mean two things
                                // a) you are not calling the DalmelorLib.Update function in your main game update loop
                                // b) your phone/app is minimized and this update is not called
                                throw new DalmelorException("Dalmelor error: you are either a) not calling the Dalmelor.DalmelorLib.Update function in your main game update loop b) your phone/app is minimized and this update is not called. This issue will not happen in release !");
                            }
                        }
                    });
                }
            }

            internal void MarkThatUpdateFunctionHasBeenCalled()
            {
                lock (_debugMode._lock)
                {
                    _debugMode._hasUpdateFunctionBeenCalled = true;
                }
            }
        }

        private static DalmelorLib.DebugMode _debugMode = null;
        public static bool IsDebugModeEnabled
        {
            get
            {
                return _debugMode != null ? _debugMode.IsDebugModeEnabled : false;
            }
        }

        private static bool _wasPreinitCalled = false;

        /// <summary>
        /// Must be called on main thread
        /// </summary>
        public static void PreInitOnMainThread()
        {
            // A second start in one process (a new Main) waits until the work of the first has ended.
            Task.WaitAny(_startWork);
            _wasPreinitCalled = true;
            LogFilePathHelper.PreInitOnMainThread();
            DalmelorDeviceAndUserPlatformHelpers.PreInitOnMainThread();
            DalmelorFilePlatformHelpers.PreInitOnMainThread();
        }

        /// <summary>
        /// Initialize this bitch!
        /// </summary>
        /// <param name="isDebugBuild">Whether this build will run in debug mode. The test server may only be forced in debug mode.</param>
        public static void Initialize(bool isDebugBuild, PlatformType platform, bool loadBannerAds, bool loadCrossPromoAds, bool loadPopupAds, string applicationKey, bool appSupportsPortraitMode, bool appSupportsLandscapeMode, OnNewSessionStarted onNewSessionStarted, OnAdMediationLoaded onAdMediationLoadedGameThreadCallback, Type experimentStaticType = null, bool forceUseTestServer = false)
        {
            if (!_wasPreinitCalled)
            {
                throw new DalmelorCannotUseTestServerWhenDebuggerIsNotAttachedOrInRelaseMode($"DalmelorLib: preinit was not called!");
            }

            PreInitOnMainThread();

            OnAppActivated(); // automatically call this function

            _onNewSessionStarted = onNewSessionStarted;
            _onAdMediationLoadedGameThreadCallback = onAdMediationLoadedGameThreadCallback;
            _debugMode = new DebugMode(isDebugBuild);
            SetServerURLs(forceUseTestServer);

            if (!isDebugBuild && forceUseTestServer)
            {
                throw new DalmelorCannotUseTestServerWhenDebuggerIsNotAttachedOrInRelaseMode($"DalmelorLib: you cannot have the test server enabled in release build");
            }

            if (!WasInitializedUsingInitializedHelperClass)
            {
                throw new Exception("Error: Dalmelor must be initialized using the DalmelorInitialized class from now on!");
            }


            string infomsg = "Dalmelor version: " + GetDalmelorBuildVersion() + ", " +
                         "Build type: " + GetBuildTypeString() + ", " +
                         "Dalmelor app key: " + applicationKey + ", " +
                         "platform: " + platform.ToString() + ", " +
                         "is debug: " + isDebugBuild + ", " +
                         "is forceUseTestServer: " + forceUseTestServer + ", " +
                         "is loadBannerAds: " + loadBannerAds + ", " +
                         "is loadCrossPromoAds: " + loadCrossPromoAds + ", " +
                         "is loadPopupAds: " + loadPopupAds + ", " +
                         "session URL: " + SESSION_URL;

            DalmelorFileLogger.LogToConsoleAndFileAsync("dalmelor_core", infomsg, true);

            if (platform != PlatformType.AndroidAmazon && platform != PlatformType.AndroidGooglePlay)
            {
                throw new DalmelorWrongPlatformException("Wrong platform");
            }

            InitDebugChecks();

            DoesGameSupportPortraitMode = appSupportsPortraitMode;
            DoesGameSupportLandscapeMode = appSupportsLandscapeMode;

            LoadBannerAds = loadBannerAds;
            LoadCrossPromoAds = loadCrossPromoAds;
            LoadPopupAds = loadPopupAds;

            WasInitialized = true;

            // Every start of the game (also a second Main in one process) starts a new session.
            DalmelorLib.applicationKey = applicationKey;
            mode = AdDalmelorMode.Advertising;
            experimentType = experimentStaticType;

            IsSessionReady = false;
            RefreshTime = BANNER_AD_REQUEST_DEFAULT_REFRESH_TIME;

            DalmelorUserIdRetrieval.InitUserID_MainThread(platform, OnUserIdRetrieved);
        }

        private static Task _startWork = Task.CompletedTask;

        private static void OnUserIdRetrieved(PlatformType platform)
        {
            _startWork = Task.Run(() => InitDalmelorThread_WorkerThread(platform));
        }

        public delegate void OnAdMediationLoaded(AdMediationConfig mediationConfig);
        public delegate void OnNewSessionStarted();

        public static void Update(double deltaTimeInSeconds)
        {
            if (_debugMode.IsDebugModeEnabled)
            {
                _debugMode.MarkThatUpdateFunctionHasBeenCalled();
            }

            lock (_lockForUpdateFunction)
            {
                for (int i = 0; i < _gameThreadCallbacks.Count; i++)
                {
                    _gameThreadCallbacks[i].Invoke();
                }

                _gameThreadCallbacks.Clear();

                DalmelorPushNotifications.Update(deltaTimeInSeconds);
            }

            DalmelorPromoLib.Update();
            DalmelorPopupLib.Update();
        }

        public static void EnableLoggingExceptionsToServer(string appName, bool enable)
        {
            if (ErrorReportingState == null && IsDebugModeEnabled)
            {
                throw new Exception("bug, ErrorReportingState should not be null");
            }

            ErrorReportingState.IsReportingToServerEnabled = enable;
            Salad.DalmelorSaladEventLogger.SetAppNameAndVersion(appName);
        }

        public class DalmelorErrorReportingState
        {
            internal bool IsReportingToServerEnabled;
            internal bool RethrowExceptionToOS = true;
            internal string ErrorReportingAppName = "DALMELOR_NO_NAME";
            internal string ErrorReportingTag = "DALMELOR_NO_TAG";

            public DalmelorErrorReportingState(bool isReportingToServerEnabled, bool rethrowExceptionToOS, string errorReportingAppName, string errorReportingTag)
            {
                IsReportingToServerEnabled = isReportingToServerEnabled;
                RethrowExceptionToOS = rethrowExceptionToOS;
                ErrorReportingAppName = errorReportingAppName;
                ErrorReportingTag = errorReportingTag;

                if (ErrorReportingAppName == null)
                {
                    ErrorReportingAppName = "NULL";
                }

                if (ErrorReportingTag == null)
                {
                    ErrorReportingTag = "NULL";
                }
            }
        }

        internal static bool IsErrorReportingToServerEnabled;

        internal static DalmelorErrorReportingState ErrorReportingState = CreateDefaultErrorReportingState();

        public class DalmelorConnectionState
        {
            public string ActiveError;

            public DalmelorConnectionState()
            {
            }

            public string GetConnectionState(long sessionId)
            {
                if (ActiveError != null)
                {
                    return ActiveError;
                }

                if (IsValidSessionId)
                {
                    return "Connected to backend, all is OK";
                }

                return "Not connected yet..may take a few seconds";
            }
        }

        private static DalmelorConnectionState ConnectionState = new DalmelorConnectionState();

        public static string GetIsBackendConnectionOK()
        {
            return ConnectionState.GetConnectionState(sessionId);
        }

        public static void PrintConnectionState(Action<Action> printTask)
        {
            printTask(PrintConnectionState_UIThread);
        }

        private static void PrintConnectionState_UIThread()
        {
            string msg = GetIsBackendConnectionOK();
            LogPlatform("LORVIVIO Dalmelor Connection: " + msg);
        }

        public static int GetDalmelorBuildVersion()
        {
            return 8; // Must match header
        }

        public static long GetSessionId()
        {
            return sessionId;
        }

        public static long GetSessionCount()
        {
            if (_commonCache != null)
            {
                return _commonCache.SessionCount;
            }

            return 0;
        }

        public static string GetBuildTypeString()
        {
            var result = "RELEASE";

#if USE_TEST_SERVER
            result = "STAGING";
#elif DEBUG
            result = "DEBUG";
#endif


            return result;
        }

        public static bool GetIsDebugOrStagingBuildIndependentOfDalmelorFlags()
        {
#if DEBUG || USE_TEST_SERVER
        return true;
#else
            return false;
#endif
        }

        public static string GetUserID_ValidOnlyAfterSessionStart()
        {
            try
            {
                if (stateData != null && stateData.UserId != null)
                {
                    return stateData.UserId;
                }
            }
            catch
            {
                // ignored
            }

            return string.Empty;
        }

        public static string GetUserID_AlwaysValid()
        {
            string result = GetUserID_ValidOnlyAfterSessionStart();

            if (result == null || result.Length <= 0)
            {
                // use fallback mechanism = use UserID before session is started
                result = DalmelorDeviceAndUserPlatformHelpers.GetUserID_PlatformImplementation();

                if (result == null || result.Length <= 0)
                {
                    result = string.Empty;
                }
            }

            return result;
        }

        public static string GetApplicationKey()
        {
            return DalmelorLib.applicationKey;
        }

        public static string GetLanguageCode()
        {
            if (stateData != null)
            {
                return stateData.Region;
            }

            return DalmelorDeviceAndUserPlatformHelpers.GetLanguageCode_ValidAfterPreinitCall_PlatformImplementation();
        }

        public static string GetCountryGeographicTwoLetterCode()
        {
            return DalmelorDeviceAndUserPlatformHelpers.GetTwoLetterCountryGeoCountryCode_ValidAfterPreinitCall_PlatformImplementation();
        }

        public static string GetDeviceAndSessionInfoForCrashReport()
        {
            try
            {
                string userInfoSb = "Invalid Dalmelor User Info ## ";

                try
                {
                    userInfoSb = "Dalmelor User Info:   " + "UserID: " + GetUserID_ValidOnlyAfterSessionStart() + ";  SessionID: " + GetSessionId() + ";  LanguageCode: " + GetLanguageCode() + ";  GeoRegion: " + GetCountryGeographicTwoLetterCode() + " ## ";
                }
                catch (Exception e)
                {
                    userInfoSb = "Invalid Dalmelor User Info: " + e + " ## ";
                }

                return userInfoSb + " ## " + DalmelorDeviceAndUserPlatformHelpers.GetDeviceInfo_PlatformImplementation();
            }
            catch (Exception e)
            {
                return "GetDeviceInfo invalid, excetption: " + e + "###\n";
            }
        }

        public static string GetLogTagPushNotifications()
        {
            return "lorvivio_notifications";
        }

        public static bool IsSessionReady { get; private set; }

        public static bool IsValidSessionId
        {
            get { return (sessionId != INVALID_SESSION) && (sessionId != UNKNOWN_SESSION); }
        }

        public static int RefreshTime { get; private set; }

        public static void AssertThatDalmelorWasFullySetup()
        {
            if (!WasInitialized)
            {
                throw new DalmelorNotInitializedException("Dalmelor is not initialized, DalmelorLib.Initialize not called");
            }
        }

        public static void AssertThatOnActivatedWasCalled()
        {
        }

        private static void SetServerURLs(bool useTestServer)
        {
            if (_debugMode.IsDebugModeEnabled)
            {
                // safety check
                if (URLsTestServer.SESSION_URL.StartsWith("https"))
                {
                    throw new Exception("test server url must not use https but just http!");
                }

                if (URLsTestServer.ADREQ_URL.StartsWith("https"))
                {
                    throw new Exception("test server url must not use https but just http!");
                }

                if (URLsTestServer.PROMO_REQUEST_URL.StartsWith("https"))
                {
                    throw new Exception("test server url must not use https but just http!");
                }

                if (URLsTestServer.PROMO_LOG_URL.StartsWith("https"))
                {
                    throw new Exception("test server url must not use https but just http!");
                }

                if (URLsTestServer.POPUP_REQUEST_URL.StartsWith("https"))
                {
                    throw new Exception("test server url must not use https but just http!");
                }

                if (URLsTestServer.POPUP_LOG_URL.StartsWith("https"))
                {
                    throw new Exception("test server url must not use https but just http!");
                }

                if (URLsTestServer.PUSH_TOKEN_REGISTER_URL.StartsWith("https"))
                {
                    throw new Exception("test server url must not use https but just http!");
                }

                if (URLsTestServer.PUSH_LOG_URL.StartsWith("https"))
                {
                    throw new Exception("test server url must not use https but just http!");
                }
            }

            SESSION_URL = ServerFromSetting(useTestServer ? URLsTestServer.SESSION_URL : URLsProductionServer.SESSION_URL);
            ADREQ_URL = ServerFromSetting(useTestServer ? URLsTestServer.ADREQ_URL : URLsProductionServer.ADREQ_URL);
            PROMO_REQUEST_URL = ServerFromSetting(useTestServer ? URLsTestServer.PROMO_REQUEST_URL : URLsProductionServer.PROMO_REQUEST_URL);
            PROMO_LOG_URL = ServerFromSetting(useTestServer ? URLsTestServer.PROMO_LOG_URL : URLsProductionServer.PROMO_LOG_URL);
            POPUP_REQUEST_URL = ServerFromSetting(useTestServer ? URLsTestServer.POPUP_REQUEST_URL : URLsProductionServer.POPUP_REQUEST_URL);
            POPUP_LOG_URL = ServerFromSetting(useTestServer ? URLsTestServer.POPUP_LOG_URL : URLsProductionServer.POPUP_LOG_URL);
            PUSH_TOKEN_REGISTER_URL = ServerFromSetting(useTestServer ? URLsTestServer.PUSH_TOKEN_REGISTER_URL : URLsProductionServer.PUSH_TOKEN_REGISTER_URL);
            PUSH_LOG_URL = ServerFromSetting(useTestServer ? URLsTestServer.PUSH_LOG_URL : URLsProductionServer.PUSH_LOG_URL);
        }

        /// <summary>
        /// The URL on the server that the DALMELOR_SERVER_URL setting names (scheme, host and
        /// port, e.g. http://127.0.0.1:5000), with the same path; unchanged without the setting.
        /// </summary>
        private static string ServerFromSetting(string url)
        {
            string server = Environment.GetEnvironmentVariable("DALMELOR_SERVER_URL");
            return string.IsNullOrEmpty(server) ? url : server.TrimEnd('/') + new Uri(url).AbsolutePath;
        }

        private static void NotifyThatAdMediationIsReadyInCache()
        {
            lock (_lockForUpdateFunction)
            {
                _gameThreadCallbacks.Add(CallbackHelper_OnAdMediationLoaded);
            }
        }

        private static void CallbackHelper_OnSessionStarted()
        {
            // might happen when someone does not actually finish SDK setup ...
            if (_onNewSessionStarted == null)
            {
                return;
            }

            _onNewSessionStarted();
        }

        private static void CallbackHelper_OnAdMediationLoaded()
        {
            AdMediationConfig mediationConfig = null;

            if (_commonCache != null && _commonCache.AdMediationConfig != null)
            {
                mediationConfig = _commonCache.AdMediationConfig;
            }
            else
            {
                // Create demu config was return to avoid errors.
                mediationConfig = new AdMediationConfig();
            }

            // might happen when someone does not actually finish SDK setup ...
            if (_onAdMediationLoadedGameThreadCallback == null)
            {
                return;
            }

            _onAdMediationLoadedGameThreadCallback(mediationConfig);
        }

        internal static class LogFilePathHelper
        {
            private static string _unityCacheFilePath = null;

            public static void PreInitOnMainThread()
            {
                GetCacheFilePath();
            }

            public static string GetCacheFilePath()
            {
                if (_unityCacheFilePath == null)
                {
                    try
                    {
                        _unityCacheFilePath = Application.temporaryCachePath;
                    }
                    catch (Exception)
                    {
                    }
                }

                return _unityCacheFilePath;
            }
        }

        [Serializable]
        internal class DalmelorCommonCache
        {
            internal const string CACHE_DATAFILE = "wombatcache.dat";

            private const string JSON_NAME_SESSION_COUNT = "sessionCount";

            [SerializeField] volatile int _sessionCount;
            [SerializeField] volatile AdMediationConfig _mediationConfig;

            public void OnNewSessionStartedSuccessfully(AdMediationConfig mediationConfig)
            {
                DalmelorFileLogger.LogToConsoleAndFileAsync("dalmelor_core", $"OnNewSessionStartedSuccessfully", true);

                lock (DalmelorLib._lockForUpdateFunction)
                {
                    _sessionCount++;
                    _mediationConfig = mediationConfig;
                    DalmelorLib._gameThreadCallbacks.Add(CallbackHelper_OnSessionStarted);
                    DalmelorLib.NotifyThatAdMediationIsReadyInCache();
                }
            }

            public int SessionCount
            {
                get { return _sessionCount; }
            }

            public AdMediationConfig AdMediationConfig
            {
                get { return _mediationConfig; }
            }

            public static void SaveCache(string filePath, DalmelorLib.DalmelorCommonCache cacheToSave)
            {
                try
                {
                    var json = JsonUtility.ToJson(cacheToSave);

                    var bytes = System.Text.Encoding.ASCII.GetBytes(json);
                    DalmelorFilePlatformHelpers.WriteContentsToFile(filePath, bytes);
                }
                catch (Exception)
                {
                }
            }

            public static DalmelorCommonCache LoadCache(string filePath)
            {
                try
                {
                    string json = DalmelorFilePlatformHelpers.ReadFile(filePath);

                    DalmelorCommonCache result = JsonUtility.FromJson<DalmelorCommonCache>(json);

                    if (result != null)
                    {
                        return result;
                    }

                    return new DalmelorCommonCache();
                }
                catch (Exception)
                {
                    if (IsDebugModeEnabled)
                    {
                        LogPlatform("fail parsing cached json");
                    }
                    return new DalmelorCommonCache();
                }
            }
        }

        internal class AdRequestQueueObject
        {
            public Action<AdData, bool> adDataAction;
            public DalmelorAdType customType;

            public AdRequestQueueObject(Action<AdData, bool> adDataAction, DalmelorAdType customType)
            {
                this.adDataAction = adDataAction;
                this.customType = customType;
            }
        }

        internal static void RequestAd( Action<AdData, bool> dataReceiver, DalmelorAdType type)
        {
            if (!WasInitialized && IsDebugModeEnabled)
            {
                throw new DalmelorNotInitializedException("dalmelor not initialized 1");
            }

            if (!LoadBannerAds)
            {
                return;
            }

            lock (adRequestLock)
            {
                // there was an error creating the session...just error back
                if (sessionId == INVALID_SESSION)
                {
                    bool result = false;
                    dataReceiver(new AdData("Cannot connect to adwombat"), result);
                }
                else if (sessionId == UNKNOWN_SESSION)
                {
                    adRequestQueue.Add(new AdRequestQueueObject(dataReceiver, type));
                }
                else
                {
                    Task.Run(async () => await DoRequestAd_WorkerThread(dataReceiver, type));
                }
            }
        }
        public static void OnAppActivated()
        {
            _wasActivatedCalled = true;

            // invokes an ad session message if needed, once the first session has set up the state
            if (stateData != null)
            {
                Task _ = CheckIfNewSessionShouldBeStarted();
            }
        }

        public static void OnAppDeactivated()
        {
        }

        private static async Task DoRequestAd_WorkerThread(Action<AdData, bool> dataReceiver, DalmelorAdType type)
        {
            if (!WasInitialized && IsDebugModeEnabled)
            {
                throw new DalmelorNotInitializedException("dalmelor not initialized 2");
            }

            AdData adData = new AdData(dataReceiver);

            try
            {
                StringBuilder sb = new StringBuilder(ADREQ_URL);
                sb.Append("?");
                sb.Append("session=");
                sb.Append(WebUtility.UrlEncode(sessionId.ToString(CultureInfo.InvariantCulture)));
                sb.Append("&appkey=");
                sb.Append(WebUtility.UrlEncode(applicationKey));
                sb.Append("&type=");
                sb.Append(((int)type).ToString(CultureInfo.InvariantCulture));
                if (BANNER_AD_CAPABILITIES.ContainsKey(type))
                {
                    sb.Append("&cap=");
                    sb.Append(string.Join(",", BANNER_AD_CAPABILITIES[type]));
                }
                sb.Append("&nonce=");
                lock (rand)
                {
                    sb.Append(rand.Next(1000000));
                }

                var req = WebRequest.Create(sb.ToString()) as HttpWebRequest;

                SetRequestHeaders(req.Headers);
                
                using (var resp = await req.GetResponseAsync ())
                {
                    using (var stream = new StreamReader(resp.GetResponseStream()))
                    {
                        string error = null;

                        string line = string.Empty;
                        while ((line = stream.ReadLine()) != null)
                        {
                            if (line.StartsWith("result:"))
                            {
                                // we don't really need this field. This is currently not parsed
                            }
                            else if (line.StartsWith("error:"))
                            {
                                error = line.Substring(line.IndexOf(":") + 1);
                            }
                            else if (line.StartsWith("type:"))
                            {
                                adData.ResponseType = (ResponseType)int.Parse(line.Substring(line.IndexOf(":") + 1));
                            }
                            else if (line.StartsWith("url:"))
                            {
                                adData.ClickUrl = line.Substring(line.IndexOf(":") + 1);
                            }
                            else if (line.StartsWith("image:"))
                            {
                                adData.ImageUrl = line.Substring(line.IndexOf(":") + 1);
                            }
                            else if (line.StartsWith("marketid:"))
                            {
                                adData.MarketId = line.Substring(line.IndexOf(":") + 1);
                            }
                            else if (line.StartsWith("somapublisherid:"))
                            {
                                string foo = line.Substring(line.IndexOf(":") + 1);
                                int.TryParse(foo, out adData.SomaPublisherId);
                            }
                            else if (line.StartsWith("somaadspaceid:"))
                            {
                                string foo = line.Substring(line.IndexOf(":") + 1);
                                int.TryParse(foo, out adData.SomaAdSpaceId);
                            }
                            else if (line.StartsWith("velistag:"))
                            {
                                adData.VelisKey = WebUtility.UrlDecode(line.Substring(line.IndexOf(":") + 1));
                            }
                            else if (line.StartsWith("fallback:"))
                            {
                                adData.Fallback = Capability.ParseCapabilityString(line.Substring(line.IndexOf(":") + 1));
                            }
                        }

                        if (error != null)
                        {
                            ConnectionState.ActiveError = error;
                            // when error in response, fallback to full page
                            // for test PNs
                            adData.FinishAndFallback(error);
                        }
                        else if (adData.ResponseType == ResponseType.StandardWPBanner && (adData.ImageUrl != null))
                        {
                            adData.Finish();
                        }
                        else if (adData.ResponseType == ResponseType.FallbackToStandardWPBanner && (adData.ImageUrl != null))
                        {
                            adData.Finish();
                        }
                        else if (adData.ResponseType == ResponseType.AdsHidden)
                        {
                            adData.Finish();
                        }
                        else
                        {
                            adData.FinishAndFallback("Reporting no ad!");
                        }
                    }
                }
            }
            catch (WebException)
            {
                adData.FinishAndFallback("WebException while requesting ad, check internet connection");
            }
            catch (Exception)
            {
                adData.FinishAndFallback("Exception while requesting ad");
            }
        }

        private static string GetOSVersionString()
        {
            return "win10uwp";
        }

        private static async Task SendSessionStart_WorkerThread()
        {
            sessionId = UNKNOWN_SESSION;
            sessionError = null;
            ConnectionState.ActiveError = null;
            
            if (!WasInitialized && IsDebugModeEnabled)
            {
                throw new DalmelorNotInitializedException("dalmelor not initialized 3");
            }

            StringBuilder sessionBuilder = new StringBuilder(SESSION_URL);
            sessionBuilder.Append("?");
            sessionBuilder.Append("userid=");
            sessionBuilder.Append(WebUtility.UrlEncode(stateData.UserId));
            sessionBuilder.Append("&appkey=");
            sessionBuilder.Append(WebUtility.UrlEncode(applicationKey));
            sessionBuilder.Append("&region=");
            sessionBuilder.Append(WebUtility.UrlEncode(stateData.Region));
            sessionBuilder.Append("&model=");
            sessionBuilder.Append(WebUtility.UrlEncode(stateData.Model));
            sessionBuilder.Append("&osversion=");
            sessionBuilder.Append(WebUtility.UrlEncode(stateData.OsVersion));
            sessionBuilder.Append("&platform=");
            sessionBuilder.Append(WebUtility.UrlEncode(stateData.Platform.ToString()));
            sessionBuilder.Append("&libversion=");
            sessionBuilder.Append(DalmelorLib.GetDalmelorBuildVersion());
            sessionBuilder.Append("&nonce=");
            sessionBuilder.Append(rand.Next(1000000));

            if (experimentType != null)
            {
                var values = Enum.GetValues(experimentType);
                var random = values.GetValue(rand.Next(values.Length));

                sessionBuilder.Append("&experiment=");
                sessionBuilder.Append(random);
            }

            try
            {
                sessionReq = WebRequest.Create(sessionBuilder.ToString()) as HttpWebRequest;
                DalmelorLib.SetRequestHeaders(sessionReq.Headers);

                using (WebResponse resp = await sessionReq.GetResponseAsync())
                {
                    try
                    {
                        using (var intermediateTextStream = new StreamReader(resp.GetResponseStream()))
                        {
                            string line;
                            while ((line = intermediateTextStream.ReadLine()) != null)
                            {
                                if (line.StartsWith("session:"))
                                {
                                    long.TryParse(line.Substring(line.IndexOf(":") + 1), out sessionId);
                                }
                                else if (line.StartsWith("error:"))
                                {
                                    sessionError = line.Substring(line.IndexOf(":") + 1);
                                    ConnectionState.ActiveError = sessionError;
                                }
                                else if (line.StartsWith("adDalmelorMediation:"))
                                {
                                    string content = line.Substring(line.IndexOf(":") + 1);
                                    int index = content.IndexOf(":");
                                    try
                                    {
                                        if (index > 0)
                                        {
                                            _commonCache.OnNewSessionStartedSuccessfully(JsonUtility.FromJson<AdMediationConfig>(content));
                                        }
                                        else
                                        {
                                            ConnectionState.ActiveError = "No ad mediation JSON";
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // Something went wrong while parsing Ad Mediation, set connection error message and invoke DALMELOR session message.
                                        ConnectionState.ActiveError = "Failed while handling Ad Mediation JSON";
                                        _commonCache.OnNewSessionStartedSuccessfully(null);
                                    }
                                }
                            }
                            //Handling special cases like no internet, etc.
                            if (string.IsNullOrEmpty(ConnectionState.ActiveError))
                            {
                                if (sessionId == UNKNOWN_SESSION && string.IsNullOrEmpty(sessionError))
                                {
                                    ConnectionState.ActiveError = GENERAL_SESSION_ERROR;
                                }
                                else if (sessionId == INVALID_SESSION)
                                {
                                    ConnectionState.ActiveError = sessionError;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ConnectionState.ActiveError = e.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                if (IsDebugModeEnabled)
                {
                    ConnectionState.ActiveError = e.ToString();
                    LogPlatform(e.Message);
                }

                // possibly a connection issue?
                sessionId = INVALID_SESSION;
                sessionError = e.Message;
                ConnectionState.ActiveError = e.Message;
            }

            IsSessionReady = IsValidSessionId;

            lock (adRequestLock)
            {
                foreach (AdRequestQueueObject queueObject in adRequestQueue)
                {
                    if (!IsValidSessionId)
                    {
                        bool result = false;
                        queueObject.adDataAction(new AdData("Cannot connect to ad dalmelor"), result);
                    }
                    else
                    {
                        Task.Run(() => DoRequestAd_WorkerThread(queueObject.adDataAction, queueObject.customType));
                    }
                }
                adRequestQueue.Clear();
            }
        }

        private static void SetupState(PlatformType platform)
        {
            stateData = new DalmelorState(platform);
            stateData.InitBasedOnPlatform();
        }

        /// <summary>
        /// Initializes the dalmelor thread, called by the user from a worker thread
        /// </summary>
        /// <returns>The dalmelor thread.</returns>
        /// <param name="platform">Platform.</param>
        private static async Task InitDalmelorThread_WorkerThread(PlatformType platform)
        {
            if (!WasInitialized && IsDebugModeEnabled)
            {
                throw new DalmelorNotInitializedException("dalmelor not initialized 4");

            }

            _commonCache = DalmelorCommonCache.LoadCache(DalmelorCommonCache.CACHE_DATAFILE);

            SetupState(platform);
            _timeWhenToForceStartNewSession = GetNextTimeAtWhichToRestartSession();
            await SendSessionStart_WorkerThread();

            // if we got external promo requests, we also want to start the ad lib straight away
            if (LoadCrossPromoAds)
            {
                await DalmelorPromoLib.Initialize();
            }

            if (LoadPopupAds)
            {
                await DalmelorPopupLib.Initialize();
            }
        }
        /// <summary>
        /// Opens the full URL in native os browser
        /// </summary>
        /// <param name="fullMarketURL">Full market URL.</param>
        public static void OpenFullURLInNativeOSBrowser(string fullMarketURL)
        {
            //if use all option, result will be the android store choice
            Application.OpenURL(fullMarketURL);
        }

        /// <summary>
        /// Detects the and launch store.
        /// </summary>
        /// <param name="packageName">Package name.</param>
        public static void DetectAndLaunchStore(string packageName)
        {
            Application.OpenURL("market://details?id=" + packageName);
        }

        /// <summary>
        /// Logs the platform.
        /// </summary>
        /// <param name="message">Message.</param>
        public static void LogPlatform(string message)
        {
            try
            {
#if DEBUG || ENABLE_DALMELOR_DEBUG_MESSAGES
                DalmelorFileLogger.LogToConsoleAndFileAsync ("dalmelor_core", message, true);
#endif
            }
            catch
            {
            }
        }


        /// <summary>
        /// Default error reporting state constructor: disable exception report, rethrow on. Disable exception logging, although this should be enabled when you build for the store, but it is disabled so that the game developer has a chance to fake state data
        /// </summary>
        private static DalmelorErrorReportingState CreateDefaultErrorReportingState()
        {
            return new DalmelorErrorReportingState(false /*Enuse exception logging off*/, true /*rethrow on*/, string.Empty, string.Empty);
        }

        internal static bool IsSessionRestartPending()
        {
            return DateTime.Now >= _timeWhenToForceStartNewSession;
        }

        private static async Task CheckIfNewSessionShouldBeStarted()
        {
            if (IsSessionRestartPending())
            {
                _timeWhenToForceStartNewSession = GetNextTimeAtWhichToRestartSession();
                await SendSessionStart_WorkerThread();
            }
        }

        private static DateTime GetNextTimeAtWhichToRestartSession()
        {
            return DateTime.Now.AddHours(SESSION_RESTART_IN_HOURS);
        }

        private static void InitDebugChecks()
        {
            //Unity Debugging
            if (IsDebugModeEnabled)
            {
                Task.Delay(60000).ContinueWith(delegate (Task obj)
                {
                    AssertThatOnActivatedWasCalled();
                });
            }
        }

        /// <summary>
        /// Base64encodes<returns>The encode.</returns>
        /// <param name="plainText">Plain text.</param>
        /// https://stackoverflow.com/questions/11743160/how-do-i-encode-and-decode-a-base64-string/11743162#11743162
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

#if !UWP
        static AndroidJavaObject _androidContext;
        static string _androidToastMessage;

        static void showAndroidToast()
        {
            // https://blogs.unity3d.com/2011/09/16/accessing-android-functionality/
            AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");
            AndroidJavaObject msgObject = new AndroidJavaObject("java.lang.String", _androidToastMessage);
            AndroidJavaObject toast = toastClass.CallStatic<AndroidJavaObject>("makeText", _androidContext, msgObject, toastClass.GetStatic<int>("LENGTH_SHORT"));
            toast.Call("show");
        }

        /// <summary>
        /// Show a popup message on Android specifically.
        /// Invalid usage examples: calling this when the app is not in focus.
        /// </summary>
        /// <param name="errorMessage">Error message.</param>
        public static void ShowPlatformPopupMessage(string errorMessage)
        {
        }
#endif

        public static void LogDalmelorExceptionToConsoleAndDiskAndShowNotification(string tag, string message, Exception e)
        {
            DalmelorFileLogger.LogToConsoleAndFileBlocking_UnsafeUseOnlyInDebug(tag, message + "\n" + e, true);
            ShowPlatformPopupMessage(tag + " : " + message);
        }

        public static void SetRequestHeaders(WebHeaderCollection headers)
        {
            string appKey = applicationKey;
            if (appKey == null || appKey.Length <= 0)
            {
                appKey = "NULL";
            }

            headers["X-LORVIVIO-AppKey"] = WebUtility.UrlEncode(appKey);
            headers["X-LORVIVIO-LibVer"] = WebUtility.UrlEncode("" + DalmelorLib.GetDalmelorBuildVersion());
        }

        private static void BadPlatform()
        {
            throw new Exception("Fail: bad platform, if you have windows platform: use UWP instead.");
        }
    }

    [Serializable]
    public class DalmelorActivatedNotCalledException : Exception
    {
        public DalmelorActivatedNotCalledException(string message)
            : base(message)
        {
        }
    }
}
