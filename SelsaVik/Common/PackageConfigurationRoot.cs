namespace SelsaVik.Common
{
    /// <summary>
    /// Root of the remote package configuration JSON.
    /// </summary>
    public class PackageConfigurationRoot
    {
        public PackageSettingRoot PackageSetting { get; set; }

        public PackageValidation PackageValidation { get; set; }
    }

    /// <summary>
    /// A package's own settings, both in the remote configuration and in the embedded
    /// {packageId}_Setting.json.
    /// </summary>
    public class PackageSettingRoot
    {
        public PackageConfig PackageConfig { get; set; }

        public AdMobSetting AdUnitIds { get; set; }
    }
}
