/*
 * Drives the whole app through AppOnPhone, one fresh phone per test, and checks what it prints and
 * what its current screen shows against the sample catalogue served on the loopback address. Each
 * phone runs the app's start-up in its constructor, so most tests first answer the alert that
 * start-up leaves open and then tap elements found by their screen text. Some tests pass an edit
 * function that rewrites the served JSON, to cut a cool-down to a few seconds or to empty the
 * banner unit id. Tests also read and set the app's static state, such as LocallySavedData,
 * directly; AppOnPhone resets that state for each phone, and tests never run in parallel.
 */
using System.IO;
using SelsaVik.Common;
using SelsaVik.Views;
using Xunit;

namespace SelsaVik.Tests
{
    /// <summary>
    /// One test a job, each through App started on the phone against the served sample catalogue.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Start_BuildsMenuGroupsAndRecommendedFromTheCatalogue()
        {
            using var app = new AppOnPhone();
            // The constructor has already started the app, so this holds everything written during
            // start-up; reading it also empties it.
            var printed = app.Printed();
            // The stub snack bar prints each toast with its duration, so both start-up toasts can
            // be matched with their 7 and 5 seconds.
            Assert.Contains("toast (7s): Welcome back!", printed);
            Assert.Contains("toast (5s): Tap a cover to read a story.", printed);
            Assert.Contains("ad: banner ca-app-pub-5550001110000004/1000000001", printed);
            // This alert stays open after start-up, which is why the other tests begin with
            // Do("yes").
            Assert.Contains("== alert: Announcements", printed);
            // The number in the diamond image is the credit count: the earn credit test sets 4
            // credits, earns 3 and then sees Diamond7.
            Assert.Contains("btnCreditLeft image=Diamond10", printed);
            Assert.Contains("btnMenuToggle image=Menu", printed);
            // The settings button only appears once the menu is toggled open, as the menu toggle
            // test shows.
            Assert.DoesNotContain("btnSetting", printed);
            foreach (var name in new[] { "Favorites", "Recommended", "Animals", "Bedtime", "Fairy Tales", "The Clever Fox", "Moon Castle" })
            {
                Assert.Contains($"Label \"{name}\"", printed);
            }
            Assert.DoesNotContain("Secret Garden", printed);
            app.Do("wait 1.2");
            Assert.Contains("CLICK HERE TO WATCH 1 AD TO EARN 3 CREDITS", app.Screen);
        }

        [Fact]
        public void NoConnection_AlertsAndReinstallOpensTheStorePage()
        {
            using var app = new AppOnPhone(offline: true);
            // PHONE_OFFLINE makes connectivity report no network, so no banner is placed, and
            // answering yes opens the app's store page in the browser.
            Assert.Contains("== alert: Unable to connect", app.Printed());
            Assert.DoesNotContain("adBanner", app.Screen);
            Assert.Contains("browser: https://play.google.com/store/apps/details?id=live.solveno.a00004", app.Do("yes"));
        }

        [Fact]
        public void Groups_TapSelectsTheGroupAndListsItsItems()
        {
            using var app = new AppOnPhone();
            // Dismisses the announcements alert that start-up leaves open.
            app.Do("yes");
            // The label line has no number of its own, so Tap falls back to the nearest numbered
            // line above it, the group's image button.
            var printed = app.Tap("Label \"Animals\"");
            Assert.Contains("toast (3s): Loading 'Animals' ...", printed);
            // The tapped group's button gets a yellow border while the Recommended button's border
            // turns transparent.
            Assert.Matches("#5 ImageButton image=.*border=Yellow", app.Screen);
            Assert.Matches("#4 ImageButton image=Recommended border=Transparent", app.Screen);
            Assert.Contains("Label \"Sleepy Owl\"", app.Screen);
            Assert.DoesNotContain("Label \"Dragon Picnic\"", app.Screen);
            // Nothing has been downloaded yet, so Sleepy Owl's cover is drawn at opacity 0.3; in
            // the free download test the cover line loses its opacity once the file is cached.
            // Each row is the cover, the title, then a grid holding the numbered heart button and
            // the cost image.
            Assert.Matches(@"coversowl.png opacity=0.3\s+Label ""Sleepy Owl""\s+Grid\s+#\d+ ImageButton image=HeartEmpty\s+Image image=Diamond2", app.Screen);
        }

