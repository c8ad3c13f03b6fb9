/*
 * Drives the main page's background music and image, sharing, snackbar toasts, the settings and
 * feedback overlays, the AdMob ad callbacks and an in-app billing diagnostic panel. Ads follow a
 * load-then-show pattern: a request first sets a lock flag in GlobalSettings and mutes the
 * speaker, the Loaded callback shows the ad, and later callbacks count it and release the lock.
 * Rewarded ads start from a button, pass a cooldown check in _SecToCoolBeforeNextAd, and on reward
 * credit the user and restart that cooldown. Interstitials are driven by a one-second timer that
 * counts InterstitialAdNextPopUp down and requests an ad whenever it reaches zero and no rewarded
 * ad holds its lock.
 */
using SelsaVik.Common;
using SelsaVik.Views;
using MarcTron.Plugin;
using MarcTron.Plugin.CustomEventArgs;
using Plugin.InAppBilling;
using Syncfusion.SfPdfViewer.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelsaVik.Views
{
    public partial class MainPage : ContentPage
    {
        #region BackGroundMusic
        /// <summary>
        /// Picks one background track at random from a pool and downloads it only when it differs
        /// from the last one chosen, so repeated calls that land on the same track do not reload
        /// it. For example, filtered items with lists ["a","b"] and ["c"] give a pool of three.
        /// </summary>
        public void SetBackgroundMusic()
        {
            if (RemotePackageSettings.PackageConfig.EnableBackgroundMusic)
            {
                List<string> BackgroundMusics = new List<string>();
                // Item lists take precedence: if any filtered item has its own list, only item
                // lists are pooled and the package-level list is ignored entirely.
                if (_CurrentFilteredItems.Any(x => x.BackgroundMusics != null))
                {
                    foreach (ItemConfig itemConfig in _CurrentFilteredItems)
                    {
                        if (itemConfig.BackgroundMusics != null)
                        {
                            BackgroundMusics.AddRange(itemConfig.BackgroundMusics);
                        }
                    }
                }
                else if (RemotePackageSettings.PackageConfig.BackgroundMusics != null)
                {
                    BackgroundMusics.AddRange(RemotePackageSettings.PackageConfig.BackgroundMusics);
                }
                // An empty pool leaves the player untouched, so whatever was playing before keeps
                // its source.
                if (BackgroundMusics.Count > 0)
                {
                    var selectedBackgroundMusic = BackgroundMusics[GlobalHelper.GetRandomIndex(BackgroundMusics.Count)];
                    if (_LastLoadedBackgroundMusic != selectedBackgroundMusic)
                    {
                        _LastLoadedBackgroundMusic = selectedBackgroundMusic;
                        GlobalHelper.DownloadMp3(selectedBackgroundMusic, xPlayer);
                    }
                }
            }
            else
            {
                // With background music turned off in the remote config, the player's source is
                // cleared.
                xPlayer.Source = null;
            }
        }

        #endregion BackGroundMusic

        #region BackGroundImage
        /// <summary>
        /// Follows the same pool, precedence and random-pick rules as SetBackgroundMusic. The page
        /// itself is passed so the helper can apply the downloaded image as this page's background.
        /// </summary>
        public void SetBackgroundImage()
        {
            if (RemotePackageSettings.PackageConfig.EnableBackgroundImage)
            {
                List<string> BackgroundImages = new List<string>();
                if (_CurrentFilteredItems.Any(x => x.BackgroundImages != null))
                {
                    foreach (ItemConfig itemConfig in _CurrentFilteredItems)
                    {
                        if (itemConfig.BackgroundImages != null)
                        {
                            BackgroundImages.AddRange(itemConfig.BackgroundImages);
                        }
                    }
                }
                else if (RemotePackageSettings.PackageConfig.BackgroundImages != null)
                {
                    BackgroundImages.AddRange(RemotePackageSettings.PackageConfig.BackgroundImages);
                }
                if (BackgroundImages.Count > 0)
                {
                    var selectedBackgroundImage = BackgroundImages[GlobalHelper.GetRandomIndex(BackgroundImages.Count)];
                    if (_LastLoadedBackgroundImage != selectedBackgroundImage)
                    {
                        _LastLoadedBackgroundImage = selectedBackgroundImage;
                        GlobalHelper.DownloadPageBackgroundImage(selectedBackgroundImage, this);
                    }
                }
            }
            else
            {
                // Turning the feature off in the remote config removes the current page
                // background.
                BackgroundImageSource = null;
            }

        }
        #endregion BackGroundImage

        #region Share
        /// <summary>
        /// The link is used both as the shared URI and as the title of the platform share sheet.
        /// </summary>
        public async Task ShareUri(string uri)
        {
            await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest
            {
                Uri = uri,
                Title = uri
            });
        }
        #endregion Share

        #region Toast Common
        /// <summary>
        /// The snackbar task is not awaited, so the caller continues at once while the message
        /// stays up for durationInSec seconds.
        /// </summary>
        void DisplayToastMessage(int durationInSec, string msg)
        {
            var options = new SnackBarOptions
            {
                MessageOptions = new MessageOptions
                {
                    Message = msg,
                },
                Duration = TimeSpan.FromSeconds(durationInSec)
            };
            this.DisplaySnackBarAsync(options);
        }
        #endregion Toast Common

        #region Connection Related
        /// <summary>
        /// With forceExit the negative button becomes "Exit App" and ends the app's process;
        /// otherwise that button only dismisses the alert. The positive button always opens the
        /// store page for this package.
        /// </summary>
        public async void DisplayPleaseConnect(bool forceExit)
        {
            string btnRetryCaption = "Retry";
            if (forceExit)
            {
                btnRetryCaption = "Exit App";
            }
            // DisplayAlert returns true for the accept button ("Re-install now") and false for the
            // second button, whose caption depends on forceExit.
            if (await DisplayAlert("Unable to connect", "Please make sure you are connected to internet. If problem continues, please reinstall the latest version from Google Play", "Re-install now", btnRetryCaption))
            {
                await GlobalHelper.OpenGooglePlayLinkOfThisPackage();
            }
            else
            {
                if (forceExit)
                {
                    // Ends the process with exit code 0 right away; no page lifecycle code gets a
                    // chance to run first.
                    Environment.Exit(0);
                }
            }
        }
        /// <summary>
        /// Asks for confirmation first and opens the all-apps store URL from the remote package
        /// config only on acceptance.
        /// </summary>
        public async void LaunchWebSite()
        {
            var result = await DisplayAlert("Thanks for your support", "Would you like to check our apps on Google Play?", "Sure - Show Me the Fun!", "May be later");
            if (result)
            {
                await GlobalHelper.OpenBrowser(RemotePackageSettings.PackageConfig.GooglePlayUrlForAllApps);
            }
        }
        #endregion Connection Related

        #region Show Rewarded Video - Method
        /// <summary>
        /// Only requests the ad; the ad is shown later by Current_OnRewardedVideoAdLoaded. The
        /// thank-you toast appears as soon as the request is made, before any ad has loaded.
        /// </summary>
        public void ShowRewardedVideo()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                DisplayToastMessage(3, "Thanks for your support!");
                GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod());
                // Every orientation takes the default branch, so the orientation does not change
                // the behaviour.
                switch (SelectedOrientation)
                {
                    default:
                        // While a rewarded ad holds the lock, a second tap does nothing beyond the
                        // toast. The lock is released in Current_OnRewarded,
                        // Current_OnRewardedVideoAdClosed and
                        // Current_OnRewardedVideoAdFailedToLoad.
                        if (!GlobalSettings.IsRewardAdRunningLock)
                        {
                            LockRewardAd();
                            var options = new MTRewardedAdOptions
                            {
                                CustomData = "1",
                                UserId = "1",
                            };

                            CrossMTAdmob.Current.LoadRewardedVideo(GlobalSettings.AdUnitIds.RewardedId, options);
                        }
                        break;
                }
            }
            else
            {
                DisplayToastMessage(3, GlobalConsts.NoInternetAlert);
            }
        }
        #endregion Show Rewarded Video - Method

        #region Buttons On Click
        /// <summary>
        /// Hides every other overlay and toggles the setup overlay, so at most one of these panels
        /// is visible at a time.
        /// </summary>
        private void btnSetting_Clicked(object sender, EventArgs e)
        {
            grdDebugOverlay.IsVisible = false;
            grdIAPOverlay.IsVisible = false;
            grdSubmitFeedbackOverlay.IsVisible = false;
            grdSetupOverlay.IsVisible = !grdSetupOverlay.IsVisible;
        }

        /// <summary>
        /// Opens this app's store page only when the user accepts the prompt.
        /// </summary>
        public async void BtnRateThisApp_Clicked(object sender, EventArgs e)
        {
            var result = await DisplayAlert("Give Us 5 Stars", "Please Rate Us 5 Stars To Support Us", "Sure - Definitely 5 Stars!", "May be later");
            if (result)
            {
                await GlobalHelper.OpenBrowser(RemotePackageSettings.PackageConfig.GooglePlayUrlForThisApp);
            }
        }
        public void BtnOpenGooglePlay_Clicked(object sender, EventArgs e)
        {
            LaunchWebSite();
        }
        /// <summary>
        /// Shares this app's store URL through ShareUri only after the user agrees.
        /// </summary>
        private async void BtnShareThisApp_Clicked(object sender, System.EventArgs e)
        {
            var result = await DisplayAlert("Tell Your Friends", "Thanks for liking our games, Please share the joy with your friends", "Sure - Share Now!", "May be later");
            if (result)
            {
                await ShareUri(RemotePackageSettings.PackageConfig.GooglePlayUrlForThisApp);
            }
        }
        /// <summary>
        /// After the user agrees, the request goes through the cooldown check instead of calling
        /// ShowRewardedVideo directly.
        /// </summary>
        private async void BtnBuyUsACoffee_Clicked(object sender, System.EventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod());
            var result = await DisplayAlert("Buy Us A Coffee", "Please support us by watch an quick Ad.", "Sure - Well Done!", "May be later");
            if (result )
            {
                DisplayRewardedVideoUnlessDuringCoolDownPeriod();
            }
        }
        /// <summary>
        /// RewardedXCoins sets _SecToCoolBeforeNextAd to the configured cooldown, and a value of 1
        /// or less lets a new ad through. For example, right after a reward with a 60-second
        /// cooldown, a tap shows "Please wait 60 seconds".
        /// </summary>
        private void DisplayRewardedVideoUnlessDuringCoolDownPeriod()
        {
            if (_SecToCoolBeforeNextAd <= 1)
            {
                ShowRewardedVideo();
            }
            else
            {
                DisplayToastMessage(3, string.Format("Please wait {0} seconds before watch another quick Ad. Thanks.", _SecToCoolBeforeNextAd)); ;
            }
        }

        /// <summary>
        /// Clears the saved state and the cache only when the user confirms, but the setup overlay
        /// closes whichever answer is given.
        /// </summary>
        private async void btnClearCache_Clicked(object sender, System.EventArgs e)
        {
            if (await DisplayAlert("Are you sure?", "Press 'Yes' to reset app status and clear all cache", "Yes", "No"))
            {
                LocallySavedData.ClearLocallySavedData();
                GlobalHelper.ClearAllCache();
            }
            grdSetupOverlay.IsVisible = false;
        }

        private void btnSubmitFeedback_Clicked(object sender, System.EventArgs e)
        {
            grdSetupOverlay.IsVisible = false;
            grdSubmitFeedbackOverlay.IsVisible = true;
        }

        private void btnVersionInfo_Clicked(object sender, System.EventArgs e)
        {
            DisplayVersionInfo();
            grdSetupOverlay.IsVisible = false;
        }
        /// <summary>
        /// Shows a diagnostic summary. Its first line is the app name, and the other lines carry
        /// short labels: store and installed versions, the package name with a fixed prefix
        /// removed, the config fields, ad unit info, ad counts and the seconds left before the next
        /// interstitial.
        /// </summary>
        void DisplayVersionInfo()
        {
            var txtPassValidation = "[Verified]";
            // The status reads "[Invalid]" when the package validation rejects the manifest's
            // AdMob application id together with the configured ad unit ids.
            if (!RemotePackageSettings.PackageConfigurationRoot.PackageValidation.ValidateAdmobSetting(GlobalSettings.AdmobApplicationIdFromManifest, GlobalSettings.AdUnitIds))
            {
                txtPassValidation = "[Invalid]";
            }
            var txtVersionInfo = GlobalHelper.ConcatWithNewLine(new string[]
            {
                AppInfo.Name,
                $"GPV: {RemotePackageSettings.PackageConfigurationRoot.PackageValidation.VersionOnGooglePlay}",
                $"PV: {AppInfo.VersionString}",
                $"PN: {AppInfo.PackageName.Replace("live.solveno.", "")}",
                $"IP: {PackageConfig.InitPackage}",
                $"CV: {PackageConfig.RemotePackageConfigurationVersion}",
                GlobalSettings.AdUnitIds.GetInfo(),
                GlobalSettings.PrintAdCountDict(),
                $"IAs:  { InterstitialAdNextPopUp}",
                txtPassValidation
            });
            // The alert task is not awaited, so the method returns while the dialog is still open.
            DisplayAlert("Version Info", txtVersionInfo, "Close");
        }
        private void btnViewPolicy_Clicked(object sender, System.EventArgs e)
        {
            // The browser task is not awaited, so the overlay closes without waiting for the page
            // to open.
            GlobalHelper.OpenBrowser(RemotePackageSettings.PackageConfig.PrivacyUrl);
            grdSetupOverlay.IsVisible = false;
        }
        private void ClosebtnSetting_Clicked(object sender, System.EventArgs e)
        {
            grdSetupOverlay.IsVisible = false;
        }
        #endregion Buttons On Click

        #region Admob Handling
        /// <summary>
        /// Like the other rewarded lifecycle callbacks here, this only logs the current reward
        /// count for this page type and orientation. The count itself changes only in
        /// Current_OnRewarded.
        /// </summary>
        void Current_OnRewardedVideoStarted(object sender, EventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Reward));
        }

        void Current_OnRewardedVideoAdOpened(object sender, EventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Reward));
        }
        void Current_OnRewardedVideoAdLeftApplication(object sender, EventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Reward));
        }
        /// <summary>
        /// Runs the credit first, so the credit and the new cooldown are set before the lock is
        /// released and the saved speaker state comes back.
        /// </summary>
        void Current_OnRewarded(object sender, MTEventArgs e)
        {
            RewardedXCoins();
            GlobalSettings.IncrementAdCount(GetType(), SelectedOrientation, AdType.Reward);
            UnLockRewardAd();
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Reward));
        }
        /// <summary>
        /// Saves the current speaker state and mutes the speaker while an interstitial runs. Each
        /// lock must be followed by an unlock before the next lock, because a second lock would
        /// save the muted state as the one to restore.
        /// </summary>
        private void LockInterstitialAd()
        {
            GlobalSettings.IsInterstitialAdRunningLock = true;
            IsSpeakOnBeforeInterstitialAd = LocallySavedData.IsSpeakerOn;
            SetSpeakerOff();
        }
        /// <summary>
        /// Restores the speaker to the value saved when the lock was taken.
        /// </summary>
        private void UnLockInterstitialAd()
        {
            GlobalSettings.IsInterstitialAdRunningLock = false;
            SetSpeakerToValue(IsSpeakOnBeforeInterstitialAd);
        }
        /// <summary>
        /// Keeps its own saved speaker field, so the rewarded and interstitial locks cannot
        /// overwrite each other's saved state.
        /// </summary>
        private void LockRewardAd()
        {
            GlobalSettings.IsRewardAdRunningLock = true;
            IsSpeakOnBeforeRewardAd = LocallySavedData.IsSpeakerOn;
            SetSpeakerOff();
        }
        private void UnLockRewardAd()
        {
            GlobalSettings.IsRewardAdRunningLock = false;
            SetSpeakerToValue(IsSpeakOnBeforeRewardAd);
        }

        /// <summary>
        /// Adds the configured reward to the credit and caps it at the maximum. For example, a
        /// credit of 8 plus an earned 5 with a maximum of 10 becomes 13 and is clamped to 10. The
        /// toast still reports the configured 5.
        /// </summary>
        public void RewardedXCoins()
        {
            LocallySavedData.CreditLeft = LocallySavedData.CreditLeft + RemotePackageSettings.PackageConfig.CreditEarnedAfterRewardAd;
            if (LocallySavedData.CreditLeft > LocallySavedData.MaxCreditAllowed)
            {
                LocallySavedData.CreditLeft = LocallySavedData.MaxCreditAllowed;
            }
            DisplayToastMessage(3, $"You've earned {RemotePackageSettings.PackageConfig.CreditEarnedAfterRewardAd} credit! Thanks for your support!");
            // Items are re-evaluated after the credit changes, so ones the new balance allows can
            // become enabled.
            CheckAndEnableItems();
            // Starts the cooldown that DisplayRewardedVideoUnlessDuringCoolDownPeriod checks
            // before the next rewarded ad.
            _SecToCoolBeforeNextAd = RemotePackageSettings.PackageConfig.RewardAdCoolDownSeconds;
        }

        void Current_OnRewardedVideoAdFailedToLoad(object sender, MTEventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), e.ErrorMessage);
            // A failed load releases the lock and restores the speaker, so the user can try again
            // without a reward being credited.
            UnLockRewardAd();
        }

        void Current_OnRewardedVideoAdClosed(object sender, EventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Reward));
            // Closing also releases the lock, so an ad closed without a reward never leaves it
            // stuck. After a reward, this second unlock restores the same saved speaker value
            // again.
            UnLockRewardAd();
        }

        void Current_OnRewardedVideoAdCompleted(object sender, EventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Reward));
        }

        void Current_OnRewardedVideoAdLoaded(object sender, EventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Reward));
            // The rewarded video is shown only once this Loaded event arrives.
            CrossMTAdmob.Current.ShowRewardedVideo();
        }


        /// <summary>
        /// This and the following banner callbacks only log, except the impression handler.
        /// </summary>
        void AdBanner_AdsLeftApplication(object sender, EventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Banner));
        }

        void AdBanner_AdsClosed(object sender, EventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Banner));
        }

        void AdBanner_AdsClicked(object sender, EventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Banner));
        }

        void AdBanner_AdsOpened(object sender, EventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Banner));
        }

        void AdBanner_AdsLoaded(object sender, EventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Banner));
        }
        void AdBanner_AdsFailedToLoad(object sender, MTEventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), e.ErrorMessage);

        }
        /// <summary>
        /// Banners are counted on each impression rather than on load, and the flag records that at
        /// least one impression has happened.
        /// </summary>
        void AdBanner_AdsImpression(object sender, EventArgs e)
        {
            GlobalSettings.IncrementAdCount(GetType(), SelectedOrientation, AdType.Banner);
            IsFirstBannerImpressionLoaded = true;
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Banner));
        }

        private void ResetInterstitialAdCoolDown()
        {
            // Sets the countdown that HandlePeriodicInterstitialAdPopUp decrements once per second
            // back to the configured period.
            InterstitialAdNextPopUp = RemotePackageSettings.PackageConfig.InterstitialAdCoolDownSeconds;
        }

        void Current_OnInterstitialOpened(object sender, EventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Interstitial));
        }

        /// <summary>
        /// Interstitials are counted when they close. The countdown is reset again so the next
        /// period is measured from the close, and the unlock brings back the speaker state saved
        /// before the ad.
        /// </summary>
        void Current_OnInterstitialClosed(object sender, EventArgs e)
        {
            GlobalSettings.IncrementAdCount(GetType(), SelectedOrientation, AdType.Interstitial);
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Interstitial));
            ResetInterstitialAdCoolDown();
            UnLockInterstitialAd();
        }

        void Current_OnInterstitialLoaded(object sender, EventArgs e)
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), SelectedOrientation, AdType.Interstitial));
            // The interstitial is displayed only after this load event, following the same
            // load-then-show pattern as rewarded ads.
            CrossMTAdmob.Current.ShowInterstitial();
        }

        /// <summary>
        /// Device.StartTimer runs the callback on the UI thread, and returning true repeats it
        /// every second for as long as the app runs. Each call starts its own timer, so a second
        /// call would make both countdowns advance twice per second.
        /// </summary>
        private void StartEventClock()
        {
            GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod());
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                UpdateCoolDownTimerAndBlink();
                HandlePeriodicInterstitialAdPopUp();
                return true;
            });
        }
        /// <summary>
        /// With a 120-second cooldown, the load request goes out on the 120th tick. While a
        /// rewarded ad holds its lock, the counter keeps dropping below zero and the request is
        /// retried on each tick until the lock is released.
        /// </summary>
        private void HandlePeriodicInterstitialAdPopUp()
        {
            InterstitialAdNextPopUp--;
            if (InterstitialAdNextPopUp <= 0)
            {
                if (!GlobalSettings.IsRewardAdRunningLock)
                {
                    LockInterstitialAd();
                    GlobalHelper.WriteDebug(System.Reflection.MethodInfo.GetCurrentMethod());
                    CrossMTAdmob.Current.LoadInterstitial(GlobalSettings.AdUnitIds.InterstitialId);
                    // Resetting right after the request restarts the countdown even if the ad
                    // never loads or shows.
                    ResetInterstitialAdCoolDown();
                }
            }
        }

        #endregion Admob Handling

        #region Debug Window
        private void CloseSubmitFeedbackButton_Clicked(object sender, System.EventArgs e)
        {
            grdSubmitFeedbackOverlay.IsVisible = false;
        }

        /// <summary>
        /// The trimmed feedback text doubles as a command. Exact, case-sensitive matches of
        /// "debug", "iap", "restart" or "restart " followed by a version open the matching panel or
        /// reset the app, and any other text just gets a thank-you alert.
        /// </summary>
        private void SubmitFeedbackButton_Clicked(object sender, System.EventArgs e)
        {
            grdSubmitFeedbackOverlay.IsVisible = false;
            var feedback = (edtSubmitFeedback.Text ?? "").Trim();
            if (feedback == "debug")
            {
                // Debug messages are joined with a blank line between entries to make them easier
                // to read in the editor.
                edtDebug.Text = string.Join(Environment.NewLine + Environment.NewLine, GlobalHelper.DebugMessages);
                grdDebugOverlay.IsVisible = true;
            }
            else if (feedback == "iap")
            {
                grdIAPOverlay.IsVisible = true;
            }
            else if (feedback == "restart")
            {
                // Saved data and the cache are wiped before Restart, so the page reinitialises
                // from scratch before the appearing logic runs again.
                LocallySavedData.ClearLocallySavedData();
                GlobalHelper.ClearAllCache();
                Restart();
				RunWhenMainPageAppears();
            }
            else if (feedback.StartsWith("restart "))  //with argument for version
            {
                LocallySavedData.ClearLocallySavedData();
                GlobalHelper.ClearAllCache();
                // Reads the raw editor text and removes every "restart" in it before trimming. For
                // example, "restart 12" becomes "12", which becomes the config version to load.
                PackageConfig.RemotePackageConfigurationVersion = edtSubmitFeedback.Text.Replace("restart", "").Trim();

                Restart();
				RunWhenMainPageAppears();
            }
            else
            {
                DisplayAlert("Feedback", "Thanks for your feedback!", "Close");
            }
        }
        private void CloseDebugButton_Clicked(object sender, System.EventArgs e)
        {
            grdDebugOverlay.IsVisible = false;
        }
        #endregion Debug Window

        #region Hard Buttons
        private void BtnConnectIAP_Clicked(object sender, EventArgs e)
        {
            ConnectIAP();
        }
        /// <summary>
        /// Writes a connect and disconnect trace into the IAP debug editor. The disconnect in
        /// finally runs even when the connect throws, and the exception text is added to the trace.
        /// </summary>
        private async void ConnectIAP()
        {
            var msg = "ConnectIAP()";

            try
            {
                msg += Environment.NewLine + "Is supported: " + CrossInAppBilling.IsSupported.ToString();

                var connected = await CrossInAppBilling.Current.ConnectAsync();
                msg += Environment.NewLine + "ConnectAsync: " + connected.ToString();
            }
            catch (Exception ex)
            {
                msg += Environment.NewLine + "Exception: " + ex;
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
                msg += Environment.NewLine + "DisconnectAsync";
            }
            edtIAPDebug.Text = msg;
        }

        private void BtnGetProduct_Clicked(object sender, EventArgs e)
        {
            GetProduct();
        }

        /// <summary>
        /// Queries both non-consumable and consumable product info with the same productIds and
        /// lists each product's details in the IAP debug editor.
        /// </summary>
        private async void GetProduct()
        {
            var msg = "GetProduct()";
            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync();

                msg += Environment.NewLine + "Is Connected = " + connected;

                // When the connection fails, both queries are skipped, but the finally block still
                // disconnects.
                if (!connected)
                {
                    msg = msg + Environment.NewLine + "Couldn't connect";
                }
                else
                {
                    //Product List
                    msg += Environment.NewLine + "InAppPurchase=======";
                    var productDetails = await billing.GetProductInfoAsync(ItemType.InAppPurchase, productIds);
                    if (productDetails != null)
                    {
                        msg += Environment.NewLine + "InAppPurchase: " + productDetails.Count();

                        foreach (var product in productDetails)
                        {
                            msg += Environment.NewLine + "=> " + product.Name;
                            msg += Environment.NewLine + "=> " + product.LocalizedPrice;
                            msg += Environment.NewLine + "=> " + product.ProductId;
                            msg += Environment.NewLine + "=> " + product.CurrencyCode;
                            msg += Environment.NewLine + "=> " + product.AndroidExtras.OriginalPrice;
                        }
                    }
                    else
                    {
                        msg += Environment.NewLine + "InAppPurchase: Null";
                    }

                    //Product List
                    msg += Environment.NewLine + "InAppPurchaseConsumable=======";
                    var productDetailsConsumable = await billing.GetProductInfoAsync(ItemType.InAppPurchaseConsumable, productIds);
                    if (productDetailsConsumable != null)
                    {
                        msg += Environment.NewLine + "InAppPurchaseConsumable: " + productDetailsConsumable.Count();

                        foreach (var product in productDetailsConsumable)
                        {
                            msg += Environment.NewLine + "=> " + product.Name;
                            msg += Environment.NewLine + "=> " + product.LocalizedPrice;
                            msg += Environment.NewLine + "=> " + product.ProductId;
                            msg += Environment.NewLine + "=> " + product.CurrencyCode;
                            msg += Environment.NewLine + "=> " + product.AndroidExtras.OriginalPrice;
                        }
                    }
                    else
                    {
                        msg += Environment.NewLine + "InAppPurchaseConsumable: Null";
                    }
                }
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                msg += Environment.NewLine + purchaseEx;
            }
            catch (Exception ex)
            {
                msg += Environment.NewLine + ex;
            }
            finally
            {
                msg += Environment.NewLine + "DisconnectAsync";
                await billing.DisconnectAsync();
            }
            edtIAPDebug.Text = msg;
        }
        public void BtnMakePurchase_Clicked(object sender, EventArgs e)
        {
            // Only the first entry of productIds is bought from this button.
            MakePurchase(productIds[0]);
        }
        #endregion Hard Buttons
    }
}
