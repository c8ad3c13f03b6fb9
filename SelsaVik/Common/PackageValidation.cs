namespace SelsaVik.Common
{
    /// <summary>
    /// What the published app must match: its Google Play version and its AdMob application.
    /// </summary>
    public class PackageValidation
    {
        public string VersionOnGooglePlay { get; set; }

        public string AdmobApplicationId { get; set; }

        /// <summary>
        /// True when the manifest's application id is this one and each ad unit id belongs to its
        /// AdMob account: "ca-app-pub-1~2" owns units starting with "ca-app-pub-1/".
        /// </summary>
        public bool ValidateAdmobSetting(string admobApplicationId, AdMobSetting adUnitIds)
        {
            if (admobApplicationId == null || adUnitIds == null || admobApplicationId != AdmobApplicationId)
            {
                return false;
            }

            var accountPrefix = admobApplicationId.Split('~')[0] + "/";
            foreach (var adUnitId in new[] { adUnitIds.BannerId, adUnitIds.InterstitialId, adUnitIds.RewardedId })
            {
                if (adUnitId == null || !adUnitId.StartsWith(accountPrefix))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
