namespace SelsaVik.Common
{
    public enum AccessLevelEnum
    {
        /// <summary>
        /// Values are compared with the integer CurrentAccessLevel and ItemConfig.AccessLevel, so
        /// the numbers must stay as they are.
        /// </summary>
        ContentDisabled = -1,
        ContentOnlyAvailableAfterAppVersionPublishedOnGP = 0,   //this is enough for GooglePlay review staging. In this staging, other ads need to be turned off.
        ContentAlreadyAvailableEvenAtGPReviewStage = 1,         //set this to finally make the content accessable while the app is under GP review
    }

    public enum AdType
    {
        Banner,
        Interstitial,
        Reward
    }

    public enum MainPageOrientation
    {
        Portrait,
        Landscape
    }
}
