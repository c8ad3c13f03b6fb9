/*
 * Static helpers for a capped in-memory debug log, mapping URLs to files in the cache directory,
 * downloading into that cache, opening a browser, placing buttons and reading embedded package
 * settings. The mp3, image and page-background routines share DownloadsInProgress, keyed by URL.
 * The first call for an uncached URL starts a WebClient download and registers it, and calls made
 * while it runs hook onto the same client. The entry is removed when the transfer ends, after the
 * target's source is set or the broken file is deleted. The PDF routine downloads without that
 * registry.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Permissions;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Core;
using Xamarin.Essentials;
using System;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.UI.Views;
using Syncfusion.SfPdfViewer.XForms;
using Rectangle = Xamarin.Forms.Rectangle;
using Newtonsoft.Json;

namespace SelsaVik.Common
{
    public static class GlobalHelper
    {
        /// <summary>
        /// Public and shared, so any code can read or clear it; WriteDebug appends new lines at the
        /// end.
        /// </summary>
        public static List<string> DebugMessages = new List<string>();

        private static readonly Random _Rand = new Random();

        public static void WriteDebug(MethodBase mb, Exception ex)
        {
            WriteDebug(mb, ex.ToString());
        }

        public static void WriteDebug(MethodBase mb)
        {
            WriteDebug(mb, "");
        }

        /// <summary>
        /// Opacity is set to 0 before showing so the 500 ms fade starts from transparent; the fade
        /// is not awaited, so the method returns while it runs.
        /// </summary>
        public static void FadeToVisible(this ImageButton btn)
        {
            btn.Opacity = 0;
            btn.IsVisible = true;
            btn.FadeTo(1, 500);
        }

        public static void WriteDebug(MethodBase mb, int count)
        {
            WriteDebug(mb, count.ToString());
        }

        /// <summary>
        /// Lines read "HH:mm:ss - MethodName - details", and empty or whitespace details leave only
        /// the time and the method name; there is no date part.
        /// </summary>
        public static void WriteDebug(MethodBase mb, string details)
        {
            var curTime = DateTime.Now.ToString("HH:mm:ss");
            // The trim comes before the add: at 101 entries one is dropped and one added, so
            // WriteDebug alone keeps the count at 101 from then on.
            if (DebugMessages.Count > 100)
            {
                DebugMessages.RemoveAt(0);
            }

            var line = $"{curTime} - {mb.Name}";
            if (!string.IsNullOrWhiteSpace(details))
            {
                line += $" - { details}";
            }
            DebugMessages.Add(line);
        }

        /// <summary>
        /// Scales NextDouble's [0, 1) value by count and truncates it, giving 0 to count-1; for
        /// example count 5 with 0.93 gives 4.65, then 4. A count of 0 returns 0.
        /// </summary>
        public static int GetRandomIndex(int count)
        {
            return (int)(_Rand.NextDouble() * count);
        }

        /// <summary>
        /// Joins with the platform newline; no arguments give an empty string, and a null element
        /// becomes an empty line.
        /// </summary>
        public static string ConcatWithNewLine(params string[] list)
        {
            return string.Join(Environment.NewLine, list);
        }
        
        /// <summary>
        /// Blocks the caller until the whole body is read. It returns null only when Connectivity
        /// reports no internet access; a malformed URL or a failed request throws instead.
        /// </summary>
        public static string DownloadString(string URL)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                using (WebClient client = new WebClient())
                {
                    Uri uri = new Uri(URL);
                    return client.DownloadString(uri);
                }
            }
            return null;
        }

        /// <summary>
        /// Maps each URL string, exactly as passed in, to the WebClient still downloading it; an
        /// entry is added before the download starts and removed in its completion handler.
        /// </summary>
        private static Dictionary<string, WebClient> DownloadsInProgress = new Dictionary<string, WebClient>();
        
        public static string GenCacheFileNameFromUrl(string url)
        {
            url = url.ToLower();

            var suffix = "";

            if (url.EndsWith(".jpg"))
            {
                suffix = ".jpg";
            }
            else if (url.EndsWith(".png"))
            {
                suffix = ".png";
            }
            else if (url.EndsWith(".bmp"))
            {
                suffix = ".bmp";
            }
            else if (url.EndsWith(".pdf"))
            {
                suffix = ".pdf";
            }
            else if (url.EndsWith(".mp3"))
            {
                suffix = ".mp3";
            }
            else if (url.EndsWith(".mp4"))
            {
                suffix = ".mp4";
            }
            else if (url.EndsWith(".json"))
            {
                suffix = ".json";
            }
            else if (url.EndsWith(".xml"))
            {
                suffix = ".xml";
            }
            else if (url.EndsWith(".txt"))
            {
                suffix = ".txt";
            }

            return (suffix == "" ? url : url.ToLower().Replace(suffix, ""))
                .Replace("https", "")
                .Replace("http", "")
                .Replace(":", "")
                .Replace("/", "")
                .Replace("?", "")
                .Replace(".", "")
                .Replace("=", "")
                .Replace("-", "")
                .Replace("'", "")
                .Replace(" ", "")
                .Replace(")", "")
                .Replace("(", "")
                .Replace("]", "")
                .Replace("[", "")
                +suffix;
        }

        /// <summary>
        /// The same URL always yields the same path, which is how later calls find an earlier
        /// download; URLs that differ only in letter case share one path.
        /// </summary>
        public static string GetCachePath(string url)
        {
            var fileName = GenCacheFileNameFromUrl(url);
            return Path.Combine(FileSystem.CacheDirectory, fileName);
        }

        /// <summary>
        /// A malformed URL or a failed launch is logged, not thrown, so callers can await this
        /// without their own try block.
        /// </summary>
        public static async Task OpenBrowser(string url)
        {
            try
            {
                Uri uri = new Uri(url); 
                WriteDebug(MethodInfo.GetCurrentMethod(), url);                
                await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
            }
            catch(Exception ex)
            {
                WriteDebug(MethodInfo.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Only StackLayout and Grid parents are handled; a button with no parent or another kind
        /// of parent is left where it is.
        /// </summary>
        public static void DetachButtons(params ImageButton [] btns)
        {
            foreach (var btn in btns)
            {
                if (btn.Parent != null)
                {
                    if (btn.Parent is StackLayout)
                    {
                        ((StackLayout)btn.Parent).Children.Remove(btn);
                    }
                    else if (btn.Parent is Grid)
                    {
                        ((Grid)btn.Parent).Children.Remove(btn);
                    }
                }
            }
        }

        /// <summary>
        /// When visible, an optional new image is set and the button is appended to the end of the
        /// panel; otherwise it is removed from its StackLayout or Grid parent, which need not be
        /// this panel.
        /// </summary>
        public static void AddButtonIfVisibleElseDetach(this StackLayout panel, ImageButton btn, bool isVisible = true, ImageSource img = null)
        {
            if (isVisible) 
            {
                if (img != null)
                {
                    btn.Source = img;
                }

                panel.Children.Add(btn);
            }
            else 
            {
                DetachButtons(btn);
            }
        }

        /// <summary>
        /// The store address is built from InitPackage, and a failure is only logged by
        /// OpenBrowser.
        /// </summary>
        public static async Task OpenGooglePlayLinkOfThisPackage()
        {
            await OpenBrowser($"https://play.google.com/store/apps/details?id=live.solveno.{PackageConfig.InitPackage}");
        }

        /// <summary>
        /// Reads from the assembly that holds LoadResourceText; package id abc selects resource
        /// SelsaVik.Package.abc.abc_Setting.json. A missing resource gives a null stream, and the
        /// StreamReader constructor then throws.
        /// </summary>
        public static PackageSettingRoot ReadPackageJson(string packageId)
        {
            PackageSettingRoot result = null;
            var type = typeof(LoadResourceText);
            var assembly = type.GetTypeInfo().Assembly;
            var file = $"{GlobalConsts.PackageResDotPath}{packageId}.{packageId}_Setting.json";

            using (var sr = new StreamReader(assembly.GetManifestResourceStream(file)))
            {
                result = JsonConvert.DeserializeObject<PackageSettingRoot>(sr.ReadToEnd());
            }
            return result;
        }
        
        /// <summary>
        /// Returns 0 instead of infinity or NaN for a zero divisor: Div(5, 0) is 0 and Div(5, 2) is
        /// 2.5.
        /// </summary>
        public static double Div(double x, double y)
        {
            if (y == 0) return 0;
            return x / y;
        }
        
        /// <summary>
        /// A finished cache file is used at once. An unknown URL starts a download whose completion
        /// handler sets the player's source. A URL already downloading gets an extra completion
        /// handler on the running client, so several players wait on one download. The method
        /// returns before any download ends.
        /// </summary>
        public static void DownloadMp3(string url, MediaElement xPlayer)
        {
            var cachePath = GetCachePath(url);
            // A file can exist while its download is still writing it, so a URL that is in
            // progress goes to the waiting branch instead of using a partial file.
            if (File.Exists(cachePath) && !DownloadsInProgress.ContainsKey(url))
            {
                xPlayer.Source = new FileMediaSource { File = cachePath };
                return;
            }

            if (!DownloadsInProgress.ContainsKey(url))
            {
                WebClient client = new WebClient();
                // Registered before the download starts, so a call made meanwhile joins this
                // client instead of starting a second one on the same file.
                DownloadsInProgress[url] = client;
                client.DownloadProgressChanged += (sender, e) =>
                {
                    WriteDebug(MethodBase.GetCurrentMethod(), $"{e.ProgressPercentage}% -> {url}");
                };
                client.DownloadFileCompleted += (sender, e) =>
                {
                    try
                    {
                        // A failed or cut-off download is not kept as cache.
                        if (e.Error != null)
                        {
                            File.Delete(cachePath);
                            // Rethrown only to reach the catch that logs it; the finally block
                            // still clears the entry, so the next call starts a fresh download.
                            throw e.Error;
                        }
                        xPlayer.Source = new FileMediaSource { File = cachePath };
                    }
                    catch (Exception ex)
                    {
                        WriteDebug(MethodBase.GetCurrentMethod(),  ex);
                    }
                    finally
                    {
                        DownloadsInProgress.Remove(url);
                    }
                };
                client.DownloadFileAsync(new Uri(url), cachePath);
            }
            else
            {
                var client = DownloadsInProgress[url];
                if (client != null)
                {
                    // Added to the running client, this handler runs after the first caller's
                    // handler, since event handlers run in the order they were added.
                    client.DownloadFileCompleted += (sender, e) =>
                    {
                        try
                        {
                            xPlayer.Source = new FileMediaSource { File = cachePath };
                        }
                        catch (Exception ex)
                        {
                            WriteDebug(MethodBase.GetCurrentMethod(), ex);
                        }
                    };
                }
            }
        }
        
        /// <summary>
        /// Same cache-and-share flow as DownloadMp3, with the downloaded file becoming the image
        /// button's source.
        /// </summary>
        public static void DownloadImage(string url, ImageButton imgButton)
        {
            var cachePath = GetCachePath(url);
            if (File.Exists(cachePath) && !DownloadsInProgress.ContainsKey(url))
            {
                imgButton.Source = ImageSource.FromFile(cachePath);
                return;
            }

            if (!DownloadsInProgress.ContainsKey(url))
            {
                WebClient client = new WebClient();
                DownloadsInProgress[url] = client;
                client.DownloadProgressChanged += (sender, e) =>
                {
                    WriteDebug(MethodBase.GetCurrentMethod(), $"{e.ProgressPercentage}% -> {url}");
                };
                client.DownloadFileCompleted += (sender, e) =>
                {
                    try
                    {
                        // A failed or cut-off download is not kept as cache.
                        if (e.Error != null)
                        {
                            File.Delete(cachePath);
                            throw e.Error;
                        }
                        imgButton.Source = ImageSource.FromFile(cachePath);
                    }
                    catch (Exception ex)
                    {
                        WriteDebug(MethodBase.GetCurrentMethod(), ex);
                    }
                    finally
                    {
                        DownloadsInProgress.Remove(url);
                    }
                };
                client.DownloadFileAsync(new Uri(url), cachePath);
            }
            else
            {
                var client = DownloadsInProgress[url];
                if (client != null)
                {
                    client.DownloadFileCompleted += (sender, e) =>
                    {
                        try
                        {
                            imgButton.Source = ImageSource.FromFile(cachePath);
                        }
                        catch (Exception ex)
                        {
                            WriteDebug(MethodBase.GetCurrentMethod(), ex);
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Same flow as DownloadMp3, with the cached image set as the page's background.
        /// </summary>
        public static void DownloadPageBackgroundImage(string url, Page page)
        {
            var cachePath = GetCachePath(url);
            if (File.Exists(cachePath) && !DownloadsInProgress.ContainsKey(url))
            {
                page.BackgroundImageSource = ImageSource.FromFile(cachePath);
                return;
            }

            if (!DownloadsInProgress.ContainsKey(url))
            {
                WebClient client = new WebClient();
                DownloadsInProgress[url] = client;
                client.DownloadProgressChanged += (sender, e) =>
                {
                    WriteDebug(MethodBase.GetCurrentMethod(), $"{e.ProgressPercentage}% -> {url}");
                };
                client.DownloadFileCompleted += (sender, e) =>
                {
                    try
                    {
                        // A failed or cut-off download is not kept as cache.
                        if (e.Error != null)
                        {
                            File.Delete(cachePath);
                            throw e.Error;
                        }
                        page.BackgroundImageSource = ImageSource.FromFile(cachePath);
                    }
                    catch (Exception ex)
                    {
                        WriteDebug(MethodBase.GetCurrentMethod(), ex);
                    }
                    finally
                    {
                        DownloadsInProgress.Remove(url);
                    }
                };
                client.DownloadFileAsync(new Uri(url), cachePath);
            }
            else
            {
                var client = DownloadsInProgress[url];
                if (client != null)
                {
                    client.DownloadFileCompleted += (sender, e) =>
                    {
                        try
                        {
                            page.BackgroundImageSource = ImageSource.FromFile(cachePath);
                        }
                        catch (Exception ex)
                        {
                            WriteDebug(MethodBase.GetCurrentMethod(), ex);
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Deletes each file directly inside the cache directory but not in subfolders, and leaves
        /// DownloadsInProgress as it is; a delete that throws stops the loop.
        /// </summary>
        public static void ClearAllCache()
        {
            foreach (var file in Directory.GetFiles(FileSystem.CacheDirectory))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// True when the cached file exists and either expectedLength is 0 or less, which skips the
        /// size check, or its size matches. A mismatch, such as 1024 bytes found where 2048 were
        /// expected, deletes the file and returns false. Nothing is downloaded here.
        /// </summary>
        public static bool CheckValidCacheExist(string url, long expectedLength)
        {

            var cachePath = GetCachePath(url);
            if(File.Exists(cachePath))
            {
                if (expectedLength > 0)
                {
                    using (FileStream s = File.OpenRead(cachePath))
                    {
                        var realLength = s.Length;
                        if(realLength != expectedLength)
                        {
                            File.Delete(cachePath);
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }

                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// An existing cache file is loaded straight away; otherwise the file is downloaded and
        /// loaded when the transfer ends. DownloadsInProgress is not used, so each call for an
        /// uncached URL starts its own client. The streams opened here are not disposed and stay
        /// open after loading.
        /// </summary>
        public static void DownloadPdfFromHttpUrl(string url, SfPdfViewer viewer)
        {
            var cachePath = GetCachePath(url);

            if (File.Exists(cachePath))
            {
                var file = File.Open(cachePath, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read);

                viewer.LoadDocument(file);

            }
            else
            {
                WebClient client = new WebClient();

                client.DownloadProgressChanged += (sender, e) =>
                {
                };
                client.DownloadFileCompleted += (sender, e) =>
                {
                    try
                    {
                        if (e.Error != null)
                        {
                            throw e.Error;
                        }
                        // Opened read-only with FileShare.Read, so other readers can still open
                        // the cache file.
                        var file = File.Open(cachePath, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read);

                        viewer.LoadDocument(file);
                    }
                    catch (Exception ex)
                    {
                        // A failed download or a file the viewer can't load is not kept as cache.
                        File.Delete(cachePath);
                        WriteDebug(MethodBase.GetCurrentMethod(), ex);
                    }
                };
                client.DownloadFileAsync(new Uri(url), cachePath);

            }
        }


      
    }

}
