// Stand-in for Xamarin.Essentials, a device: the served package throws off a phone for each of
// these members. Preferences and the cache folder live under PHONE_HOME (default ~/.selsavik-phone),
// PHONE_OFFLINE=1 takes the internet away, and the browser and share sheet print one line each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    internal static class Phone
    {
        public static string Home
        {
            get
            {
                var home = Environment.GetEnvironmentVariable("PHONE_HOME");
                if (string.IsNullOrEmpty(home))
                {
                    home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".selsavik-phone");
                }
                Directory.CreateDirectory(home);
                return home;
            }
        }
    }

    /// <summary>
    /// Every value is kept as invariant text in one JSON file, read and written on each call.
    /// </summary>
    public static class Preferences
    {
        private static string FilePath => Path.Combine(Phone.Home, "preferences.json");

        private static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        private static void Save(string key, string value)
        {
            var values = Load();
            if (value == null)
            {
                values.Remove(key);
            }
            else
            {
                values[key] = value;
            }
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        private static T Get<T>(string key, T defaultValue)
        {
            return Load().TryGetValue(key, out var value)
                ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
        }

        public static bool ContainsKey(string key) => Load().ContainsKey(key);

        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue);

        public static int Get(string key, int defaultValue) => Get<int>(key, defaultValue);

        /// <summary>
        /// A null string is stored as an empty one here; Xamarin.Essentials removes the key
        /// instead.
        /// </summary>
        public static void Set(string key, string value) => Save(key, value ?? "");

        public static void Set(string key, bool value) => Save(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, int value) => Save(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Remove(string key) => Save(key, null);
    }

    public static class FileSystem
    {
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(Phone.Home, "cache")).FullName;
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// Only None or Internet comes back here, set by PHONE_OFFLINE, while the real property can
        /// also report Unknown, Local or ConstrainedInternet.
        /// </summary>
        public static NetworkAccess NetworkAccess =>
            Environment.GetEnvironmentVariable("PHONE_OFFLINE") == "1" ? NetworkAccess.None : NetworkAccess.Internet;
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine($"browser: {uri}");
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Uri { get; set; }

        public string Title { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"share: {request.Uri}");
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The phone fills these from the app's manifest when it starts the app.
    /// </summary>
    public static class AppInfo
    {
        public static string Name { get; set; }

        public static string PackageName { get; set; }

        public static string VersionString { get; set; }
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }
}
