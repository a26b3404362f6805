/*
 * Collects keys, ad options, orientation flags and two callbacks through chained setters, then
 * validates them and hands everything to DalmelorLib.Initialize in one call.
 * PrepareForInitialization creates the builder, each setter returns the same instance, and
 * FinishInitialization must be called last. FinishInitialization picks the platform, sets the
 * debug and test-server flags from DalmelorLib, and then chooses one of six keys from that
 * platform and build type. Any missing key, callback or orientation throws before the library is
 * touched.
 */
using System;
using UnityEngine;

namespace Dalmelor
{
    /// <summary>
    /// Initializer for Dalmelor AB/EXP system. Builds based on the best path for the platform type
    /// Uses chained methods to set things up. Example:
    /// DalmelorInitializer.PrepareForInitialization()
    ///          .SetApplicationKeyUWPServerProduction(uwpKeyServer)
    ///          .SetApplicationKeyUWPServerDebugAndStaging(uwpKeyStaging)
    ///          .SetApplicationKeyAmazonServerProduction(amazonKeyServer)
    ///          .SetApplicationKeyAmazonServerDebugAndStaging(amazonKeyStaging)
    ///          .SetApplicationKeyGooglePlayServerProduction(androidKeyServer)
    ///          .SetApplicationKeyGooglePlayServerDebugAndStaging(androidKeyStaging)
    ///          .SetLoadAdsBanner()
    ///          .SetLoadAdsPopup()
    ///          .SetLoadAdsPromoGrid()
    ///          .SetHandlerNewSessionStarted(this.StartEntrypointAds)
    ///          .SetHandlerMediationLoaded(this.OnMediationLoaded)
    ///          .SetSupportedOrientations(true, true)
    ///          .FinishInitialization();
    /// </summary>
    public class DalmelorInitializer
    {
        /// <summary>
        /// Production keys, returned by the key lookup only when the build is not debug or staging.
        /// </summary>
        private string uwpKey;
        private string androidKey;
        private string amazonKey;

        /// <summary>
        /// Debug and staging keys, returned by the key lookup when isDebugBuild is true.
        /// </summary>
        private string debugUwpKey;
        private string debugAndroidKey;
        private string debugAmazonKey;

        /// <summary>
        /// These flags start false and the setters can only turn them on, so an option not
        /// requested stays off.
        /// </summary>
        private bool loadBannerAds;
        private bool loadCrossPromoAds;
        private bool loadPopupAds;
        private bool appSupportsPortraitMode;
        private bool appSupportsLandscapeMode;

        /// <summary>
        /// Both are written together in FinishInitialization from one DalmelorLib query, so they
        /// always hold the same value when Initialize is called.
        /// </summary>
        private bool isDebugBuild;
        private bool forceUseTestServer;

        /// <summary>
        /// Passed to DalmelorLib.Initialize as it stands; no method in this class assigns it.
        /// </summary>
        private Type experimentStaticType;

        /// <summary>
        /// FinishInitialization replaces this default before any key lookup; the lookup would throw
        /// for it because it matches none of its three branches.
        /// </summary>
        private PlatformType platform = PlatformType.Windows8Emulator;

        /// <summary>
        /// Both callbacks must be non-null or FinishInitialization throws.
        /// </summary>
        private DalmelorLib.OnNewSessionStarted onNewSessionStarted;
        private DalmelorLib.OnAdMediationLoaded onAdMediationLoaded;

        /// <summary>
        /// Private, so instances come only from PrepareForInitialization.
        /// </summary>
        private DalmelorInitializer()
        {
        }

        public static DalmelorInitializer PrepareForInitialization()
        {
            return new DalmelorInitializer();
        }

        /// <summary>
        /// Key setters overwrite without checking, so the last call wins; only the key for the
        /// selected platform and build type is checked, in FinishInitialization.
        /// </summary>
        public DalmelorInitializer SetApplicationKeyUWPServerProduction(string key)
        {
            uwpKey = key;
            return this;
        }

        public DalmelorInitializer SetApplicationKeyAmazonServerProduction(string key)
        {
            amazonKey = key;
            return this;
        }

        public DalmelorInitializer SetApplicationKeyGooglePlayServerProduction(string key)
        {
            androidKey = key;
            return this;
        }

        public DalmelorInitializer SetApplicationKeyUWPServerDebugAndStaging(string key)
        {
            debugUwpKey = key;
            return this;
        }

        public DalmelorInitializer SetApplicationKeyAmazonServerDebugAndStaging(string key)
        {
            debugAmazonKey = key;
            return this;
        }

        public DalmelorInitializer SetApplicationKeyGooglePlayServerDebugAndStaging(string key)
        {
            debugAndroidKey = key;
            return this;
        }

        /// <summary>
        /// Calling it more than once has the same effect as calling it once.
        /// </summary>
        public DalmelorInitializer SetLoadAdsBanner()
        {
            loadBannerAds = true;
            return this;
        }

        public DalmelorInitializer SetLoadAdsPromoGrid()
        {
            loadCrossPromoAds = true;
            return this;
        }

