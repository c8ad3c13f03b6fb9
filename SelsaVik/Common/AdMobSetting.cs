namespace SelsaVik.Common
{
    public class AdMobSetting
    {
        public string BannerId { get; set; }

        public string InterstitialId { get; set; }

        public string RewardedId { get; set; }

        /// <summary>
        /// One line per ad unit id, with the short codes of the version info.
        /// </summary>
        public string GetInfo()
        {
            return GlobalHelper.ConcatWithNewLine($"BI: {BannerId}", $"II: {InterstitialId}", $"RI: {RewardedId}");
        }
    }
}
