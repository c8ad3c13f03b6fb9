/*
 * Downloads the package configuration JSON and keeps its deserialized form in a static field for
 * the rest of the app. The address comes from PackageConfig's static base, package identifier and
 * version. LoadRemoteConfiguration must succeed before the PackageConfig property is read.
 */
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace SelsaVik.Common
{
    public static class RemotePackageSettings
    {
        public static PackageConfigurationRoot PackageConfigurationRoot;
        /// <summary>
        /// Reaches through the loaded root, so reading it before a successful load dereferences a
        /// null field.
        /// </summary>
        public static PackageConfig PackageConfig { get { return PackageConfigurationRoot.PackageSetting.PackageConfig; } }

        public static string GetPackageConfigurationJson()
        {
            // With InitPackage 'a00004' and version '3', the part after the base is
            // 'a00004/a00004_PackageConfiguration_v3.json'.
            string url = PackageConfig.RemotePackageConfigurationBaseUrl + PackageConfig.InitPackage + "/" + PackageConfig.InitPackage + "_PackageConfiguration_v" + PackageConfig.RemotePackageConfigurationVersion + ".json";
            GlobalHelper.WriteDebug(MethodInfo.GetCurrentMethod(), url);
            return (GlobalHelper.DownloadString(url));
        }

        /// <summary>
        /// Returns false for a blank download or any exception, which is logged; the earlier root
        /// then stays in place.
        /// </summary>
        public static bool LoadRemoteConfiguration()
        {
            try
            {
                string json = GetPackageConfigurationJson();
                if (!string.IsNullOrWhiteSpace(json))
                {
                    PackageConfigurationRoot = JsonConvert.DeserializeObject<PackageConfigurationRoot>(json);
                    GlobalHelper.WriteDebug(MethodInfo.GetCurrentMethod(), json);
                    return true;
                }

            }
            catch (Exception ex)
            {
                GlobalHelper.WriteDebug(MethodInfo.GetCurrentMethod(), ex);
            }
            return false;
        }
    }
}