        public DalmelorInitializer SetLoadAdsPopup()
        {
            loadPopupAds = true;
            return this;
        }

        public DalmelorInitializer SetHandlerNewSessionStarted(DalmelorLib.OnNewSessionStarted onNewSessionStarted)
        {
            this.onNewSessionStarted = onNewSessionStarted;
            return this;
        }

        public DalmelorInitializer SetHandlerMediationLoaded(DalmelorLib.OnAdMediationLoaded onAdMediationLoaded)
        {
            this.onAdMediationLoaded = onAdMediationLoaded;
            return this;
        }

        /// <summary>
        /// Both flags are passed to DalmelorLib.Initialize, and FinishInitialization throws if both
        /// are false.
        /// </summary>
        public DalmelorInitializer SetSupportedOrientations(bool AppSupportsPortraitMode, bool AppSupportsLandscapeMode)
        {
            appSupportsPortraitMode = AppSupportsPortraitMode;
            appSupportsLandscapeMode = AppSupportsLandscapeMode;

            if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            {
                if (!appSupportsPortraitMode)
                {
                }
            }
            if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeLeft)
            {
                if (!appSupportsLandscapeMode)
                {
                }
            }
            return this;
        }

        /// <summary>
        /// The order matters: the platform and isDebugBuild must be set before the key lookup,
        /// since the key chosen depends on both.
        /// </summary>
        public void FinishInitialization()
        {
            InitializePlatformBasedOnBuildType();


            // A debug or staging build therefore always uses the test server and the debug and
            // staging key; any other build uses production for both.
            if (DalmelorLib.GetIsDebugOrStagingBuildIndependentOfDalmelorFlags())
            {
                isDebugBuild = true;
                forceUseTestServer = true;
            }
            else
            {
                isDebugBuild = false;
                forceUseTestServer = false;
            }

            if (!appSupportsLandscapeMode && !appSupportsPortraitMode)
            {
                throw new NotImplementedException("no orienation set!");
            }

            // A null or empty key for the chosen platform and build type stops initialization. The
            // message names the platform, for example "no dalmelor key set for AndroidGooglePlay".
            if (GetKeyBasedOnPlatformAndBuildType() == null || GetKeyBasedOnPlatformAndBuildType().Length == 0)
            {
                throw new NotImplementedException("no dalmelor key set for " + platform);
            }

            // The callbacks are checked here, not in their setters, so passing null to a setter
            // only fails at this point.
            if (onAdMediationLoaded == null)
            {
                throw new NotImplementedException("no dalmelor mediation loaded function callback set");
            }

            if (onNewSessionStarted == null)
            {
                throw new NotImplementedException("no dalmelor session started function callback set");
            }

            if (!appSupportsLandscapeMode && !appSupportsPortraitMode)
            {
                throw new Exception("You didn't set any supported orientations when initializing dalmelor!");
            }
            // Set only after every check has passed. If any check throws, the flag stays unset and
            // DalmelorLib.Initialize is not called.
            Dalmelor.DalmelorLib.WasInitializedUsingInitializedHelperClass = true;

            // The key is looked up again here and matches the one checked above, because the
            // platform and isDebugBuild have not changed since.
            DalmelorLib.Initialize(isDebugBuild, platform, loadBannerAds, loadCrossPromoAds, loadPopupAds,
                GetKeyBasedOnPlatformAndBuildType(), appSupportsPortraitMode, appSupportsLandscapeMode,
                onNewSessionStarted, onAdMediationLoaded, experimentStaticType, forceUseTestServer);
        }

        /// <summary>
        /// Sets AndroidGooglePlay whatever the build, so the Amazon and Windows8 branches of the
        /// key lookup are not reached from FinishInitialization.
        /// </summary>
        private void InitializePlatformBasedOnBuildType()
        {
            platform = PlatformType.AndroidGooglePlay;
        }


        /// <summary>
        /// Maps the platform and isDebugBuild to one stored key. For example, with
        /// AndroidGooglePlay and isDebugBuild true it returns the key given to
        /// SetApplicationKeyGooglePlayServerDebugAndStaging, or null if that setter was never
        /// called.
        /// </summary>
        private string GetKeyBasedOnPlatformAndBuildType()
        {
            if (platform == PlatformType.AndroidGooglePlay)
            {
                if (isDebugBuild)
                {
                    return debugAndroidKey;
                }
                else
                {
                    return androidKey;
                }
            }

            else if (platform == PlatformType.AndroidAmazon)
            {
                if (isDebugBuild)
                {
                    return debugAmazonKey;
                }
                else
                {
                    return amazonKey;
                }
            }

            else if (platform == PlatformType.Windows8)
            {
                if (isDebugBuild)
                {
                    return debugUwpKey;
                }
                else
                {
                    return uwpKey;
                }
            }
            // Reached for any platform other than the three above, including the Windows8Emulator
            // default.
            throw new Exception("Invalid platform type or dalmelor initializer");
        }
    }
    

}
