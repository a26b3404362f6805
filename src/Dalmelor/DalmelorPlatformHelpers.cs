/*
 * Engine details that the library may only read on the main thread are copied once, then served to
 * any thread; the library's files are handled by bare name under a folder found the same way. Each
 * PreInitOnMainThread must run before the other calls. Until then the getters return null, and the
 * file calls combine paths with a null folder, which throws.
 */
using System.Globalization;
using System.IO;
using System.Net;
using UnityEngine;

namespace Dalmelor
{
    /// <summary>
    /// What the device tells about itself and its user. Engine values are read on the main thread
    /// by PreInitOnMainThread, so the worker threads of the library read the cached copies.
    /// </summary>
    internal static class DalmelorDeviceAndUserPlatformHelpers
    {
        /// <summary>
        /// Nothing in this class sets it; GetUserID_PlatformImplementation returns it as is.
        /// </summary>
        internal static string _cachedUserID;

        private static string _languageCode;
        private static string _appVersion;
        private static string _model;
        private static string _osVersion;

        public static void PreInitOnMainThread()
        {
            _languageCode = LORVIVIO.LORVIVIOLocalization.GetLanguageCode();
            _appVersion = Application.version;
            _model = SystemInfo.deviceModel;
            _osVersion = SystemInfo.operatingSystem;
        }

        public static string GetUserID_PlatformImplementation()
        {
            return _cachedUserID;
        }

        public static string GetAppVersionBasedOnPlatform()
        {
            return _appVersion;
        }

        public static string GetModel()
        {
            return _model;
        }

        public static string GetOsVersion()
        {
            return _osVersion;
        }

        public static string GetDeviceInfo_PlatformImplementation()
        {
            // Built from the cached copies; before PreInitOnMainThread the nulls concatenate as
            // empty, giving "Model: ; OS: ; App version: ".
            return "Model: " + _model + "; OS: " + _osVersion + "; App version: " + _appVersion;
        }

        public static string GetLanguageCode_ValidAfterPreinitCall_PlatformImplementation()
        {
            return _languageCode;
        }

        public static string GetTwoLetterCountryGeoCountryCode_ValidAfterPreinitCall_PlatformImplementation()
        {
            // Unlike the others, this is not cached by PreInitOnMainThread; it is read on each
            // call from the current thread's region, for example "US".
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
    }

    /// <summary>
    /// The library's files (caches and promo images), by bare file name, in the game's data folder
    /// as PreInitOnMainThread found it.
    /// </summary>
    internal static class DalmelorFilePlatformHelpers
    {
        private static string _folder;

        public static void PreInitOnMainThread()
        {
            // The dalmelor subfolder is only recorded here; it is created on the first write.
            _folder = Path.Combine(Application.persistentDataPath, "dalmelor");
        }

        private static string PathOf(string fileName)
        {
            return Path.Combine(_folder, fileName);
        }

        public static bool DoesFileExists(string fileName)
        {
            return File.Exists(PathOf(fileName));
        }

        public static bool DeleteFileIfExists(string fileName)
        {
            if (!DoesFileExists(fileName))
            {
                return false;
            }
            File.Delete(PathOf(fileName));
            return true;
        }

        /// <summary>
        /// Throws when the file does not exist.
        /// </summary>
        public static string ReadFile(string fileName)
        {
            return File.ReadAllText(PathOf(fileName));
        }

        public static byte[] ReadFileAsBytes(string fileName)
        {
            return File.ReadAllBytes(PathOf(fileName));
        }

        public static void WriteContentsToFile(string fileName, byte[] contents)
        {
            // Creates the folder when it is needed, since only its path is known; an existing file
            // is replaced.
            Directory.CreateDirectory(_folder);
            File.WriteAllBytes(PathOf(fileName), contents);
        }

        public static void WriteWebResponseContentToFile(string fileName, WebResponse response)
        {
            using (MemoryStream content = new MemoryStream())
            {
                // The whole body is read into memory first, so a download that fails mid-read
                // throws before the file is touched.
                response.GetResponseStream().CopyTo(content);
                WriteContentsToFile(fileName, content.ToArray());
            }
        }
    }
}
