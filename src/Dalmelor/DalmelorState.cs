/*
 * Holds the per-user and per-device values kept in Dalmelor's state object. The constructor only
 * records the platform; InitBasedOnPlatform must be called afterwards to fill the user id, region,
 * app version, model and OS version from DalmelorDeviceAndUserPlatformHelpers.
 */
using System;
using UnityEngine;


namespace Dalmelor
{
    /// <summary>
    /// State for dalmelor api
    /// </summary>
    sealed internal class DalmelorState
    {
        /// <summary>
        /// Version is set from this static field when an object is constructed; because CUR_VERSION
        /// is a mutable static rather than a const, changing it affects only objects created
        /// afterwards.
        /// </summary>
        public static int CUR_VERSION = 1;
        public String UserId;                 // The user id on the platform (eg. google) to identify user cross-device and cross-installation
        public PlatformType Platform;
        public String AppVersion;
        public String Region;
        public String Model;
        public String OsVersion;
        public int Version = CUR_VERSION;
        public DalmelorState(PlatformType platform)
        {
            try
            {
                this.Platform = platform;
            }
            catch (Exception e)
            {
                ExceptionReporter.ReportDalmelorExceptionAndInternalException(DalmelorLib.ErrorReportingState.ErrorReportingTag + " DalmelorState ctor", e);
            }
        }
        ////////////////////////////platform specific///////////////////////
        public bool InitBasedOnPlatform()
        {
            //user
            UserId = DalmelorDeviceAndUserPlatformHelpers.GetUserID_PlatformImplementation();
            // Region is filled by the helper that returns the language code.
            Region = DalmelorDeviceAndUserPlatformHelpers.GetLanguageCode_ValidAfterPreinitCall_PlatformImplementation();
            AppVersion = DalmelorDeviceAndUserPlatformHelpers.GetAppVersionBasedOnPlatform();
            Model = DalmelorDeviceAndUserPlatformHelpers.GetModel();
            OsVersion = DalmelorDeviceAndUserPlatformHelpers.GetOsVersion();
            // Returns true on every path that completes. Nothing here catches exceptions, so one
            // thrown by a helper reaches the caller.
            return true;
        }
    }

}
