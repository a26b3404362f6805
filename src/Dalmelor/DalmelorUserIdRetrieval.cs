using UnityEngine;
using System;

namespace Dalmelor
{

    public class DalmelorUserIdRetrieval
    {
        /// <summary>
        /// Initialize the user ID, can only be called from the main thread
        /// Different platforms may provide this value differently
        /// </summary>
        internal static void InitUserID_MainThread(PlatformType platform, OnUserIDCallback OnUserIdRetrieved)
        {
            InitUserID_MainThread_Android(platform, OnUserIdRetrieved);
        }

        private static String GetUnityEditorDebugUserId()
        {
            bool IsRunningInEditor = true;
            #if !UNITY_EDITOR
            IsRunningInEditor = false;
            #endif
            if (!IsRunningInEditor)
            {
                throw new Exception("GetUnityEditorDebugUserId: this can only be called in editor!");
            }
            return SystemInfo.deviceUniqueIdentifier;
        }
        private static void InitUserID_MainThread_Android(PlatformType platform, OnUserIDCallback OnUserIdRetrieved)
        {
            try
            {
                bool handled = Application.RequestAdvertisingIdentifierAsync(
                    (string advertisingId, bool trackingEnabled, string error) =>
                    {
                        // No id (an error, or ad tracking limited): a random one, as off the device.
                        DalmelorDeviceAndUserPlatformHelpers._cachedUserID = string.IsNullOrEmpty(advertisingId) ? Guid.NewGuid().ToString() : advertisingId;
                        OnUserIdRetrieved(platform);
                    }
                );
                if (!handled)
                {
                    //never got called, app is probably not running on actual android device
                    DalmelorDeviceAndUserPlatformHelpers._cachedUserID = Guid.NewGuid().ToString();
                    OnUserIdRetrieved(platform);
                }
            }
            catch (Exception e)
            {
                ExceptionReporter.ReportDalmelorExceptionAndInternalException(DalmelorLib.ErrorReportingState.ErrorReportingTag + " DalmelorState::InitBasedOnPlatform::user random gen", e);
            }
        }
    }

}
