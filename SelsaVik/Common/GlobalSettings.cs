/*
 * Holds app-wide mutable state in static members that any code can read and replace: loaded items
 * and their groups, the current selection, user preferences, ad identifiers and busy flags. Ad
 * counters are nested dictionaries that IncrementAdCount fills on first use, and that GetAdCount
 * or PrintAdCountDict read back. ShouldSuggestUpgrade checks the running app version and the ad
 * identifiers against the remote package settings.
 */
using SelsaVik.Common;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelsaVik.Common
{
    public static class GlobalSettings
    {
        /// <summary>
        /// Items has no initializer, so it stays null until it is assigned; Groups, by contrast,
        /// starts as an empty dictionary.
        /// </summary>
        public static List<ItemConfig> Items;

        public static Dictionary<string, List<ItemConfig>> Groups = new Dictionary<string, List<ItemConfig>>();

        public static ItemConfig SelectedItem;

        public static string SelectedGroup;

        public static UserPreferencesVersion CurrentUserPreferencesVersion { get; set; } = new UserPreferencesVersion();
        public static UserPreferences CurrentUserPreferences { get; set; } = new UserPreferences();

        public static Views.MainPage MainPageInstance;

        public static string AdmobApplicationIdFromManifest;

        public static AdMobSetting AdUnitIds;

        /// <summary>
        /// All three flags start false, and nothing in this class sets or clears them.
        /// </summary>
        public static bool IsInterstitialAdRunningLock = false;
        public static bool IsRewardAdRunningLock = false;
        public static bool IsGameRunningLock = false;

        /// <summary>
        /// Counts are keyed by type name joined to the orientation, then by ad type. Example:
        /// type "Foo" with orientation 3 gives key "Foo3".
        /// </summary>
        private static Dictionary<string, Dictionary<AdType, int>> AdCountDict = new Dictionary<string, Dictionary<AdType, int>>();

        public static int GetAdCount(Type type, int orientation, AdType adType)
        {
            var key = type.Name + orientation.ToString();
            // Both levels are checked so that a missing key or ad type reads as 0 without adding
            // any entries.
            if (AdCountDict.ContainsKey(key) && AdCountDict[key].ContainsKey(adType))
            {
                return AdCountDict[key][adType];
            }
            return 0;
        }

        public static void IncrementAdCount(Type type, int orientation, AdType adType)
        {
            var key = type.Name + orientation.ToString();
            // Both levels are created on first use, so the first increment for a key and ad type
            // stores 1.
            if (!AdCountDict.ContainsKey(key))
            {
                AdCountDict[key] = new Dictionary<AdType, int>();
            }

            if (!AdCountDict[key].ContainsKey(adType))
            {
                AdCountDict[key][adType] = 0;
            }

            AdCountDict[key][adType] += 1;
        }

        /// <summary>
        /// Writes one line per key and ad type with lowercase letters removed, so "Foo3 - Banner:
        /// 2" prints as "F3 - B: 2".
        /// </summary>
        public static string PrintAdCountDict()
        {
            var strBuilder = new StringBuilder();
            foreach (var key in AdCountDict.Keys)
            {
                var adCounts = AdCountDict[key];
                foreach (var adType in adCounts.Keys)
                {
                    var line = $"{key} - {adType.ToString()}: {adCounts[adType]}";
                    strBuilder.AppendLine(GetNonLowerCases(line));
                }

            }
            // Trim drops the final newline that AppendLine adds. With no counts recorded, the
            // result is an empty string.
            return strBuilder.ToString().Trim();
        }

        private static string GetNonLowerCases(string line)
        {
            var strBuilder = new StringBuilder();

            foreach (var c in line)
            {
                // Only lowercase letters are dropped; digits, spaces, punctuation and uppercase
                // letters stay.
                if (!char.IsLower(c))
                {
                    strBuilder.Append(c);
                }
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Versions are compared part by part, so "1.3" is newer than "1.2.10".
        /// </summary>
        public static bool ShouldSuggestUpgrade()
        {
            try
            {
                // Version.Parse throws on a null or malformed string. Any such failure, or a
                // missing remote setting, goes to the catch block.
                var currentVersion = Version.Parse(AppInfo.VersionString);
                var latestVersion = Version.Parse(RemotePackageSettings.PackageConfigurationRoot.PackageValidation.VersionOnGooglePlay);

                if (currentVersion < latestVersion)
                {
                    return true;
                }

                // An Admob setting that fails validation also triggers the upgrade prompt.
                if (!RemotePackageSettings.PackageConfigurationRoot.PackageValidation.ValidateAdmobSetting(AdmobApplicationIdFromManifest, AdUnitIds))
                {
                    return true;
                }

                return false;
            }
            catch(Exception ex)
            {
                GlobalHelper.WriteDebug(MethodInfo.GetCurrentMethod(), ex);
                // Any error counts as needing an upgrade, so a bad version string or missing
                // remote configuration still returns true.
                return true;
            }
        }
    }
}
