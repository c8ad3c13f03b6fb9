/*
 * Describes the package settings read from the remote package configuration JSON: startup
 * messages, ad cool-downs, which buttons show, caching and background options, and the content
 * configuration address. Its static members are ignored by Json.NET and instead supply the parts
 * of the address these settings are fetched from.
 */
namespace SelsaVik.Common
{
    public class PackageConfig
    {
        public string StartUpAlertMessage { get; set; }
        public string StartUpToastMessage { get; set; }
        public int StartUpToastDuration { get; set; }
        public int InterstitialAdCoolDownSeconds { get; set; }
        public int RewardAdCoolDownSeconds { get; set; }
        public bool IsFreeMode { get; set; }
        public bool IsOpenGooglePlayButtonAvailable { get; set; }
        public bool IsShareThisAppButtonAvailable { get; set; }
        public bool IsRateThisAppButtonAvailable { get; set; }
        public bool IsBuyUsACoffeeButtonAvailable { get; set; }
        public bool IsSettingButtonAvailable { get; set; }
        public bool ShouldCacheContentConfiguration { get; set; }
        public bool EnableBackgroundImage { get; set; }
        public bool EnableBackgroundMusic { get; set; }
        public int CreditEarnedAfterRewardAd { get; set; }
        public int CurrentAccessLevel { get; set; }
        public string GooglePlayUrlForAllApps { get; set; }
        public string GooglePlayUrlForThisApp { get; set; }
        public string PrivacyUrl { get; set; }
        public string ContentConfigurationUrl { get; set; }
        public string[] BackgroundMusics { get; set; }
        public string[] BackgroundImages { get; set; }

        /// <summary>
        /// Copied once from PackageConfigAutoGen.InitPackage when this type initializes; being
        /// readonly, it won't follow later changes to that field.
        /// </summary>
        public static readonly string InitPackage = PackageConfigAutoGen.InitPackage;
        public static string RemotePackageConfigurationVersion = "3";
        // The address that the package folder is downloaded from; the phone's --base-url points it elsewhere.
        public static string RemotePackageConfigurationBaseUrl = "https://selsavik.example/";
    }
}