        [Fact]
        public void Favourite_HeartTogglesIsSavedAndListedByName()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            // With next, Tap moves from the title line to the first numbered line below it, which
            // in each row is the heart button.
            Assert.Contains("Adding 'The Clever Fox' to Your Favorite", app.Tap("\"The Clever Fox\"", next: true));
            Assert.Contains("Adding 'Sleepy Owl' to Your Favorite", app.Tap("\"Sleepy Owl\"", next: true));
            // Favourites are kept as names joined by | in the order they were added.
            Assert.Equal("The Clever Fox|Sleepy Owl", LocallySavedData.FavoriteList);
            app.Tap("Label \"Favorites\"");
            // The Favorites group lists Sleepy Owl before The Clever Fox, each with a filled
            // heart, and leaves out items that are not favourites.
            Assert.Matches(@"""Sleepy Owl""[^#]+#\d+ ImageButton image=HeartFilled[\s\S]+""The Clever Fox""", app.Screen);
            Assert.DoesNotContain("Lost Star", app.Screen);
            Assert.Contains("Removing 'Sleepy Owl' from Your Favorite", app.Tap("\"Sleepy Owl\"", next: true));
            Assert.Equal("The Clever Fox", LocallySavedData.FavoriteList);
        }

        [Fact]
        public void FreeDownload_AsksDownloadsAndTheItemTurnsSolid()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            // An item that is not yet downloaded asks before downloading; yes fetches its PDF.
            Assert.Contains("== alert: Free Download", app.Tap("\"The Lost Star\""));
            app.Do("yes");
            Assert.Matches(@"coversstar.png\s+Label ""The Lost Star""", app.Screen);
            // The PDF goes to the cache folder under this phone's home, and a single match shows
            // it was stored once.
            Assert.Single(Directory.GetFiles(Path.Combine(app.Home, "cache"), "*storiesstar.pdf"));
        }

        [Fact]
        public void OpenItem_SpendsItsCostOrAsksToWatchAnAd()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            // Giant Turnip and Dragon Picnic are each tapped and their prompt accepted once; only
            // the second tap on Dragon Picnic opens it.
            app.Tap("\"Giant Turnip\"");
            app.Do("yes");
            app.Tap("\"Dragon Picnic\"");
            app.Do("yes");
            Assert.Contains("Loading 'Dragon Picnic' ...", app.Tap("\"Dragon Picnic\""));
            Assert.StartsWith("[GamePage]", app.Screen);
            // 5 credits remain after the steps above, which the next step shows is too few for
            // Giant Turnip.
            Assert.Equal(5, LocallySavedData.CreditLeft);
            app.Do("back");
            Assert.Contains("== alert: Not Enough Credit", app.Tap("\"Giant Turnip\""));
            // A refused open spends nothing.
            Assert.Equal(5, LocallySavedData.CreditLeft);
        }

        [Fact]
        public void GamePage_ShowsThePdfAndItsMenuWorks()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            app.Tap("\"The Clever Fox\"");
            app.Do("yes");
            app.Tap("\"The Clever Fox\"");
            // The page count comes from the stub viewer counting page objects in the served PDF,
            // and zoom starts at 100 percent.
            Assert.Contains("SfPdfViewer pdfViewer pages=3 zoom=100", app.Screen);
            Assert.Contains("adBanner ad=ca-app-pub-5550001110000004/1000000001", app.Screen);
            Assert.DoesNotContain("btnZoomIn", app.Screen);
            app.Tap("btnMenuToggle");
            app.Tap("btnZoomIn");
            // Each zoom step moves 20 points: 100 to 120 and back to 100.
            Assert.Contains("zoom=120", app.Screen);
            app.Tap("btnZoomOut");
            Assert.Contains("zoom=100", app.Screen);
            Assert.Contains("btnSpeaker image=SpeakerRed", app.Screen);
            app.Tap("btnSpeaker");
            Assert.Contains("btnSpeaker image=SpeakerGreen", app.Screen);
            Assert.Contains("rotate: landscape", app.Tap("btnRotate"));
            app.Tap("btnBack");
            Assert.StartsWith("[MainPage]", app.Screen);
            // Back on the main page, the background player plays at volume 1 after the speaker was
            // turned green on the game page.
            Assert.Contains("volume=1", app.Screen);
        }

        [Fact]
        public void EarnCredit_RewardedAdRaisesCreditThenCoolsDown()
        {
            // Cuts the served reward cool-down from 15 to 3 seconds so it ends within the test.
            using var app = new AppOnPhone(edit: (path, json) => json.Replace("\"RewardAdCoolDownSeconds\": 15", "\"RewardAdCoolDownSeconds\": 3"));
            app.Do("yes");
            // Credit is set directly in the saved data so the earned amount can be read off the
            // icon: 4 + 3 = 7, shown as Diamond7.
            LocallySavedData.CreditLeft = 4;
            Assert.Contains("== alert: Earn Credit", app.Tap("btnRewardWatchAd"));
            var printed = app.Do("yes");
            Assert.Contains("ad: rewarded ca-app-pub-5550001110000004/3000000003", printed);
            Assert.Contains("You've earned 3 credit!", printed);
            Assert.Contains("btnCreditLeft image=Diamond7", app.Screen);
            // After the reward a sound is loaded into the player, and it is not muted.
            Assert.Contains("xPlayer source=", app.Screen);
            Assert.DoesNotContain("volume=0", app.Screen);
            app.Do("wait 1.2");
            // After 1.2 of the 3 seconds the countdown may read either 2 or 3, hence [23];
            // meanwhile the button is dimmed and disabled.
            Assert.Matches("btnRewardWatchAd \"PLEASE WAIT [23] SECONDS FOR ANOTHER AD\" opacity=0.9 disabled", app.Screen);
            // 4.2 seconds in all passes the 3-second cool-down, so the offer returns.
            app.Do("wait 3");
            Assert.Contains("btnRewardWatchAd \"CLICK HERE TO WATCH 1 AD TO EARN 3 CREDITS\"", app.Screen);
            // The credit button opens the same Earn Credit prompt as the reward button.
            Assert.Contains("== alert: Earn Credit", app.Tap("btnCreditLeft"));
        }

        [Fact]
        public void InterstitialAd_ShownEachCoolDownAndCounted()
        {
            // Cuts the interstitial cool-down from 90 to 3 seconds, so a single 3-second wait
            // brings up an interstitial.
            using var app = new AppOnPhone(edit: (path, json) => json.Replace("\"InterstitialAdCoolDownSeconds\": 90", "\"InterstitialAdCoolDownSeconds\": 3"));
            app.Do("yes");
            Assert.Contains("ad: interstitial ca-app-pub-5550001110000004/2000000002", app.Do("wait 3"));
            // The count is kept per page type and ad type in GlobalSettings, whose AdCountDict
            // AppOnPhone clears for each phone, so 1 means this one showing.
            Assert.Equal(1, GlobalSettings.GetAdCount(typeof(MainPage), 0, AdType.Interstitial));
            // After the interstitial the main page's player is back at volume 1.
            Assert.Contains("volume=1", app.Screen);
        }

        [Fact]
        public void MenuToggle_ShowsAndHidesTheOptionalButtons()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            app.Tap("btnMenuToggle");
            // All seven optional buttons appear together once the menu is toggled open.
            foreach (var name in new[] { "btnSpeaker", "btnRotate", "btnOpenGooglePlay", "btnShareThisApp", "btnRateThisApp", "btnBuyUsACoffee", "btnSetting" })
            {
                Assert.Contains(name, app.Screen);
            }
            app.Tap("btnMenuToggle");
            // A second toggle hides them again, but the credit button stays.
            Assert.DoesNotContain("btnSetting", app.Screen);
            Assert.Contains("btnCreditLeft", app.Screen);
        }

        [Fact]
        public void Speaker_TogglesVolumeAndIconAndIsRemembered()
        {
            string home;
            // Both phones share one home, so the second reads the preferences file the first wrote
            // and starts with the speaker already off.
            using (var app = new AppOnPhone())
            {
                home = app.Home;
                app.Do("yes");
                app.Tap("btnMenuToggle");
                app.Tap("btnSpeaker");
                Assert.Contains("btnSpeaker image=SpeakerRed", app.Screen);
                Assert.Contains("volume=0", app.Screen);
            }
            using (var app = new AppOnPhone(home: home))
            {
                app.Do("yes");
                app.Tap("btnMenuToggle");
                Assert.Contains("btnSpeaker image=SpeakerRed", app.Screen);
                app.Tap("btnSpeaker");
                Assert.Contains("btnSpeaker image=SpeakerGreen", app.Screen);
                Assert.Contains("volume=1", app.Screen);
            }
        }

        [Fact]
        public void Rotate_RefusedUntilTheFirstBannerImpressionThenFlips()
        {
            // With the banner unit id emptied in the served JSON no banner impression happens, so
            // rotation is refused with a message and no rotate line is printed.
            using (var app = new AppOnPhone(edit: (path, json) => json.Replace("ca-app-pub-5550001110000004/1000000001", "")))
            {
                app.Do("yes");
                app.Tap("btnMenuToggle");
                var printed = app.Tap("btnRotate");
                Assert.Contains("Please wait for a few second before rotate", printed);
                Assert.DoesNotContain("rotate:", printed);
            }
            using (var app = new AppOnPhone())
            {
                app.Do("yes");
                app.Tap("btnMenuToggle");
                Assert.Contains("rotate: landscape", app.Tap("btnRotate"));
                // Each further tap flips between landscape and portrait.
                Assert.Contains("rotate: portrait", app.Tap("btnRotate"));
            }
        }

        [Theory]
        [InlineData("btnOpenGooglePlay", "Thanks for your support", "browser: https://play.google.com/store/apps/developer?id=Solveno")]
        [InlineData("btnShareThisApp", "Tell Your Friends", "share: https://play.google.com/store/apps/details?id=live.solveno.a00004")]
        [InlineData("btnRateThisApp", "Give Us 5 Stars", "browser: https://play.google.com/store/apps/details?id=live.solveno.a00004")]
        [InlineData("btnBuyUsACoffee", "Buy Us A Coffee", "ad: rewarded ca-app-pub-5550001110000004/3000000003")]
        public void MenuButton_AsksFirstThenActs(string button, string alert, string action)
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            app.Tap("btnMenuToggle");
            var printed = app.Tap(button);
            Assert.Contains($"== alert: {alert}", printed);
            // Nothing happens until the alert is answered; yes then performs the action.
            Assert.DoesNotContain(action, printed);
            Assert.Contains(action, app.Do("yes"));
        }

        [Fact]
        public void Settings_ResetVersionInfoPrivacyAndClose()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            // Adds Sleepy Owl to the favourites so the reset below has a list to clear.
            app.Tap("\"Sleepy Owl\"", next: true);
            app.Tap("btnMenuToggle");
            app.Tap("btnSetting");
            var version = app.Tap("\"View Version Info\"");
            // The version info alert shows values read from the served package settings, such as
            // the banner unit id.
            Assert.Contains("GPV: 1.0.3", version);
            Assert.Contains("PN: a00004", version);
            Assert.Contains("BI: ca-app-pub-5550001110000004/1000000001", version);
            Assert.Contains("[Verified]", version);
            // Yes closes the version info alert; the settings button is tapped again before each
            // option that follows.
            app.Do("yes");
            app.Tap("btnSetting");
            Assert.Contains("browser: https://selsavik.example/privacy.html", app.Tap("\"View Privary Policy Online\""));
            app.Tap("btnSetting");
            Assert.Contains("== alert: Are you sure?", app.Tap("\"Reset Cache and Status\""));
            app.Do("yes");
            // Reset empties the cache folder and the favourites list and closes the settings
            // overlay.
            Assert.Empty(Directory.GetFiles(Path.Combine(app.Home, "cache")));
            Assert.Equal("", LocallySavedData.FavoriteList);
            Assert.DoesNotContain("grdSetupOverlay", app.Screen);
            app.Tap("btnSetting");
            app.Tap("\"Close\"");
            Assert.DoesNotContain("grdSetupOverlay", app.Screen);
        }

        [Fact]
        public void DebugOverlay_ShowsTheLogAndCloses()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            // Submitting the text debug as feedback opens the debug overlay, whose log includes
            // the package configuration request to the local server.
            app.Feedback("debug");
            Assert.Contains("Editor edtDebug", app.Screen);
            Assert.Contains("GetPackageConfigurationJson - http://127.0.0.1:", app.Screen);
            app.Tap("\"Close\"");
            Assert.DoesNotContain("grdDebugOverlay", app.Screen);
        }

        [Fact]
        public void InAppPurchase_ConnectsFindsNoProductAndBuysNothing()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            // Submitting iap as feedback opens the in-app purchase overlay; here the product query
            // finds none and the purchase comes back null.
            app.Feedback("iap");
            app.Tap("\"Connect IAP\"");
            Assert.Contains("| ConnectAsync: True", app.Screen);
            app.Tap("\"Get Product\"");
            Assert.Contains("| InAppPurchase: 0", app.Screen);
            app.Tap("\"Make Purchase\"");
            Assert.Contains("|  purchase == null", app.Screen);
            app.Tap("\"Close\"");
            Assert.DoesNotContain("grdIAPOverlay", app.Screen);
        }

        [Fact]
        public void BackgroundMusicAndImage_FromTheItemsElseThePackage()
        {
            using var app = new AppOnPhone();
            app.Do("yes");
            app.Tap("Label \"Bedtime\"");
            // Selecting Bedtime sets the night background and a looping theme at full volume, and
            // the music file is cached exactly once.
            Assert.Matches(@"background=image=.*backgroundsnight\.png", app.Screen);
            Assert.Matches(@"xPlayer source=.*musictheme\.mp3 volume=1 looping", app.Screen);
            Assert.Single(Directory.GetFiles(Path.Combine(app.Home, "cache"), "*musictheme.mp3"));
        }

        [Fact]
        public void PublicHelpers_ReadPackageJsonAndSuggestUpgrade()
        {
            using var app = new AppOnPhone();
            // Called while the start-up alert is still open, since these helpers read the package
            // JSON and the settings directly.
            var setting = GlobalHelper.ReadPackageJson("a00004");
            Assert.Equal("ca-app-pub-5550001110000004/3000000003", setting.AdUnitIds.RewardedId);
            Assert.False(setting.PackageConfig.IsFreeMode);
            Assert.False(GlobalSettings.ShouldSuggestUpgrade());
            Assert.False(GlobalImageSource.IsExistCurrentStageImage("img_menu.png"));
            // The cache path keeps the URL's file extension.
            Assert.EndsWith(".png", GlobalHelper.GetCachePath("http://127.0.0.1/covers/fox.png"));
        }
    }
}
