/*
 * Checks the app's rules end to end with xUnit: cache file naming and checking, per-address
 * catalogue caching, grouping and access filtering, recommendations, credits and the ad cool-down,
 * zoom limits, favourites storage, upgrade suggestions, feedback commands, failed downloads and
 * offline prompts. Most tests either start from a fresh temporary home via NewHome or drive a
 * whole app through AppOnPhone, tapping named controls, answering prompts and matching the printed
 * screen text. Shared state sits in the PHONE_HOME and PHONE_OFFLINE environment variables and in
 * static settings, so tests reset these before they assert.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using SelsaVik.Common;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace SelsaVik.Tests
{
    /// <summary>
    /// The rules that the jobs rest on, related cases grouped.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Gives a test an empty home. It creates a unique temp subdirectory prefixed "phone",
        /// points PHONE_HOME at it, clears the offline flag and resets static state so nothing from
        /// an earlier test carries over. It returns the path so a caller can hand the same home to
        /// a later AppOnPhone.
        /// </summary>
        private static string NewHome()
        {
            var home = Directory.CreateTempSubdirectory("phone").FullName;
            Environment.SetEnvironmentVariable("PHONE_HOME", home);
            // Setting the variable to null removes it; without this, a test that went offline
            // would leave every later test offline.
            Environment.SetEnvironmentVariable("PHONE_OFFLINE", null);
            AppOnPhone.ResetStatics();
            return home;
        }

        [Fact]
        public void CacheFileName_DropsAddressCharactersAndKeepsAKnownSuffix()
        {
            // The first case shows the scheme dropped, the text lower-cased and punctuation
            // removed while the trailing ".png" keeps its dot. The query-string case gets no
            // suffix. In the third case only the last suffix keeps its dot, so both addresses map
            // to the same name.
            Assert.Equal("hostexampleabcover1.png", GlobalHelper.GenCacheFileNameFromUrl("HTTP://Host.Example/a-b/Cover(1).PNG"));
            Assert.Equal("hxy1", GlobalHelper.GenCacheFileNameFromUrl("https://h/x?y=1"));
            Assert.Equal(GlobalHelper.GenCacheFileNameFromUrl("http://h/ab.pdf"), GlobalHelper.GenCacheFileNameFromUrl("http://h/a.pdf/b.pdf"));
        }

        [Fact]
        public void ValidCache_NeedsTheExpectedLengthAndDeletesAWrongOne()
        {
            NewHome();
            var url = "http://h/story.pdf";
            // No file has been written yet, so the check fails.
            Assert.False(GlobalHelper.CheckValidCacheExist(url, 10));
            File.WriteAllText(GlobalHelper.GetCachePath(url), "0123456789");
            Assert.True(GlobalHelper.CheckValidCacheExist(url, 10));
            // An expected length of 0 accepts any existing file, while 10 matches the ten
            // characters written.
            Assert.True(GlobalHelper.CheckValidCacheExist(url, 0));
            // A length mismatch, 10 on disk against 11 expected, both fails the check and deletes
            // the cached file, as the next assertion shows.
            Assert.False(GlobalHelper.CheckValidCacheExist(url, 11));
            Assert.False(File.Exists(GlobalHelper.GetCachePath(url)));
        }

        [Fact]
        public void CatalogueCache_IsKeptPerAddressAndUsedOnlyWhenCachingIsOn()
        {
            NewHome();
            var server = CatalogueServer.Instance;
            // An identity edit serves the catalogue unchanged; later edits rewrite it, so a fresh
            // download can be told apart from a cached copy.
            server.Edit = (path, json) => json;
            var url = server.BaseUrl + "a00004/a00004_ContentConfiguration.json";
            Assert.True(CachableRemoteContentSettings.LoadConfiguration(url, true));
            Assert.Equal(url, LocallySavedData.LastContentConfigurationUrl);

            // The server now renames a story, yet a load with caching on still returns the cached
            // "Moon Castle" until caching is turned off.
            server.Edit = (path, json) => json.Replace("Moon Castle", "Sun Castle");
            Assert.True(CachableRemoteContentSettings.LoadConfiguration(url, true));
            Assert.Contains(CachableRemoteContentSettings.ContentConfigurationRoot.Items, x => x.Name == "Moon Castle");
            Assert.True(CachableRemoteContentSettings.LoadConfiguration(url, false));
            Assert.Contains(CachableRemoteContentSettings.ContentConfigurationRoot.Items, x => x.Name == "Sun Castle");

            server.Edit = (path, json) => json;
            // A different query string counts as a different address, and it becomes the recorded
            // last address.
            Assert.True(CachableRemoteContentSettings.LoadConfiguration(url + "?v=2", true));
            Assert.Contains(CachableRemoteContentSettings.ContentConfigurationRoot.Items, x => x.Name == "Moon Castle");
            Assert.Equal(url + "?v=2", LocallySavedData.LastContentConfigurationUrl);

            // A fresh home has no cache, so a load while offline has nothing to fall back on and
            // returns false.
            NewHome();
            Environment.SetEnvironmentVariable("PHONE_OFFLINE", "1");
            Assert.False(CachableRemoteContentSettings.LoadConfiguration(url, true));
        }

        [Fact]
        public void Groups_SplitOnCommasAndItemsFilteredByAccessLevel()
        {
            using (var app = new AppOnPhone())
            {
                // A story listing several comma-separated groups appears under each of them, for
                // example "Sleepy Owl" under both Animals and Bedtime.
                Assert.Equal(new[] { "Animals", "Bedtime", "Fairy Tales" }, GlobalSettings.Groups.Keys.ToArray());
                Assert.Contains(GlobalSettings.Groups["Animals"], x => x.Name == "Sleepy Owl");
                Assert.Contains(GlobalSettings.Groups["Bedtime"], x => x.Name == "Sleepy Owl");
                // "Secret Garden" stays hidden at access level 0 and appears once the edit raises
                // CurrentAccessLevel to 1.
                Assert.DoesNotContain(GlobalSettings.Items, x => x.Name == "Secret Garden");
            }
            using (var app = new AppOnPhone(edit: (path, json) => json.Replace("\"CurrentAccessLevel\": 0", "\"CurrentAccessLevel\": 1")))
            {
                Assert.Contains(GlobalSettings.Groups["Bedtime"], x => x.Name == "Secret Garden");
            }
        }

        [Fact]
        public void Recommended_TakesNonFavouritesFirstAndAtMostTenAtRandom()
        {
            var home = NewHome();
            LocallySavedData.FavoriteList = "The Clever Fox";
            using (var app = new AppOnPhone(home: home))
            {
                var names = ItemNames(app.Screen);
                // The saved favourite "The Clever Fox" comes last, after all non-favourites.
                Assert.Equal(new[] { "Sleepy Owl", "The Lost Star", "Dragon Picnic", "Giant Turnip", "Moon Castle", "The Clever Fox" }, names);
            }
            // With twelve stories in the catalogue, the list holds ten names with no repeats.
            using (var app = new AppOnPhone(edit: (path, json) => path.EndsWith("ContentConfiguration.json") ? TwelveItems(json) : json))
            {
                var names = ItemNames(app.Screen);
                Assert.Equal(10, names.Length);
                Assert.Equal(10, names.Distinct().Count());
            }
        }

        /// <summary>
        /// Skips screen lines until the first one containing "pnlItems", keeps the label lines, and
        /// takes the text between the first pair of quotes, so a line with Label "Sleepy Owl"
        /// yields Sleepy Owl.
        /// </summary>
        private static string[] ItemNames(string screen) =>
            screen.Split('\n').SkipWhile(x => !x.Contains("pnlItems")).Where(x => x.Contains("Label \"")).Select(x => x.Split('"')[1]).ToArray();

        /// <summary>
        /// Replaces the catalogue's Items with twelve clones of the first item, named "Story 1" to
        /// "Story 12". All other fields match, so only the count differs from the real catalogue.
        /// </summary>
        private static string TwelveItems(string json)
        {
            var catalogue = JObject.Parse(json);
            var first = catalogue["Items"][0];
            catalogue["Items"] = new JArray(Enumerable.Range(1, 12).Select(i =>
            {
                var item = first.DeepClone();
                item["Name"] = $"Story {i}";
                return item;
            }));
            return catalogue.ToString();
        }

        [Fact]
        public void Credit_EarnedUpToTheMaximum()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            // Starting at 9, one rewarded ad may only bring the credit up to the maximum of 10,
            // and the diamond image follows the capped value.
            LocallySavedData.CreditLeft = 9;
            app.Tap("btnRewardWatchAd");
            app.Do("yes");
            Assert.Equal(10, LocallySavedData.CreditLeft);
            Assert.Contains("btnCreditLeft image=Diamond10", app.Screen);
        }

        [Fact]
        public void RewardCoolDown_RefusesAnotherAdUntilItEnds()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            app.Tap("btnRewardWatchAd");
            app.Do("yes");
            // After a short wait the remaining cool-down shown lies between 10 and 14 seconds, and
            // no rewarded ad is played.
            app.Do("wait 1.2");
            app.Tap("btnCreditLeft");
            var printed = app.Do("yes");
            Assert.Matches(@"toast \(3s\): Please wait 1[0-4] seconds before watch another quick Ad. Thanks.", printed);
            Assert.DoesNotContain("ad: rewarded", printed);

            // With no credit left, a second tap on a story repeats the wait message for the
            // earn-credits offer instead of raising an alert.
            LocallySavedData.CreditLeft = 0;
            app.Tap("\"The Lost Star\"");
            app.Do("yes");
            printed = app.Tap("\"The Lost Star\"");
            Assert.Matches(@"Please wait \d+ seconds before watch another quick Ad to Earn 3 Credits", printed);
            Assert.DoesNotContain("== alert", printed);
        }

        [Fact]
        public void Zoom_CappedAtTheMaximumAndNotBelowFifty()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            app.Tap("\"The Clever Fox\"");
            app.Do("yes");
            app.Tap("\"The Clever Fox\"");
            app.Tap("btnMenuToggle");
            var viewer = Application.Current.MainPage.Navigation.NavigationStack.Last().FindByName<SfPdfViewer>("pdfViewer");
            // Starting at 390, zooming in stops at 400; starting at 60, zooming out stops at 50.
            viewer.ZoomPercentage = 390;
            app.Tap("btnZoomIn");
            Assert.Equal(400, viewer.ZoomPercentage);
            viewer.ZoomPercentage = 60;
            app.Tap("btnZoomOut");
            Assert.Equal(50, viewer.ZoomPercentage);
        }

        [Fact]
        public void Favourites_SavedJoinedAndReadBackWithoutEmptyNames()
        {
            NewHome();
            // Empty names between separators are dropped when the list is read back.
            LocallySavedData.FavoriteList = "a||b|";
            Assert.Equal(new[] { "a", "b" }, LocallySavedData.GetFavorites().Keys.ToArray());
            LocallySavedData.AddToFavorite("c");
            // Adding writes the joined list straight to Preferences under this key.
            Assert.Equal("a|b|c", Preferences.Get("SavedData_FavoriteList", ""));
            LocallySavedData.RemoveFromFavorite("a");
            // Removing a name that is not in the list leaves the list unchanged.
            LocallySavedData.RemoveFromFavorite("missing");
            Assert.Equal("b|c", LocallySavedData.FavoriteList);
        }

        /// <summary>
        /// In these rows an upgrade is suggested when the Play version is newer or missing, or when
        /// the ad setting does not match. A mismatch means a remote application id that differs
        /// from the manifest's, unit ids that are null, or unit ids whose prefix differs from the
        /// application id's part before "~". An equal or older Play version with matching settings
        /// suggests nothing.
        /// </summary>
        [Theory]
        [InlineData("1.0.3", "1.0.3", "ca-app-pub-1~2", "ca-app-pub-1/", false)]
        [InlineData("1.0.3", "1.0.4", "ca-app-pub-1~2", "ca-app-pub-1/", true)]
        [InlineData("1.0.3", "1.0.2", "ca-app-pub-1~2", "ca-app-pub-1/", false)]
        [InlineData("1.2.10", "1.3", "ca-app-pub-1~2", "ca-app-pub-1/", true)]
        [InlineData("1.0.3", "1.0.3", "ca-app-pub-1~2", "ca-app-pub-9/", true)]
        [InlineData("1.0.3", "1.0.3", "ca-app-pub-1~3", "ca-app-pub-1/", true)]
        [InlineData("1.0.3", "1.0.3", "ca-app-pub-1~2", null, true)]
        [InlineData("1.0.3", null, "ca-app-pub-1~2", "ca-app-pub-1/", true)]
        public void SuggestUpgrade_WhenGooglePlayIsNewerOrTheAdSettingIsInvalid(string appVersion, string playVersion, string remoteApplicationId, string unitPrefix, bool expected)
        {
            AppInfo.VersionString = appVersion;
            GlobalSettings.AdmobApplicationIdFromManifest = "ca-app-pub-1~2";
            GlobalSettings.AdUnitIds = unitPrefix == null ? null : new AdMobSetting { BannerId = unitPrefix + "1", InterstitialId = unitPrefix + "2", RewardedId = unitPrefix + "3" };
            RemotePackageSettings.PackageConfigurationRoot = new PackageConfigurationRoot
            {
                PackageValidation = new PackageValidation { VersionOnGooglePlay = playVersion, AdmobApplicationId = remoteApplicationId }
            };
            Assert.Equal(expected, GlobalSettings.ShouldSuggestUpgrade());
        }

        [Fact]
        public void FeedbackRestart_ClearsSavedDataAndReloadsTheGivenVersion()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            app.Tap("\"The Clever Fox\"");
            app.Do("yes");
            app.Tap("\"Sleepy Owl\"", next: true);
            LocallySavedData.IsSpeakerOn = false;
            // "restart 2" reloads with the version 2 package configuration, shows its announcement
            // and clears saved data. As a result the speaker is back on, the credit and ad
            // controls are gone, the downloaded story is dimmed again and the favourite heart is
            // empty.
            var printed = app.Feedback("restart 2");
            Assert.Contains("a00004_PackageConfiguration_v2.json", string.Join("\n", GlobalHelper.DebugMessages.TakeLast(20)));
            Assert.Contains("== alert: Announcements", printed);
            Assert.Contains("Every story is free this month.", printed);
            Assert.True(LocallySavedData.IsSpeakerOn);
            Assert.DoesNotContain("Image image=Diamond", app.Screen);
            Assert.DoesNotContain("btnCreditLeft", app.Screen);
            Assert.DoesNotContain("btnRewardWatchAd", app.Screen);
            Assert.Contains("xPlayer source=none", app.Screen);
            Assert.Matches(@"coversfox.png opacity=0.3\s+Label ""The Clever Fox""", app.Screen);
            Assert.Matches(@"""Sleepy Owl""\s+Grid\s+#\d+ ImageButton image=HeartEmpty", app.Screen);

            app.Do("yes");
            app.Tap("\"Moon Castle\"");
            app.Do("yes");
            app.Tap("\"Moon Castle\"");
            // Under this configuration a story opens the game page while the credit stays at 10.
            Assert.StartsWith("[GamePage]", app.Screen);
            Assert.Equal(10, LocallySavedData.CreditLeft);
        }

        [Fact]
        public void Feedback_UnservedVersionAlertsAndOtherTextIsThanked()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            app.Tap("btnMenuToggle");
            app.Tap("btnSetting");
            app.Tap("\"Submit Feedback\"");
            // Submitting empty feedback and submitting ordinary text both raise the Feedback
            // alert.
            Assert.Contains("== alert: Feedback", app.Tap("\"Submit\""));
            app.Do("yes");
            Assert.Contains("== alert: Feedback", app.Feedback("stories are great"));
            app.Do("yes");
            // A restart to a version the server does not serve raises the connection alert, and no
            // banner is shown.
            var printed = app.Feedback("restart 9");
            Assert.Contains("== alert: Unable to connect", printed);
            Assert.DoesNotContain("adBanner", app.Screen);
        }

        [Fact]
        public void FailedDownloads_AreNotKeptAsCacheAndLeaveThePageUsable()
        {
            // The edit points several assets at missing files, zeroes a content size of 1432 and
            // replaces one story address with text that is not a web address.
            using var app = new AppOnPhone(edit: (path, text) => Regex.Replace(text
                .Replace("covers/fox.png", "covers/gone.png").Replace("music/forest.mp3", "music/gone.mp3")
                .Replace("backgrounds/night.png", "backgrounds/gone.png")
                .Replace("stories/star.pdf", "stories/gone.pdf").Replace("\"ContentSize\": 1432", "\"ContentSize\": 0"),
                "\"[^\"]*stories/dragon.pdf\"", "\"not a web address\""));
            app.Do("yes");
            app.Tap("\"The Lost Star\"");
            app.Do("yes");
            // The failed download leaves the story dimmed as not downloaded.
            Assert.Matches(@"coversstar.png opacity=0.3\s+Label ""The Lost Star""", app.Screen);
            app.Tap("\"Dragon Picnic\"");
            Assert.Contains("== alert: Unable to connect", app.Do("yes"));
            app.Do("no");
            // After the alert is dismissed, neither the status overlay nor any disabled control
            // remains.
            Assert.DoesNotContain("grdStatusOverlay", app.Screen);
            Assert.DoesNotContain("disabled", app.Screen);
            app.Tap("Label \"Animals\"");
            // No file for a failed download is left in the cache directory.
            Assert.Empty(Directory.GetFiles(Path.Combine(app.Home, "cache"), "*gone*"));
        }

        [Fact]
        public void Offline_DownloadAndAdsAskToConnect()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            Environment.SetEnvironmentVariable("PHONE_OFFLINE", "1");
            app.Tap("\"The Lost Star\"");
            var printed = app.Do("yes");
            Assert.Contains("== alert: Unable to connect", printed);
            // The offline alert offers Retry on the "no" answer.
            Assert.Contains("[no] Retry", printed);
            app.Do("no");
            app.Tap("btnRewardWatchAd");
            printed = app.Do("yes");
            // Asking for a rewarded ad while offline shows a toast and plays no ad.
            Assert.Contains("toast (3s): Please ensure you are connected to internet.", printed);
            Assert.DoesNotContain("ad: rewarded", printed);
        }
    }
}
