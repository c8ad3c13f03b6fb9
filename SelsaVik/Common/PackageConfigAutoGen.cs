/*
 * Holds the package identifier that PackageConfig.InitPackage copies into the remote configuration
 * address.
 */
namespace SelsaVik.Common
{
    public static class PackageConfigAutoGen
    {
        public static string InitPackage = "a00004";
    }
}
