/*
 * Builds Xamarin.Forms image sources from manifest resource names in the assembly that defines
 * ImageResourceExtension. Common images sit under one prefix and are created once as static
 * fields. Package and stage images are built on each call from a prefix, a package id, a folder
 * segment and the file name. Each IsExist method builds the same name as its matching Get method,
 * so a caller can check first and avoid a source that names no embedded resource.
 */
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelsaVik.Common
{
    /// <summary>
    /// Image sources read from resources embedded in this assembly, under the common, package or
    /// stage resource prefixes.
    /// </summary>
    public static class GlobalImageSource
    {
        /// <summary>
        /// Each field is set once during type initialization through GetCommonImage, and all users
        /// share that one ImageSource instance. The string is only the file name, which is appended
        /// to the common prefix.
        /// </summary>
        public static readonly ImageSource MusicNoteYellow = GetCommonImage("img_musicNoteYellow.png");

        public static readonly ImageSource GooglePlay = GetCommonImage("img_visitWebsite.png");

        public static readonly ImageSource Setting = GetCommonImage("img_setting.png");

        public static readonly ImageSource ShareButton = GetCommonImage("img_share.png");

        public static readonly ImageSource GoBack = GetCommonImage("img_prev.png");

        public static readonly ImageSource Currency = GetCommonImage("img_currency.png");

        public static readonly ImageSource VersionUpdate = GetCommonImage("img_versionUpdate.png");

        public static readonly ImageSource Cross = GetCommonImage("img_cross.png");

        public static readonly ImageSource BuyUsACoffee = GetCommonImage("img_coffee.png");

        public static readonly ImageSource RatingStar = GetCommonImage("img_rating.png");

        /// <summary>
        /// The diamond images run from d10 down to d0. None of the fields here is checked with
        /// GetManifestResourceInfo the way the IsExist methods check their names.
        /// </summary>
        public static readonly ImageSource Diamond10 = GetCommonImage("img_d10.png");

        public static readonly ImageSource Diamond9 = GetCommonImage("img_d9.png");

        public static readonly ImageSource Diamond8 = GetCommonImage("img_d8.png");

        public static readonly ImageSource Diamond7 = GetCommonImage("img_d7.png");

        public static readonly ImageSource Diamond6 = GetCommonImage("img_d6.png");

        public static readonly ImageSource Diamond5 = GetCommonImage("img_d5.png");

        public static readonly ImageSource Diamond4 = GetCommonImage("img_d4.png");

        public static readonly ImageSource Diamond3 = GetCommonImage("img_d3.png");

        public static readonly ImageSource Diamond2 = GetCommonImage("img_d2.png");

        public static readonly ImageSource Diamond1 = GetCommonImage("img_d1.png");

        public static readonly ImageSource Diamond0 = GetCommonImage("img_d0.png");

        public static readonly ImageSource HeartFilled = GetCommonImage("img_heartFilled.png");

        public static readonly ImageSource HeartEmpty = GetCommonImage("img_heartEmpty.png");

        public static readonly ImageSource Background = GetCommonImage("img_background.png");

        public static readonly ImageSource Rotate = GetCommonImage("img_rotate.png");

        public static readonly ImageSource Recommended = GetCommonImage("img_recommended.png");

        public static readonly ImageSource SpeakerGreen = GetCommonImage("img_speakerGreen.png");
        
        public static readonly ImageSource SpeakerRed = GetCommonImage("img_speakerRed.png");

        public static readonly ImageSource ZoomIn = GetCommonImage("img_zoomIn.png");

        public static readonly ImageSource ZoomOut = GetCommonImage("img_zoomOut.png");

        public static readonly ImageSource Menu = GetCommonImage("img_menu.png");

        public static readonly ImageSource Premium = GetCommonImage("img_premium.png");

        /// <summary>
        /// Checks whether the current package's stage image is embedded.
        /// </summary>
        public static bool IsExistCurrentStageImage(string imageName)
        {
            // GetManifestResourceInfo returns null for a name the assembly does not embed, so the
            // result is false rather than an exception. The name must match the one
            // GetCurrentStageImage builds.
            return typeof(ImageResourceExtension).GetTypeInfo().Assembly.GetManifestResourceInfo(
                $"{GlobalConsts.PackageResDotPath}{PackageConfig.InitPackage}.Stage.{imageName}") != null;
        }

        /// <summary>
        /// Resource name is the package prefix, the current package id, "Stage." and the image
        /// name.
        /// </summary>
        public static ImageSource GetCurrentStageImage(string imageName)
        {
            // PackageConfig.InitPackage is read on every call, so the name uses whatever value it
            // holds at that moment.
            return ImageSource.FromResource(
                $"{GlobalConsts.PackageResDotPath}{PackageConfig.InitPackage}.Stage.{imageName}", typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        /// <summary>
        /// Checks whether the current package's image is embedded.
        /// </summary>
        public static bool IsExistCurrentPackageImage(string imageName)
        {
            // Delegates to the package-id overload with the current package, so the resource name
            // is built in only one place.
            return IsExistPackageImage(PackageConfig.InitPackage, imageName);
        }

        public static ImageSource GetCurrentPackageImage(string imageName)
        {
            return GetPackageImage(PackageConfig.InitPackage, imageName);
        }
        
        /// <summary>
        /// Checks whether the named package's image is embedded.
        /// </summary>
        public static bool IsExistPackageImage(string packageId, string imageName)
        {
            // Example: package id p and image a.png give the package prefix followed by
            // p.Image.a.png. This must stay in step with GetPackageImage.
            return typeof(ImageResourceExtension).GetTypeInfo().Assembly.GetManifestResourceInfo(
                $"{GlobalConsts.PackageResDotPath}{packageId}.Image.{imageName}") != null;
        }

        /// <summary>
        /// Resource name is the package prefix, the package id, "Image." and the image name.
        /// </summary>
        public static ImageSource GetPackageImage(string packageId, string imageName)
        {
            return ImageSource.FromResource(
                $"{GlobalConsts.PackageResDotPath}{packageId}.Image.{imageName}", typeof(ImageResourceExtension).GetTypeInfo().Assembly);

        }

        /// <summary>
        /// Unlike the package and stage methods, this adds no package id and no folder segment; the
        /// name is only the common prefix followed by imageName.
        /// </summary>
        public static ImageSource GetCommonImage(string imageName)
        {
            return ImageSource.FromResource(
                $"{GlobalConsts.CommonResDotPath}{imageName}", typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
