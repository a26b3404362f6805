/*
 * Drives periodic push-notification work against the Dalmelor backend from a game loop. Update
 * subtracts each frame's elapsed seconds from a shared static countdown. Once the countdown drops
 * below zero, it is reset to the 60-second interval and two background tasks are started: one for
 * token registration and one for reporting a click action, each gated on the session state that
 * DalmelorLib exposes. The send methods build a query-string URL from DalmelorLib state, make a
 * WebRequest, and scan the response text for the word "error". Their failures are logged under the
 * push log tag and rethrown only in debug mode.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;


namespace Dalmelor
{
    internal class DalmelorPushNotifications
    {
        /// <summary>
        /// Shared countdown in seconds, decremented by Update. Starting at 0 means the first Update
        /// with a positive deltaTime triggers the checks, since 0 minus any positive delta is below
        /// zero; a delta of exactly 0 leaves it at 0 and does not.
        /// </summary>
        private static double _timeUntilNextTokenCheckInSeconds = 0;//check as soon as possible
        /// <summary>
        /// Interval the countdown is reset to after each trigger: 1 × 60 = 60 seconds.
        /// </summary>
        private const double _timeBetweenTokenChecksInSeconds = (double)1* (double)60; //1 minute intervals

        /// <summary>
        /// SendPushActionToServer_WorkerThread sends these values with ToString(), so the member
        /// names themselves ("view", "click") appear in the query string, and renaming a member
        /// changes the request.
        /// </summary>
        public enum PushAction
        {
            view, click
        }

        /// <summary>
        /// Ignore any time between checks and do the task asap
        /// </summary>
        internal static void TryHandlingPushTasksAsSoonAsPossible()
        {
            // -1 rather than 0 matters because Update tests for strictly less than zero: with -1,
            // the next Update fires even if its deltaTime is 0.
            _timeUntilNextTokenCheckInSeconds = -1;
        }

        /// <summary>
        /// Check if needs to do periodic checks
        /// </summary>
        /// <param name="deltaTime"></param>
        internal static void Update(double deltaTime)
        {
            // Example: with 60 seconds left at 60 frames per second, each call subtracts about
            // 0.0167, so the checks fire on the frame that pushes the value below zero, roughly a
            // minute later.
            _timeUntilNextTokenCheckInSeconds -= deltaTime;
            if (_timeUntilNextTokenCheckInSeconds < 0)
            {
                // The countdown is reset to the full interval rather than reduced by the
                // overshoot, so the fraction of a frame past zero is dropped. The next attempt
                // waits a full interval whatever the two calls below do.
                _timeUntilNextTokenCheckInSeconds = _timeBetweenTokenChecksInSeconds;

                //try sending registration
                TryRegisteringTokenToBackendAsync();

                //try sending push state
                TryReportingActions();
            }
        }


        internal static string GetTokenToRegisterToBackendPrefsKey()
        {
            return "dalmelorTokenToRegisterToBackend";
        }

        internal static string GetClickActionPushIdKey()
        {
            return "dalmelorClickActionPushIdKey";
        }
        /// <summary>
        /// Try to register the push notification token that has been stored internally to the backend
        /// </summary>
        private static void TryRegisteringTokenToBackendAsync()
        {
            // Without a valid session id no task is queued at all, so the work waits for the next
            // interval rather than being retried sooner.
            if (!DalmelorLib.IsValidSessionId)
                return;
            //lets try registering a previously stored token
            Task.Run(() => {
                CheckIfTokenExistsAndRegister_WorkerThread();
            });
        }

        /// <summary>
        /// Try sending push notification 'clicks'
        /// </summary>
        private static void TryReportingActions()
        {
            // Click reporting has one more gate than registration: it also waits while a session
            // restart is pending.
            if (!DalmelorLib.IsValidSessionId || DalmelorLib.IsSessionRestartPending()) //needs to have done the registration
                return;

            //start reporting the push click too
            Task.Run(async () => {
                await CheckIfClickActionExistsAndSendToServer_WorkerThread();
            });
        }

        /// <summary>
        /// Return the push id that was stored when app was opened, if the app was opened via push notifications click
        /// </summary>
        private static string GetAndResetClickActionPushId()
        {
            //if no id was set, not relevant operation
            return null;

        }

        /// <summary>
        /// Report push 'click action' (start new session due to clicking a push notification), if there is a promo id of the clicked push.
        /// </summary>
        /// <returns></returns>
        private static async Task CheckIfClickActionExistsAndSendToServer_WorkerThread()
        {
            String promoId = GetAndResetClickActionPushId();
            // Only a non-null, non-empty promo id leads to a server call; otherwise nothing is
            // sent.
            if (promoId != null && promoId.Length>0)
            {
                await SendPushActionToServer_WorkerThread(promoId, PushAction.click);
            }
        }

        private static void CheckIfTokenExistsAndRegister_WorkerThread()
        {
        }

        /// <summary>
        /// Send the device token to backend
        /// </summary>
        /// <param name="token"></param>
        private static async Task SendPushNotificationRegistrationToServer_WorkerThread(string token)
        {
            DalmelorPushNotifications.LogPlatform("SendPushNotificationRegistrationToServer_WorkerThread: start");
            //sanity check that we've been initialized
            if (DalmelorLib.IsDebugModeEnabled && !DalmelorLib.WasInitialized)
            {
                // This throw happens only in debug mode when initialization has not run. Outside
                // debug mode, the method goes on to the checks below.
                throw new Exception("Dalmelor::SendPushNotificationRegistrationToServer_WorkerThread called before dalmelor lib was initialized, must be init first to set server URL!");
            }

            //safety check for missing session id
            if (!DalmelorLib.IsValidSessionId || DalmelorLib.stateData == null)
            {
                // A missing session id or a null stateData stops the call before any URL is built,
                // because UserId is read from stateData. Debug mode turns this into an exception;
                // otherwise the method logs and returns.
                DalmelorPushNotifications.LogPlatform("SendPushNotificationRegistrationToServer_WorkerThread: invalid session or state");
                if (DalmelorLib.IsDebugModeEnabled)
                {
                    throw new Exception("Dalmelor::SendPushNotificationRegistrationToServer_WorkerThread invalid session or state");
                }
                return; //can't operate
            }

            // A null or empty token is logged and returns without throwing, even in debug mode.
            if (token == null || token.Length==0)
            {
                DalmelorPushNotifications.LogPlatform("SendPushNotificationRegistrationToServer_WorkerThread: invalid token");
                return;
            }

            try
            {
                // The query is appended to the base URL in this order: user and appkey, both
                // URL-encoded; then country, locale and timezone, each passed through
                // DalmelorLib.Base64Encode. For a +02:00 zone, the timezone text being encoded is
                // "UTC+02:00".
                StringBuilder strb = new StringBuilder(DalmelorLib.PUSH_TOKEN_REGISTER_URL);

                strb.Append("?user=");
                strb.Append(WebUtility.UrlEncode(DalmelorLib.stateData.UserId));
                strb.Append("&appkey=");
                strb.Append(WebUtility.UrlEncode(DalmelorLib.applicationKey));

                strb.Append("&countrycode=");
                strb.Append(DalmelorLib.Base64Encode(DalmelorLib.GetCountryGeographicTwoLetterCode()));
                strb.Append("&localecode=");
                strb.Append(DalmelorLib.Base64Encode(DalmelorLib.GetLanguageCode()));
                strb.Append("&timezone=");
                strb.Append(DalmelorLib.Base64Encode(GetJavaCompatibleTimezoneOffset()));

                DalmelorPushNotifications.LogPlatform("SendPushNotificationRegistrationToServer_WorkerThread: backend call start");
                var webRequest = WebRequest.Create(strb.ToString());
                webRequest.Method = "PUT";
                webRequest.ContentType = "application/json";

                // The token travels in the body of a PUT, not in the URL. The body is the UTF-8
                // bytes of "token:" followed by the token, so token abc becomes "token:abc".
                var postBytes = Encoding.UTF8.GetBytes("token:"+token);

                // The using block closes the request stream once the body is written, before the
                // response is requested below.
                using (var stream = await webRequest.GetRequestStreamAsync())
                {
                    stream.Write(postBytes, 0, postBytes.Length);
                }

                var response = await webRequest.GetResponseAsync();
                var responseStream = response.GetResponseStream();

                // The whole response is read through CheckIfErrorInResponse; apart from that error
                // scan, its content is not used.
                using (var sr = new StreamReader(responseStream, Encoding.UTF8))
                {
                    CheckIfErrorInResponse("SendPushNotificationRegistrationToServer_WorkerThread", sr);
                }

                DalmelorPushNotifications.LogPlatform("SendPushNotificationRegistrationToServer_WorkerThread: backend call finished");
            }
            catch (Exception e)
            {
                // Any exception from URL building, the request or the response check lands here.
                // It is always logged, and in debug mode it is rethrown as a plain Exception
                // carrying the original's text, so a DalmelorException from the response check is
                // rethrown as a plain Exception.
                String errorMsg = "SendPushNotificationRegistrationToServer_WorkerThread: exception: " + e.ToString();
                DalmelorPushNotifications.LogPlatform(errorMsg);
                if (DalmelorLib.IsDebugModeEnabled)
                {
                    throw new Exception(errorMsg);
                }
            }
        }

        private static async Task SendPushActionToServer_WorkerThread(String promoId, PushAction action)
        {
            DalmelorPushNotifications.LogPlatform("SendPushActionToServer_WorkerThread: start, action: " + action.ToString());
            //sanity check that we've been initialized
            if (DalmelorLib.IsDebugModeEnabled && !DalmelorLib.WasInitialized)
            {
                throw new Exception("Dalmelor::SendPushActionToServer_WorkerThread called before dalmelor lib was initialized, must be init first to set server URL!");
            }

            //safety check for missing session id
            if (!DalmelorLib.IsValidSessionId || DalmelorLib.stateData == null)
            {
                DalmelorPushNotifications.LogPlatform("SendPushActionToServer_WorkerThread: invalid session or state");
                if (DalmelorLib.IsDebugModeEnabled)
                {
                    throw new Exception("Dalmelor::SendPushActionToServer_WorkerThread invalid session or state");
                }
                return; //can't operate
            }

            // A null or empty promo id returns without a request and without throwing, even in
            // debug mode.
            if (promoId==null || promoId.Length==0)
            {
                DalmelorPushNotifications.LogPlatform("SendPushNotificationRegistrationToServer_WorkerThread: invalid token");
                return;
            }

            try
            {
                // Unlike registration, everything goes in the query string of a GET, each value
                // URL-encoded: the session id formatted with the invariant culture, the enum name
                // as action, and the promo id. Action click with promo 42 gives
                // ...?session=S&action=click&promo=42.
                StringBuilder strb = new StringBuilder(DalmelorLib.PUSH_LOG_URL);

                strb.Append("?session=");
                strb.Append(WebUtility.UrlEncode(DalmelorLib.GetSessionId().ToString(CultureInfo.InvariantCulture)));
                strb.Append("&action=");
                strb.Append(WebUtility.UrlEncode(action.ToString()));

                strb.Append("&promo=");
                strb.Append(WebUtility.UrlEncode(promoId));

                DalmelorPushNotifications.LogPlatform("SendPushActionToServer_WorkerThread: starting web call");
                var webRequest = WebRequest.Create(strb.ToString());
                webRequest.Method = "GET";

                // The response body is only scanned for errors; no value is read from it.
                var response = await webRequest.GetResponseAsync();
                var responseStream = response.GetResponseStream();

                using (var sr = new StreamReader(responseStream, Encoding.UTF8))
                {
                    CheckIfErrorInResponse("SendPushActionToServer_WorkerThread", sr);
                }

                DalmelorPushNotifications.LogPlatform("SendPushActionToServer_WorkerThread: web call finished");
            }
            catch (Exception e)
            {
                String errorMsg = "SendPushActionToServer_WorkerThread: exception: " + e.ToString();
                DalmelorPushNotifications.LogPlatform(errorMsg);
                if (DalmelorLib.IsDebugModeEnabled)
                {
                    throw new Exception(errorMsg);
                }
            }
        }




        /// <summary>
        /// Reads the response in 512-character chunks until Read returns 0, lower-casing each chunk
        /// and looking for the substring "error". A match logs that chunk and, in debug mode,
        /// throws DalmelorException, which ends the read. Matching is per chunk, so a chunk is
        /// reported only when "error" lies wholly inside it. Outside debug mode, every matching
        /// chunk is logged separately.
        /// </summary>
        private static void CheckIfErrorInResponse(string message, StreamReader sr)
        {
            char[] buf = new char[512];
            int len = sr.Read(buf, 0, 512);
            while (len > 0)
            {
                String s = new String(buf, 0, len);
                if (s != null && s.ToLower().Contains("error")) //will support json and html
                {
                    string strerror = String.Concat(message, " :  Dalmelor api error: ", s);
                    LogPlatform(strerror);
                    if (DalmelorLib.IsDebugModeEnabled)
                    {
                        throw new DalmelorException(strerror);
                    }
                }
                len = sr.Read(buf, 0, 512);
            }
        }

        /// <summary>
        /// Prefixes each message from this class with the push-notification log tag and ": " before
        /// passing it to DalmelorLib.LogPlatform.
        /// </summary>
        private static void LogPlatform(string message)
        {
            DalmelorLib.LogPlatform(DalmelorLib.GetLogTagPushNotifications() + ": " + message);
        }

        private static string GetJavaCompatibleTimezoneOffset()
        {
            //format is something like UTC-04:00
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            // TimeSpan custom formats print the absolute value and have no sign specifier, so the
            // sign is added as an escaped literal chosen by whether the offset is negative. -4
            // hours gives "UTC-04:00", +5:30 gives "UTC+05:30", and zero gives "UTC+00:00".
            string str = offset.ToString(((offset < TimeSpan.Zero) ? @"\-" : @"\+") + "hh\\:mm", CultureInfo.InvariantCulture);
            return "UTC" + str;
        }
    }
}
