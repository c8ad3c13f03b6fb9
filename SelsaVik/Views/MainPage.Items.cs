/*
 * Builds and runs the main page's item list. It filters GlobalSettings.Items by the selected group
 * and lays out one row per item with an image button, a title, a favorite heart and a cost
 * diamond, dimming rows whose content is not cached. Opening an item goes through
 * TryOpenRunGamePage: it first offers to download missing content, then spends credit unless free
 * mode is on, and pushes GamePage under the IsGameRunningLock flag. When credit is short it offers
 * a rewarded ad, gated by the _SecToCoolBeforeNextAd countdown that UpdateCoolDownTimerAndBlink
 * decrements. _CurrentFilteredItemButtonPointer holds the current item buttons that
 * CheckAndEnableItems walks, so it is rebuilt together with pnlItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

using MarcTron.Plugin.Controls;
using MarcTron.Plugin.CustomEventArgs;
using MarcTron.Plugin;

using SelsaVik.Common;


namespace SelsaVik.Views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Rebuilds pnlItems from scratch for GlobalSettings.SelectedGroup, then reapplies item
        /// opacity, background image and music.
        /// </summary>
        private void ReSetupItemListBasedOnSelectedGroup()
        {
            // Both the panel and the button list are cleared together, so CheckAndEnableItems
            // never touches buttons from a previous group.
            pnlItems.Children.Clear();
            _CurrentFilteredItemButtonPointer.Clear();

            List<Grid> colList = new List<Grid>();

            _CurrentFilteredItems = new List<ItemConfig>();
            // Favorites are sorted by name, recommended items come back in picked order, and any
            // other group keeps the order of GlobalSettings.Items, filtered by membership in
            // item.Groups.
            if (GlobalSettings.SelectedGroup == cGroupFavorites)
            {
                _CurrentFilteredItems = GlobalSettings.Items.Where(x => x.IsFavorite).OrderBy(x => x.Name).ToList();
            }
            else if (GlobalSettings.SelectedGroup == cGroupRecommended)
            {
                _CurrentFilteredItems = GenerateRecommendedItems();
            }
            else
            {
                _CurrentFilteredItems = GlobalSettings.Items.Where(x => x.Groups.Contains(GlobalSettings.SelectedGroup)).ToList();
            }

            foreach (ItemConfig item in _CurrentFilteredItems)
            {
                // Each row is a three-column grid: a 150-wide image button, a star-width title
                // that takes the remaining space, and a 30-wide column for the heart and diamond,
                // all in one 100-high row.
                Grid colBtn = new Grid
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.FromRgba(0.5, 0, 1, 0.5),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition() { Width = 150 },
                        new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition() { Width = 30 }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition() { Height = 100 }
                    }
                };
                colList.Add(colBtn);

                // CommandParameter carries the ItemConfig, so the click handler and
                // CheckAndEnableItems can recover the item from the button alone.
                ImageButton btn = new ImageButton
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 150,
                    HeightRequest = 100,
                    Aspect = Aspect.Fill,
                    Margin = new Thickness(0, 0, 0, 0),
                    BorderWidth = 4,
                    CommandParameter = item
                };

                btn.Clicked += OnOpenImageButtonClicked;
                GlobalHelper.DownloadImage(item.ImageUrl, btn);
                // Registering the button here is what lets CheckAndEnableItems dim or brighten it
                // later.
                _CurrentFilteredItemButtonPointer.Add(btn);

                colBtn.Children.Add(btn);

                Label lblBtnTitle = new Label
                {
                    Text = item.Name,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 100,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Yellow,
                    FontAttributes = FontAttributes.Bold
                };
                lblBtnTitle.FontSize = Device.GetNamedSize(NamedSize.Medium, lblBtnTitle);

                // Column 1, row 0 places the title between the image button and the icon column.
                colBtn.Children.Add(lblBtnTitle, 1, 0);

                // The star rows above and below the two 30-high rows split the leftover height
                // equally, which centers the heart and diamond vertically in the 100-high row.
                Grid gridHeartDiamond = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition() { Width = 30 }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) },
                        new RowDefinition() { Height = 30 },
                        new RowDefinition() { Height = 30 },
                        new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) }
                    }
                };

                Image imgDiamond = new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 30,
                    HeightRequest = 30,
                    Aspect = Aspect.Fill,
                };
                SetDiamondImageToButton(imgDiamond, item.Cost);

                ImageButton imgHeart = new ImageButton
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 25,
                    HeightRequest = 25,
                    Aspect = Aspect.Fill,
                    BackgroundColor = Color.Transparent,
                    CommandParameter = item
                };
                imgHeart.Clicked += ImgHeart_Clicked;
                // The heart's icon starts from item.IsFavorite, while a tap decides the toggle
                // from the saved favorites.
                SetHeartIcon(item, imgHeart);

                gridHeartDiamond.Children.Add(imgHeart, 0, 1);

                // In free mode no cost diamond is shown, matching TryOpenRunGamePage, which
                // charges no credit in free mode.
                if (!RemotePackageSettings.PackageConfig.IsFreeMode)
                    gridHeartDiamond.Children.Add(imgDiamond, 0, 2);

                colBtn.Children.Add(gridHeartDiamond, 2, 0);
            }

            // Rows are collected first and attached to pnlItems only after all are built.
            foreach (Grid col in colList)
            {
                pnlItems.Children.Add(col);
            }

            // This must come after the loop, because it walks the buttons registered in
            // _CurrentFilteredItemButtonPointer.
            CheckAndEnableItems();
            SetBackgroundImage();
            SetBackgroundMusic();
        }

        /// <summary>
        /// Picks up to 10 items, preferring non-favorites and topping up with favorites only when
        /// there are too few non-favorites. If the total is under 10, all items are returned.
        /// </summary>
        private static List<ItemConfig> GenerateRecommendedItems()
        {
            var numOfItemsDesired = 10;
            List<ItemConfig> itemToReturn;

            var nonFav = GlobalSettings.Items.Where(x => !x.IsFavorite).ToList();
            // For example, with 6 non-favorites and 8 favorites, the list is those 6 in original
            // order plus 4 favorites picked one by one. Exactly 10 non-favorites also takes this
            // branch and adds no favorite.
            if (nonFav.Count <= numOfItemsDesired)
            {
                var list = new List<ItemConfig>(nonFav);
                var fav = GlobalSettings.Items.Where(x => x.IsFavorite).ToList();
                while (list.Count < numOfItemsDesired && fav.Count > 0)
                {
                    // Each pick is removed from its source list, so no item is chosen twice and
                    // the index range shrinks with every loop.
                    var index = GlobalHelper.GetRandomIndex(fav.Count);
                    var item = fav[index];
                    list.Add(item);
                    fav.Remove(item);
                }
                itemToReturn = list;
            }
            else
            {
                // With more than 10 non-favorites, 10 are picked through
                // GlobalHelper.GetRandomIndex and no favorite is included.
                var list = new List<ItemConfig>();
                while (list.Count < numOfItemsDesired && nonFav.Count > 0)
                {
                    var index = GlobalHelper.GetRandomIndex(nonFav.Count);
                    var item = nonFav[index];
                    list.Add(item);
                    nonFav.Remove(item);
                }
                itemToReturn = list;
            }
            return itemToReturn;
        }

        /// <summary>
        /// Maps a count from 0 to 10 to the matching diamond image. Any other value leaves
        /// img.Source as it was.
        /// </summary>
        private static void SetDiamondImageToButton(Image img, int num)
        {
            switch (num)
            {
                case 0:
                    img.Source = GlobalImageSource.Diamond0;
                    break;
                case 1:
                    img.Source = GlobalImageSource.Diamond1;
                    break;
                case 2:
                    img.Source = GlobalImageSource.Diamond2;
                    break;
                case 3:
                    img.Source = GlobalImageSource.Diamond3;
                    break;
                case 4:
                    img.Source = GlobalImageSource.Diamond4;
                    break;
                case 5:
                    img.Source = GlobalImageSource.Diamond5;
                    break;
                case 6:
                    img.Source = GlobalImageSource.Diamond6;
                    break;
                case 7:
                    img.Source = GlobalImageSource.Diamond7;
                    break;
                case 8:
                    img.Source = GlobalImageSource.Diamond8;
                    break;
                case 9:
                    img.Source = GlobalImageSource.Diamond9;
                    break;
                case 10:
                    img.Source = GlobalImageSource.Diamond10;
                    break;
            }
        }

        /// <summary>
        /// Same mapping as the Image overload, for ImageButton. RefreshCreditPicture uses it to
        /// show the credit left on btnCreditLeft, so a credit above 10 keeps the previous picture.
        /// </summary>
        private static void SetDiamondImageToButton(ImageButton img, int num)
        {
            switch (num)
            {
                case 0:
                    img.Source = GlobalImageSource.Diamond0;
                    break;
                case 1:
                    img.Source = GlobalImageSource.Diamond1;
                    break;
                case 2:
                    img.Source = GlobalImageSource.Diamond2;
                    break;
                case 3:
                    img.Source = GlobalImageSource.Diamond3;
                    break;
                case 4:
                    img.Source = GlobalImageSource.Diamond4;
                    break;
                case 5:
                    img.Source = GlobalImageSource.Diamond5;
                    break;
                case 6:
                    img.Source = GlobalImageSource.Diamond6;
                    break;
                case 7:
                    img.Source = GlobalImageSource.Diamond7;
                    break;
                case 8:
                    img.Source = GlobalImageSource.Diamond8;
                    break;
                case 9:
                    img.Source = GlobalImageSource.Diamond9;
                    break;
                case 10:
                    img.Source = GlobalImageSource.Diamond10;
                    break;
            }
        }

        /// <summary>
        /// Sets the filled or empty heart from item.IsFavorite only.
        /// </summary>
        private static void SetHeartIcon(ItemConfig item, ImageButton imgHeart)
        {
            if (item.IsFavorite)
            {
                imgHeart.Source = GlobalImageSource.HeartFilled;
            }
            else
            {
                imgHeart.Source = GlobalImageSource.HeartEmpty;
            }
        }

        /// <summary>
        /// Toggles favorite state using the saved favorites, keyed by item.Name, as the source of
        /// truth, then updates the in-memory flag to match. The list is not rebuilt, so an item
        /// unfavorited in the favorites group stays visible until the next rebuild.
        /// </summary>
        private void ImgHeart_Clicked(object sender, EventArgs e)
        {
            var imgHeart = (ImageButton)sender;
            var item = (ItemConfig)imgHeart.CommandParameter;

            if (!LocallySavedData.GetFavorites().ContainsKey(item.Name))
            {
                item.IsFavorite = true;
                LocallySavedData.AddToFavorite(item.Name);
                DisplayToastMessage(3, $"Adding '{item.Name}' to Your Favorite");
            }
            else
            {
                item.IsFavorite = false;
                LocallySavedData.RemoveFromFavorite(item.Name);
                DisplayToastMessage(3, $"Removing '{item.Name}' from Your Favorite");
            }

            SetHeartIcon(item, imgHeart);
        }

        /// <summary>
        /// Returns true only when GlobalHelper.CheckValidCacheExist accepts the cached content for
        /// this URL and expected size.
        /// </summary>
        private bool CheckSolidOpacityCriteria(ItemConfig item)
        {
            bool shouldBeSolid = false;
            if (GlobalHelper.CheckValidCacheExist(item.ContentUrl, item.ContentSize))
            {
                shouldBeSolid = true;
            }
            return shouldBeSolid;
        }

        /// <summary>
        /// Refreshes the credit diamond, then gives each current item button full opacity if its
        /// content is cached, or 0.3 if not. IsEnabled is only ever set to true here.
        /// </summary>
        public void CheckAndEnableItems()
        {
            RefreshCreditPicture();

            for (var i = 0; i < _CurrentFilteredItemButtonPointer.Count; i++)
            {
                var imgBtn = _CurrentFilteredItemButtonPointer[i];
                // The cast relies on CommandParameter having been set to the ItemConfig when the
                // button was built.
                var item = (ItemConfig)imgBtn.CommandParameter;
                if (CheckSolidOpacityCriteria(item))
                {
                    imgBtn.IsEnabled = true;
                    imgBtn.Opacity = 1;
                }
                else
                {
                    imgBtn.Opacity = 0.3;
                }
            }
        }

        /// <summary>
        /// The update is queued on the main thread, so this can be called from any thread that
        /// touches the credit.
        /// </summary>
        private void RefreshCreditPicture()
        {
            Device.BeginInvokeOnMainThread(()=> {
                SetDiamondImageToButton(btnCreditLeft, LocallySavedData.CreditLeft);
            });
            
        }

        /// <summary>
        /// Steps run in a fixed order: content must be available, no game may be opening, then free
        /// mode or enough credit starts the game. Otherwise the ad prompt or the cooldown message
        /// is shown.
        /// </summary>
        private async Task TryOpenRunGamePage()
        {
            // When the content is missing, this returns false even if a download is started, so
            // the user taps again after it completes.
            var isItemContentAvailable = await IsItemContentAvailable(GlobalSettings.SelectedItem);

            if (!isItemContentAvailable)
                return;


            // A tap while the game page is already being opened spends no credit.
            if (GlobalSettings.IsGameRunningLock)
                return;

            // By now can start the chosen Item
            ReRandomGroupImage();
            // Free mode skips both the credit check and the loading toast.
            if (RemotePackageSettings.PackageConfig.IsFreeMode)
            {
                await ActuallyRunGame();
                return;
            }

            // By now can start the chosen Item
            if (LocallySavedData.CreditLeft >= GlobalSettings.SelectedItem.Cost)
            {
                DisplayToastMessage(3, $"Loading '{GlobalSettings.SelectedItem.Name}' ...");
                // Credit is deducted before navigation. For example, 5 credits and a cost of 3
                // leave 2, and CheckAndEnableItems then shows the Diamond2 image.
                LocallySavedData.CreditLeft -= GlobalSettings.SelectedItem.Cost;
                CheckAndEnableItems();
                await ActuallyRunGame();
                return;
            }

            // A value of 1 or less counts as cooldown finished, matching
            // UpdateCoolDownTimerAndBlink.
            if (_SecToCoolBeforeNextAd <= 1)
            {
                await AskToWatchAdToEarnCredit(heading: "Not Enough Credit");
            }
            else
            {
                DisplayToastMessage(3, $"Please wait {_SecToCoolBeforeNextAd} seconds before watch another quick Ad to Earn {RemotePackageSettings.PackageConfig.CreditEarnedAfterRewardAd} Credits. Thanks.");
            }
        }

        /// <summary>
        /// Rechecks the lock so a second call cannot push another GamePage, and sets it before
        /// PushAsync is awaited.
        /// </summary>
        private async Task ActuallyRunGame()
        {
            if (!GlobalSettings.IsGameRunningLock)
            {
                LockRunGame();
                await Navigation.PushAsync(new GamePage(), true);
            }
        }

        /// <summary>
        /// Saves the current speaker setting into IsSpeakOnBeforeRunGame before muting, so
        /// UnLockRunGame can restore it.
        /// </summary>
        private void LockRunGame()
        {
            GlobalSettings.IsGameRunningLock = true;
            IsSpeakOnBeforeRunGame = LocallySavedData.IsSpeakerOn;
            SetSpeakerOff();
        }

        /// <summary>
        /// Clears the lock and restores the speaker setting saved by LockRunGame.
        /// </summary>
        private void UnLockRunGame()
        {
            GlobalSettings.IsGameRunningLock = false;
            SetSpeakerToValue(IsSpeakOnBeforeRunGame);
        }

        /// <summary>
        /// DisplayAlert returns true for the accept button, so only "Yes - Watch Now!" goes on to
        /// the rewarded video.
        /// </summary>
        private async Task AskToWatchAdToEarnCredit(string heading)
        {
            // ask to watch Ads to Earn credits
            if (await DisplayAlert(heading, $"Watch 1 quick Ad now to Earn {RemotePackageSettings.PackageConfig.CreditEarnedAfterRewardAd} Credits?", "Yes - Watch Now!", "May be later"))
            {
                DisplayRewardedVideoUnlessDuringCoolDownPeriod();
            }
        }

        /// <summary>
        /// Each call advances the ad cooldown by one step. For example, starting at 3, calls show
        /// "WAIT 3" and set 2, show "WAIT 2" and set 1, then the next call switches to the watch
        /// text and sets 0.
        /// </summary>
        private void UpdateCoolDownTimerAndBlink()
        {
            // during cool down, disable the RewardWatchAd button
            if (_SecToCoolBeforeNextAd <= 1)
            {
                var newText = GlobalConsts.WatchAdButtonText;
                // check for first transition
                if (btnRewardWatchAd.Text != newText)
                {
                    // The text comparison makes this block run once per cooldown end. Setting the
                    // counter to 0 also normalizes a value of 1.
                    btnRewardWatchAd.Text = newText;
                    _SecToCoolBeforeNextAd = 0;
                    btnRewardWatchAd.BackgroundColor = Color.Purple;
                    btnRewardWatchAd.Opacity = 1;
                    btnRewardWatchAd.IsEnabled = true;
                    btnCreditLeft.Opacity = 1;
                }
                // blink rewarded button and diamond if user see there is no credit left to encourage watching video
                if (LocallySavedData.CreditLeft <= 0)
                {
                    // blink
                    if (_TickBlink++ % 2 == 0)
                    {
                        btnRewardWatchAd.Opacity = 1;
                        btnCreditLeft.Opacity = 1;
                    }
                    else
                    {
                        btnRewardWatchAd.Opacity = 0.6;
                        btnCreditLeft.Opacity = 0.6;
                    }
                }
            }
            // during cool down, disable RewardWatchAd Button
            else if (_SecToCoolBeforeNextAd > 1)
            {
                btnRewardWatchAd.Text = $"PLEASE WAIT {_SecToCoolBeforeNextAd} SECONDS FOR ANOTHER AD";
                _SecToCoolBeforeNextAd--;
                btnRewardWatchAd.BackgroundColor = Color.DarkGray;
                btnRewardWatchAd.Opacity = 0.9;
                btnRewardWatchAd.IsEnabled = false;
            }
            // Whenever credit is positive, the credit diamond is forced back to full opacity,
            // undoing a blink that stopped at 0.6.
            if (LocallySavedData.CreditLeft > 0)
            {
                btnCreditLeft.Opacity = 1;
            }
        }
        /// <summary>
        /// Enables or disables the groups, the items and the scroll view together, then reapplies
        /// per-item opacity.
        /// </summary>
        private void EnableGame(bool isEnable)
        {
            pnlGroups.IsEnabled = pnlItems.IsEnabled = scrollView.IsEnabled = isEnable;
            CheckAndEnableItems();
        }
        /// <summary>
        /// Returns true only when valid cached content already exists. Otherwise it may offer and
        /// start a download in the background, and it returns false either way.
        /// </summary>
        private async Task<bool> IsItemContentAvailable(ItemConfig item)
        {
            var shouldContinue = true;
            if (!GlobalHelper.CheckValidCacheExist(item.ContentUrl, item.ContentSize))
            {
                shouldContinue = false;
                if (await DisplayAlert("Free Download", "The selected story is not yet downloaded to your device. Could you like to download it now?", "Yes - FREE Download", "No"))
                {
                    // Any network state other than Internet skips the download and shows the
                    // connect prompt.
                    if (Xamarin.Essentials.Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        try
                        {
                            lblOverlayStatus.Text = $"Downloading ... 0% completed";
                            grdStatusOverlay.IsVisible = true;
                            // The groups, items and scroll view stay disabled until
                            // DownloadFileCompleted fires or the start fails, which keeps other
                            // taps from starting a second download.
                            EnableGame(false);
                            WebClient client = new WebClient();

                            // WebClient progress events are marshalled to the main thread before
                            // the overlay label is updated.
                            client.DownloadProgressChanged += (s, e) =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    lblOverlayStatus.Text = $@"Downloading ... {e.ProgressPercentage}% completed";
                                });
                            };

                            // This runs on success, failure or cancel alike. A failed download is
                            // not kept as cache. It hides the overlay and re-enables the page, and
                            // CheckAndEnableItems then brightens the button only if the cache now
                            // checks as valid.
                            client.DownloadFileCompleted += (s, e) =>
                            {
                                if (e.Error != null)
                                {
                                    // File.Delete does not throw when the file is absent, so this
                                    // works even if nothing was written.
                                    System.IO.File.Delete(GlobalHelper.GetCachePath(item.ContentUrl));
                                }
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    grdStatusOverlay.IsVisible = false;
                                    EnableGame(true);
                                });
                            };
                            // DownloadFileAsync returns at once; completion is reported only
                            // through DownloadFileCompleted above.
                            client.DownloadFileAsync(new Uri(item.ContentUrl), GlobalHelper.GetCachePath(item.ContentUrl));
                        }
                        catch (Exception)
                        {
                            // The catch covers exceptions thrown while starting the download, such
                            // as a malformed ContentUrl in new Uri. It restores the overlay and
                            // page state that the try block changed.
                            grdStatusOverlay.IsVisible = false;
                            EnableGame(true);
                            GlobalHelper.CheckValidCacheExist(item.ContentUrl, item.ContentSize);
                            DisplayPleaseConnect(false);
                        }

                    }
                    else
                    {
                        DisplayPleaseConnect(false);
                        shouldContinue = false;
                    }
                }
            }
            return shouldContinue;
        }
        /// <summary>
        /// Every banner handler is removed before being added, so calling this more than once
        /// leaves exactly one subscription each, and removing an unattached handler does nothing.
        /// </summary>
        private void SetupBanner()
        {
            adBanner.AdsId = GlobalSettings.AdUnitIds.BannerId;
            adBanner.AdsImpression -= AdBanner_AdsImpression;
            adBanner.AdsFailedToLoad -= AdBanner_AdsFailedToLoad;
            adBanner.AdsLoaded -= AdBanner_AdsLoaded;
            adBanner.AdsOpened -= AdBanner_AdsOpened;
            adBanner.AdsClicked -= AdBanner_AdsClicked;
            adBanner.AdsClosed -= AdBanner_AdsClosed;
            adBanner.AdsLeftApplication -= AdBanner_AdsLeftApplication;
            adBanner.AdsImpression += AdBanner_AdsImpression;
            adBanner.AdsFailedToLoad += AdBanner_AdsFailedToLoad;
            adBanner.AdsLoaded += AdBanner_AdsLoaded;
            adBanner.AdsOpened += AdBanner_AdsOpened;
            adBanner.AdsClicked += AdBanner_AdsClicked;
            adBanner.AdsClosed += AdBanner_AdsClosed;
            adBanner.AdsLeftApplication += AdBanner_AdsLeftApplication;
        }
        /// <summary>
        /// Uses the same remove-then-add pattern on the plugin's interstitial events, so repeated
        /// setup does not double-fire handlers.
        /// </summary>
        private void SetUpInterstitialAd()
        {
            CrossMTAdmob.Current.OnInterstitialLoaded -= Current_OnInterstitialLoaded;
            CrossMTAdmob.Current.OnInterstitialClosed -= Current_OnInterstitialClosed;
            CrossMTAdmob.Current.OnInterstitialOpened -= Current_OnInterstitialOpened;
            CrossMTAdmob.Current.OnInterstitialLoaded += Current_OnInterstitialLoaded;
            CrossMTAdmob.Current.OnInterstitialClosed += Current_OnInterstitialClosed;
            CrossMTAdmob.Current.OnInterstitialOpened += Current_OnInterstitialOpened;

            // below only clean request timer, so that can respect the correct cool down
            ResetInterstitialAdCoolDown();
        }
        /// <summary>
        /// Sets the initial reward button text from the remote credit amount, then re-subscribes
        /// every rewarded-video event with the same remove-then-add pattern.
        /// </summary>
        private void SetupRewardAd()
        {
            btnRewardWatchAd.Text = $@"Please Watch an Ad to Earn {RemotePackageSettings.PackageConfig.CreditEarnedAfterRewardAd} Credits";

            // Here you need to subscribe to all events of Rewarded video ads
            CrossMTAdmob.Current.OnRewardedVideoAdLoaded -= Current_OnRewardedVideoAdLoaded; ;
            CrossMTAdmob.Current.OnRewardedVideoAdCompleted -= Current_OnRewardedVideoAdCompleted; ;
            CrossMTAdmob.Current.OnRewardedVideoAdClosed -= Current_OnRewardedVideoAdClosed; ;
            CrossMTAdmob.Current.OnRewardedVideoAdFailedToLoad -= Current_OnRewardedVideoAdFailedToLoad; ;
            CrossMTAdmob.Current.OnRewarded -= Current_OnRewarded;
            CrossMTAdmob.Current.OnRewardedVideoAdLeftApplication -= Current_OnRewardedVideoAdLeftApplication; ;
            CrossMTAdmob.Current.OnRewardedVideoAdOpened -= Current_OnRewardedVideoAdOpened;
            CrossMTAdmob.Current.OnRewardedVideoStarted -= Current_OnRewardedVideoStarted;

            CrossMTAdmob.Current.OnRewardedVideoAdLoaded += Current_OnRewardedVideoAdLoaded; ;
            CrossMTAdmob.Current.OnRewardedVideoAdCompleted += Current_OnRewardedVideoAdCompleted; ;
            CrossMTAdmob.Current.OnRewardedVideoAdClosed += Current_OnRewardedVideoAdClosed; ;
            CrossMTAdmob.Current.OnRewardedVideoAdFailedToLoad += Current_OnRewardedVideoAdFailedToLoad; ;
            CrossMTAdmob.Current.OnRewarded += Current_OnRewarded;
            CrossMTAdmob.Current.OnRewardedVideoAdLeftApplication += Current_OnRewardedVideoAdLeftApplication; ;
            CrossMTAdmob.Current.OnRewardedVideoAdOpened += Current_OnRewardedVideoAdOpened;
            CrossMTAdmob.Current.OnRewardedVideoStarted += Current_OnRewardedVideoStarted;
        }




    }
}
