/*
 * Builds the in-package URI of the background music from PackageConfig.InitPackage.
 */
namespace SelsaVik.Common
{
    public static class GlobalAudioSource
    {
        public static string BackgroundMusic => "ms-appx:///" + PackageConfig.InitPackage + "_bgm.mp3";
    }
}
