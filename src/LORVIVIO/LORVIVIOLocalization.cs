/*
 * Loads key–value string tables from JSON text assets under Resources and serves lookups from
 * them. For each root folder given, Initialize reads the file named after the current language
 * code and the file for the default language "en", merging them into two static dictionaries. The
 * earliest folder wins because a later duplicate key is not added. GetLocalizedText looks in the
 * current-language table first and then, only when the caller's fallback is empty, in the default
 * table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace LORVIVIO
{
    public class LORVIVIOLocalization
    {
        /// <summary>
        /// Matches the JSON shape JsonUtility parses here: an object whose items array holds
        /// key/value pairs.
        /// </summary>
        [Serializable]
        public class LocalizationData
        {
            public LocalizationItem[] items;
        }

        [Serializable]
        public class LocalizationItem
        {
            public string key;
            public string value;
        }

        public const string DefaultLanguage = "en";

        /// <summary>
        /// Both tables are static and are only added to, so calling Initialize again adds new keys
        /// and reports repeated ones as duplicates.
        /// </summary>
        private static Dictionary<string, string> _currentLocale = new Dictionary<string, string>();
        private static Dictionary<string, string> _defaultLocale = new Dictionary<string, string>();


        /// <summary>
        /// Loads locale data from multiple folders. Order is preserved.
        /// (i.e. the first folder has the highest priority, last has the lowest one.)
        /// </summary>
        /// <param name="rootFoldersToLoadLocalizationFrom"></param>
        public static void Initialize(params string[] rootFoldersToLoadLocalizationFrom)
        {
            // Example: with the system language set to German, the code is "de", so each folder's
            // "de" and "en" files are loaded. For an unlisted language the code is "en", and the
            // same file feeds both tables.
            var languageCode = GetLanguageCode();

            foreach (var rootFolder in rootFoldersToLoadLocalizationFrom)
            {
                var currentLanguageDataInTxt = LoadData(languageCode, rootFolder);
                var defaultLanguageDataInTxt = LoadData(DefaultLanguage, rootFolder);

                IntegrateData(_currentLocale, currentLanguageDataInTxt);
                IntegrateData(_defaultLocale, defaultLanguageDataInTxt);
            }
        }

        public static string GetLocalizedText(string key, string defaultIfNotFound = "")
        {
            // An empty default table is passed to HandleError, but the lookup still goes ahead.
            if (_defaultLocale.Count == 0)
            {
                HandleError("you didn't call Initialize function or no localizations exist!");
            }

            if (_currentLocale.ContainsKey(key))
            {
                return _currentLocale[key];
            }

            // A non-empty caller fallback takes precedence over the default table. With k only in
            // the default table, GetLocalizedText("k", "x") returns "x", while
            // GetLocalizedText("k") returns the default table's value.
            if (string.IsNullOrEmpty(defaultIfNotFound) && _defaultLocale.ContainsKey(key))
            {
                return _defaultLocale[key];
            }

            return defaultIfNotFound;
        }

        public static string GetLanguageCode()
        {
            // Only the ten listed system languages map to their own code; every other language,
            // English included, falls through to the default.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.German:
                    return "de";
                case SystemLanguage.French:
                    return "fr";
                case SystemLanguage.Italian:
                    return "it";
                case SystemLanguage.Japanese:
                    return "ja";
                case SystemLanguage.Dutch:
                    return "nl";
                case SystemLanguage.Polish:
                    return "pl";
                case SystemLanguage.Portuguese:
                    return "pt";
                case SystemLanguage.Russian:
                    return "ru";
                case SystemLanguage.Swedish:
                    return "sv";
                case SystemLanguage.ChineseSimplified:
                    return "zh";
            }

            return DefaultLanguage;
        }

        private static LocalizationData LoadData(string languageCode, string rootFolder)
        {
            // Resources.Load takes a path relative to a Resources folder without an extension, so
            // this gives a path like folder/de.
            var fileName = Path.Combine(rootFolder, languageCode);

            TextAsset asset = Resources.Load<TextAsset>(fileName);

            if (asset != null)
            {
                try
                {
                    // A missing asset or an exception during parsing leads to null, which
                    // IntegrateData skips.
                    var serverObject = JsonUtility.FromJson<LocalizationData>(asset.text);
                    return serverObject;
                }
                catch (Exception exception)
                {
                    HandleError(exception.ToString());
                }
            }
            else
            {
                HandleError("asset file not found: " + fileName);
            }

            return null;
        }

        private static void IntegrateData(Dictionary<string, string> strings, LocalizationData data)
        {
            if (data == null)
            {
                return;
            }

            // A key already in the table keeps its first value; folders are processed in argument
            // order, so the earliest folder's entry wins.
            foreach (var localizationItem in data.items)
            {
                if (strings.ContainsKey(localizationItem.key))
                {
                    HandleError("duplicate item: " + localizationItem.key);
                }
                else
                {
                    strings.Add(localizationItem.key, localizationItem.value);
                }
            }
        }

        private static void HandleError(string error)
        {
        }
    }
}
