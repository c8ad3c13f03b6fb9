/*
 * Shared text: resource name prefixes, the offline alert and the reward-ad button label.
 */
namespace SelsaVik.Common
{
    public static class GlobalConsts
    {
        public const string PackageResDotPath = "SelsaVik.Package.";

        public const string CommonResDotPath = "SelsaVik.CommonResource.";

        public const string NoInternetAlert = "Please ensure you are connected to internet. If the problem persist, please restart the application.";

        /// <summary>
        /// Built once when the class is first initialized, so later changes to the credit setting
        /// do not change this text.
        /// </summary>
        public static string WatchAdButtonText = $"CLICK HERE TO WATCH 1 AD TO EARN {RemotePackageSettings.PackageConfig.CreditEarnedAfterRewardAd} CREDITS";
    }
}
