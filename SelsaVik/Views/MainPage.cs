/*
 * Builds and runs the app's main screen. It loads a remote package configuration and a content
 * configuration, then shows items filtered by access level and sorted into groups, with a side
 * menu of optional buttons and ad setup. The constructor runs Restart, which resets shared state
 * in GlobalSettings, initialises the remote data, controls and ads, and then builds the group
 * buttons and the item list. Group buttons keep their group key in CommandParameter. Clicks,
 * border highlighting and image refresh all read that key back and compare it with
 * GlobalSettings.SelectedGroup. On first appearance the page rebuilds the menu and shows the
 * start-up messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using SelsaVik.Common;
using MarcTron.Plugin;
using Syncfusion.SfPdfViewer.XForms;

namespace SelsaVik.Views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Makes the menu rebuild and start-up messages run only on the first Appearing after a
        /// Restart. ResetVariables sets it back to true.
        /// </summary>
        private bool IsFirstAppear = true;
        private int _SecToCoolBeforeNextAd = 0;
        private int _TickBlink = 0;
        /// <summary>
        /// Starts at int.MaxValue and is reset to it by ResetVariables.
        /// </summary>
        private int InterstitialAdNextPopUp = int.MaxValue;
        private string _LastLoadedBackgroundMusic;
        private string _LastLoadedBackgroundImage;

        /// <summary>
        /// These flags are private to the page, while the matching running locks live in
        /// GlobalSettings.
        /// </summary>
        private bool IsSpeakOnBeforeInterstitialAd;
        private bool IsSpeakOnBeforeRewardAd;
        private bool IsSpeakOnBeforeRunGame;
        public bool IsFirstBannerImpressionLoaded;
        public int SelectedOrientation = 0;
        private const String cGroupFavorites = "Favorites";
        private const String cGroupRecommended = "Recommended";

        #region private members

        /// <summary>
        /// Holds the state the menu toggle acts on next: true means the next click shows the icons,
        /// and false means it hides them.
        /// </summary>
        private bool SetIconVisible = true;
        /// <summary>
        /// Holds every group button made by CreateOneGroupItem. RefreshGroupBorderColors and
        /// ReRandomGroupImage walk this list, so SetupGroupButtons clears it together with the
        /// panel.
        /// </summary>
        private readonly List<ImageButton> _GroupButtonPointer = new List<ImageButton>();
        private readonly List<ImageButton> _CurrentFilteredItemButtonPointer = new List<ImageButton>();
        private List<ItemConfig> _CurrentFilteredItems = new List<ItemConfig>();
    #endregion private members

    #region public members
    /// <summary>
    /// Lists the in-app purchase product identifiers.
    /// </summary>
    public string[] productIds = new string[]
    {
        // IAP
        "buy.us.a.coffee",
        "no.ads.version",
        "premium.version",
        "pro.version",
        "donation.01"
    };

        /// <summary>
        /// If any step of start-up throws, the page stays constructed but shows the please-connect
        /// state instead of content.
        /// </summary>
        public MainPage()
        {
            try
            {
                InitializeComponent();
                Restart();
                this.Appearing += MainPage_Appearing;
            }
            catch (Exception ex)
            {
                GlobalHelper.WriteDebug(MethodInfo.GetCurrentMethod(), ex.Message);
                DisplayPleaseConnect(true);
            }
        }

        /// <summary>
        /// The order matters. State must be cleared before InitOnce loads the remote configuration,
        /// and LoadOnePackage reads the configuration that InitOnce loaded.
        /// </summary>
        private void Restart()
        {
            ResetVariables();
            InitOnce();
            LoadOnePackage();
        }

        /// <summary>
        /// Replaces the global Groups and Items collections with new empty ones.
        /// CreateAvailableGroups only adds to Groups, so without this a second Restart would put
        /// every item into its groups twice.
        /// </summary>
        private void ResetVariables()
        {
            _SecToCoolBeforeNextAd = 0;
            IsFirstAppear = true;

            // re-load music and images
            _LastLoadedBackgroundMusic = null;
            _LastLoadedBackgroundImage = null;

            // no speak locks
            IsSpeakOnBeforeRewardAd = false;
            // set a big int for random
            InterstitialAdNextPopUp = int.MaxValue;

            // make it true after init cool down time
            IsFirstBannerImpressionLoaded = false;

            // Orientation
            SelectedOrientation = 0;

            // Globals
            GlobalSettings.Groups = new Dictionary<String, List<ItemConfig>>();
            GlobalSettings.Items = new List<ItemConfig>();
            GlobalSettings.SelectedGroup = null;
            GlobalSettings.SelectedItem = null;
            GlobalSettings.IsInterstitialAdRunningLock = false;
            GlobalSettings.IsRewardAdRunningLock = false;
            GlobalSettings.IsGameRunningLock = false;
        }

        /// <summary>
        /// Does nothing when no content configuration loaded, which leaves Items and Groups empty
        /// from ResetVariables. Otherwise it keeps only the items whose AccessLevel is at or below
        /// the package's CurrentAccessLevel. For example, with a current level of 1, items at
        /// levels 0 and 1 stay and items at level 2 are dropped.
        /// </summary>
        private void LoadPackageJson()
        {
            if (CachableRemoteContentSettings.ContentConfigurationRoot != null)
            {
                // Items
                GlobalSettings.Items =
                    new List<ItemConfig>(CachableRemoteContentSettings.ContentConfigurationRoot.Items)
                        .Where(x => x.AccessLevel <= RemotePackageSettings.PackageConfig.CurrentAccessLevel)
                        .ToList();

                // Favorites
                Dictionary<string, bool> favorites = LocallySavedData.GetFavorites();
                // Only marks items as favorites and never clears the flag. The match is on item
                // Name against the keys of the saved favorites dictionary.
                foreach (var item in GlobalSettings.Items)
                {
                    if (favorites.Keys.Contains(item.Name))
                    {
                        item.IsFavorite = true;
                    }
                }

                // Groups
                CreateAvailableGroups();
            }
        }

        /// <summary>
        /// Splits each item's Groups string on commas and adds the item to every named group. For
        /// example, "Cars,Kids" puts one item into both the "Cars" and "Kids" lists. There is no
        /// trimming, so "Cars, Kids" makes a key " Kids" with a leading space. A name repeated
        /// within one item adds that item twice.
        /// </summary>
        private static void CreateAvailableGroups()
        {
            foreach (var item in GlobalSettings.Items)
            {
                var grps = item.Groups.Split(',');
                foreach (var grp in grps)
                {
                    // A list is created only just before an item is added to it, so every list in
                    // Groups holds at least one item.
                    if (!GlobalSettings.Groups.ContainsKey(grp))
                        GlobalSettings.Groups[grp] = new List<ItemConfig>();
                    GlobalSettings.Groups[grp].Add(item);
                }
            }
        }

        private void LoadOnePackage()
        {
            // Order matters: Items and Groups must be filled before the group buttons are built,
            // and the group buttons set SelectedGroup before the item list is filtered by it.
            LoadPackageJson();
            SetupGroupButtons();
            ReSetupItemListBasedOnSelectedGroup();
            // Updates the credit picture after the package data is loaded.
            RefreshCreditPicture();
        }

        private void MainPage_Appearing(object sender, EventArgs e)
        {
            RunWhenMainPageAppears();
        }

        private void RunWhenMainPageAppears()
        {
            // Returning to this page after a game ends the game's running lock.
            if (GlobalSettings.IsGameRunningLock)
            {
                UnLockRunGame();
            }

            GlobalHelper.WriteDebug(MethodInfo.GetCurrentMethod());

            // speaker
            SetSpeakerToValue(LocallySavedData.IsSpeakerOn);

            // The menu rebuild and start-up messages run once per Restart, not on every return
            // from another page.
            if (IsFirstAppear)
            {
                IsFirstAppear = false;

                ReAddMenuIcons();

                DisplayToastMessage(7, "Welcome back! Please wait while loading ...");

                DisplayStartUpAlertMessage();

                DisplayStartUpToastMessage();
            }
        }

        private void DisplayStartUpAlertMessage()
        {
            // display startup alert message
            var msg = RemotePackageSettings.PackageConfig.StartUpAlertMessage;
            // An empty or null announcement shows no alert.
            if (!String.IsNullOrEmpty(msg))
            {
                DisplayAlert("Announcements", msg, "Close");
            }
        }

        private void DisplayStartUpToastMessage()
        {
            var msg = RemotePackageSettings.PackageConfig.StartUpToastMessage;
            if (!String.IsNullOrEmpty(msg))
            {
                DisplayToastMessage(RemotePackageSettings.PackageConfig.StartUpToastDuration, msg);
            }
        }

        private void btnMenuToggle_Clicked(object sender, EventArgs e)
        {
            // Showing the icons fades each one in and turns the toggle icon 90 degrees. Hiding
            // them turns it back and hides them at once without fading.
            if (SetIconVisible)
            {
                btnMenuToggle.RotateTo(90, 500);

                GlobalHelper.FadeToVisible(btnSpeaker);

                GlobalHelper.FadeToVisible(btnRotate);

                GlobalHelper.FadeToVisible(btnOpenGooglePlay);

                GlobalHelper.FadeToVisible(btnShareThisApp);

                GlobalHelper.FadeToVisible(btnBuyUsACoffee);

                GlobalHelper.FadeToVisible(btnRateThisApp);

                GlobalHelper.FadeToVisible(btnSetting);
            }
            else
            {
                btnMenuToggle.RotateTo(0, 500);

                // One chained assignment hides all seven menu icons.
                btnSpeaker.IsVisible
                    = btnRotate.IsVisible
                    = btnOpenGooglePlay.IsVisible
                        = btnShareThisApp.IsVisible
                            = btnBuyUsACoffee.IsVisible
                                = btnRateThisApp.IsVisible
                                    = btnSetting.IsVisible = false;
            }

            SetIconVisible = !SetIconVisible;
        }

        /// <summary>
        /// Empties the menu panel and adds the buttons back in a fixed order, so the order of the
        /// calls below is the order on screen. Whether each optional button is shown depends on its
        /// flag in the package configuration.
        /// </summary>
        private void ReAddMenuIcons()
        {
            pnlMenu.Children.Clear();
            // In free mode there is no reward-ad button and no credit display.
            if (!RemotePackageSettings.PackageConfig.IsFreeMode)
            {
                btnRewardWatchAd.IsVisible = true;
                GlobalHelper.AddButtonIfVisibleElseDetach(pnlMenu, btnCreditLeft);
                RefreshCreditPicture();
            }
            else
            {
                btnRewardWatchAd.IsVisible = false;
            }
            GlobalHelper.AddButtonIfVisibleElseDetach(pnlMenu, btnMenuToggle,
                       true, GlobalImageSource.Menu);
            // The speaker button is added only when background music is enabled, and its icon is
            // refreshed to match the saved speaker setting.
            if (RemotePackageSettings.PackageConfig.EnableBackgroundMusic)
            {
                GlobalHelper.AddButtonIfVisibleElseDetach(pnlMenu, btnSpeaker);
                RefreshSpeakerIcon();
            }
            GlobalHelper.AddButtonIfVisibleElseDetach(pnlMenu, btnRotate,
                true, GlobalImageSource.Rotate);
            GlobalHelper.AddButtonIfVisibleElseDetach(pnlMenu, btnOpenGooglePlay,
                RemotePackageSettings.PackageConfig.IsOpenGooglePlayButtonAvailable, GlobalImageSource.GooglePlay);
            GlobalHelper.AddButtonIfVisibleElseDetach(pnlMenu, btnShareThisApp,
                RemotePackageSettings.PackageConfig.IsShareThisAppButtonAvailable, GlobalImageSource.ShareButton);
            GlobalHelper.AddButtonIfVisibleElseDetach(pnlMenu, btnRateThisApp,
                RemotePackageSettings.PackageConfig.IsRateThisAppButtonAvailable, GlobalImageSource.RatingStar);
            GlobalHelper.AddButtonIfVisibleElseDetach(pnlMenu, btnBuyUsACoffee,
                RemotePackageSettings.PackageConfig.IsBuyUsACoffeeButtonAvailable, GlobalImageSource.BuyUsACoffee);
            GlobalHelper.AddButtonIfVisibleElseDetach(pnlMenu, btnSetting,
                RemotePackageSettings.PackageConfig.IsSettingButtonAvailable, GlobalImageSource.Setting);

            // Scrolls back to the start so the rebuilt menu begins at its first button.
            scrollViewMenu.ScrollToAsync(0, 0, false);
        }

        /// <summary>
        /// Sets the page as the global main page instance first, because
        /// HandleMissingRemoteSettings and other code reach the page through
        /// GlobalSettings.MainPageInstance.
        /// </summary>
        private void InitOnce()
        {
            GlobalSettings.MainPageInstance = this;

            // Load data from cloud
            if (RemotePackageSettings.LoadRemoteConfiguration())
            {
                if (!string.IsNullOrEmpty(RemotePackageSettings.PackageConfig.ContentConfigurationUrl))
                {
                    var ok = CachableRemoteContentSettings.LoadConfiguration(
                        RemotePackageSettings.PackageConfig.ContentConfigurationUrl,
                        RemotePackageSettings.PackageConfig.ShouldCacheContentConfiguration
                        );
                    // Controls, ads and the event clock start only when both the package and
                    // content configuration loaded; every other path, an empty content URL
                    // included, goes through HandleMissingRemoteSettings.
                    if (ok)
                    {
                        InitControls();
                        StartEventClock();

                        return;
                    }
                }
                HandleMissingRemoteSettings();
            }
            else
            {
                HandleMissingRemoteSettings();
            }
        }

        /// <summary>
        /// The cast assumes the banner's parent is a Grid, and removing the banner takes it out of
        /// the layout for the rest of the page's life.
        /// </summary>
        private void HandleMissingRemoteSettings()
        {
            // hide AdView container
            ((Grid)adBanner.Parent).Children.Remove(adBanner);

            GlobalSettings.MainPageInstance.DisplayPleaseConnect(true);
        }

        private void InitControls()
        {
            // Keeps the display awake while the page is set up with remote data.
            DeviceDisplay.KeepScreenOn = true;

            SetMenuButtons();

            // load AD
            LoadAdJson();

            // setup AD buttons
            SetupBanner();
            SetupRewardAd();
            SetUpInterstitialAd();
        }

        private void LoadAdJson()
        {
            // Ad unit ids come from the package settings. They must be set before the banner,
            // reward and interstitial ad setup that InitControls runs next.
            GlobalSettings.AdUnitIds = RemotePackageSettings.PackageConfigurationRoot.PackageSetting.AdUnitIds;
            GlobalHelper.WriteDebug(MethodInfo.GetCurrentMethod(), GlobalSettings.AdUnitIds.GetInfo());
        }

        private void SetMenuButtons()
        {
        }

        private void RefreshSpeakerIcon()
        {
            if (LocallySavedData.IsSpeakerOn)
            {
                btnSpeaker.Source = GlobalImageSource.SpeakerGreen;
            }
            else
            {
                btnSpeaker.Source = GlobalImageSource.SpeakerRed;
            }
        }

        /// <summary>
        /// Builds the Favorites and Recommended buttons first, then one button per group in the
        /// order of the Groups keys. Each dynamic group shows the image of a randomly picked member
        /// item. The selection then defaults to Recommended.
        /// </summary>
        private void SetupGroupButtons()
        {
            pnlGroups.Children.Clear();
            _GroupButtonPointer.Clear();

            var allVerticalPanels = new List<StackLayout>();

            // Two static groups
            var favoriteButton = CreateOneGroupItem(allVerticalPanels, cGroupFavorites);
            favoriteButton.Source = GlobalImageSource.HeartFilled;

            var recommendedButton = CreateOneGroupItem(allVerticalPanels, cGroupRecommended);
            recommendedButton.Source = GlobalImageSource.Recommended;

            // Dynamic Groups
            var theKeys = GlobalSettings.Groups.Keys.ToList();
            foreach (var key in theKeys)
            {
                var containedItems = GlobalSettings.Groups[key];
                // Count is at least 1 because of how CreateAvailableGroups fills Groups.
                var oneItem = containedItems[GlobalHelper.GetRandomIndex(containedItems.Count)];

                var btn = CreateOneGroupItem(allVerticalPanels, key);
                GlobalHelper.DownloadImage(oneItem.ImageUrl, btn);
            }

            foreach (var pnl in allVerticalPanels)
            {
                pnlGroups.Children.Add(pnl);
            }

            // Setting the selection here is what ReSetupItemListBasedOnSelectedGroup filters on
            // when LoadOnePackage calls it next.
            GlobalSettings.SelectedGroup = cGroupRecommended;
            RefreshGroupBorderColors();
        }

        /// <summary>
        /// Pulse-refresh images in Group buttons
        /// </summary>
        public void ReRandomGroupImage()
        {
            // Reload
            foreach (var btn in _GroupButtonPointer)
            {
                // Favorites and Recommended keep their fixed icons, so only dynamic groups get a
                // new random image.
                var key = (string)btn.CommandParameter;
                if (key != cGroupFavorites && key != cGroupRecommended)
                {
                    // The indexer throws if a button's key is not in Groups.
                    var containedItems = GlobalSettings.Groups[key];
                    var oneItem = containedItems[GlobalHelper.GetRandomIndex(containedItems.Count)];

                    GlobalHelper.DownloadImage(oneItem.ImageUrl, btn);
                }
            }
        }

        public void RefreshGroupBorderColors()
        {
            // The border updates are posted to the main thread, so this method can be called from
            // code that is not on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var btn in _GroupButtonPointer)
                {
                    // Only the button whose key equals SelectedGroup gets a yellow border, and all
                    // others get a transparent one.
                    if ((string)btn.CommandParameter == GlobalSettings.SelectedGroup)
                    {
                        btn.BorderColor = Color.Yellow;
                    }
                    else
                    {
                        btn.BorderColor = Color.Transparent;
                    }
                }
            });
        }

        /// <summary>
        /// Adds a vertical panel holding an 80-wide image button above a matching label to the
        /// caller's list. The caller attaches the panels to the screen afterwards. The group key is
        /// stored in CommandParameter, which click handling and border refresh read back.
        /// </summary>
        private ImageButton CreateOneGroupItem(List<StackLayout> allVerticalPanels, string key)
        {
            var pnl = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0
            };
            allVerticalPanels.Add(pnl);
            var btn = new ImageButton
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 80,
                HeightRequest = 70,
                Aspect = Aspect.Fill,
                Margin = new Thickness(0, 0, 0, 0),
                BorderWidth = 2,
                BackgroundColor = Color.Transparent,
                CommandParameter = key
            };
            // All group buttons share one click handler and tell themselves apart by
            // CommandParameter.
            btn.Clicked += OnOpenGroupImageButtonClicked;
            _GroupButtonPointer.Add(btn);
            pnl.Children.Add(btn);


            var label = new Label()
            {
                Text = key,
                WidthRequest = 80,
                HeightRequest = 35,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.FromRgba(0.5, 0, 1, 0.5)
            };
            // The font size is set after construction because GetNamedSize takes the label itself.
            label.FontSize = Device.GetNamedSize(NamedSize.Micro, label);

            pnl.Children.Add(label);
            return btn;
        }

        private void OnOpenGroupImageButtonClicked(object sender, EventArgs e)
        {
            // Clicking the group that is already selected does nothing, so the item list is not
            // rebuilt.
            var key = (string)(sender as ImageButton).CommandParameter;
            if (GlobalSettings.SelectedGroup != key)
            {
                GlobalSettings.SelectedGroup = key;
                RefreshGroupBorderColors();
                DisplayToastMessage(3, "Loading '" + GlobalSettings.SelectedGroup + "' ...");
                // refresh in below
                ReSetupItemListBasedOnSelectedGroup();
            }
        }

        private async void OnOpenImageButtonClicked(object sender, EventArgs e)
        {
            // The item buttons carry their ItemConfig in CommandParameter, and it is stored as the
            // selected item before the game page is tried.
            GlobalSettings.SelectedItem = (ItemConfig)(sender as ImageButton).CommandParameter;
            await TryOpenRunGamePage();
        }
    }
    #endregion public members
}
