/*
 * Builds the main page's view tree in code: a five-row grid holds an ad banner, a horizontally
 * scrolling menu and group strip, a vertically scrolling item list, and a bottom row shared by the
 * media player and the reward button. Hidden overlay frames for status, settings, feedback, debug
 * and in-app purchase are layered over all rows. Each named element goes into the page's name
 * scope, and the static helpers give the buttons, overlays, labels and editors a uniform style.
 */
using MarcTron.Plugin.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Color = Xamarin.Forms.Color;

namespace SelsaVik.Views
{
    /// <summary>
    /// Xamarin.Forms.ContentPage
    /// </summary>
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Reuses the page's existing name scope if there is one. The overlays are added after the
        /// rows, so the Grid draws them on top.
        /// </summary>
        private void InitializeComponent()
        {
            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);

            void Register(string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                    element.StyleId = name;
            }

            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.Black;

            var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Ad banner
            adBanner = new MTAdView
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 1,
                HeightRequest = 1
            };
            Grid.SetRow(adBanner, 0);
            grid.Children.Add(adBanner);

            // Menu bar
            btnCreditLeft = CreateMenuButton(40, new Thickness(0, 2, 0, 1), true, BtnRewardWatchAd_Clicked);
            btnMenuToggle = CreateMenuButton(35, new Thickness(3), true, btnMenuToggle_Clicked);
            btnSpeaker = CreateMenuButton(35, new Thickness(3), false, btnSpeaker_Clicked);
            btnRotate = CreateMenuButton(35, new Thickness(3), false, BtnRotate_Clicked);
            btnOpenGooglePlay = CreateMenuButton(35, new Thickness(3), false, BtnOpenGooglePlay_Clicked);
            btnShareThisApp = CreateMenuButton(35, new Thickness(3), false, BtnShareThisApp_Clicked);
            btnBuyUsACoffee = CreateMenuButton(35, new Thickness(3), false, BtnBuyUsACoffee_Clicked);
            btnRateThisApp = CreateMenuButton(35, new Thickness(3), false, BtnRateThisApp_Clicked);
            btnSetting = CreateMenuButton(35, new Thickness(3), false, btnSetting_Clicked);

            pnlMenu = new StackLayout
            {
                Margin = new Thickness(3),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent
            };
            pnlMenu.Children.Add(btnCreditLeft);
            pnlMenu.Children.Add(btnMenuToggle);
            pnlMenu.Children.Add(btnSpeaker);
            pnlMenu.Children.Add(btnRotate);
            pnlMenu.Children.Add(btnOpenGooglePlay);
            pnlMenu.Children.Add(btnShareThisApp);
            pnlMenu.Children.Add(btnBuyUsACoffee);
            pnlMenu.Children.Add(btnRateThisApp);
            pnlMenu.Children.Add(btnSetting);

            scrollViewMenu = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 0, 10, 5),
                Content = pnlMenu
            };
            Grid.SetRow(scrollViewMenu, 1);
            grid.Children.Add(scrollViewMenu);

            // Groups
            pnlGroups = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Spacing = 8
            };
            scrollViewGroup = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 0, 10, 10),
                Content = pnlGroups
            };
            Grid.SetRow(scrollViewGroup, 2);
            grid.Children.Add(scrollViewGroup);

            // Items
            pnlItems = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                WidthRequest = 50000,
                Margin = new Thickness(10, 0, 10, 0)
            };
            scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Content = pnlItems
            };
            Grid.SetRow(scrollView, 3);
            grid.Children.Add(scrollView);

            // Player
            xPlayer = new Xamarin.CommunityToolkit.UI.Views.MediaElement
            {
                WidthRequest = 1,
                HeightRequest = 1,
                BackgroundColor = Color.Transparent,
                IsLooping = true,
                Volume = 1,
                KeepScreenOn = true,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(xPlayer, 4);
            grid.Children.Add(xPlayer);

            btnRewardWatchAd = new Button
            {
                Margin = new Thickness(0, 5, 0, 0),
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = Color.Purple,
                TextColor = Color.White
            };
            btnRewardWatchAd.Clicked += BtnRewardWatchAd_Clicked;
            Grid.SetRow(btnRewardWatchAd, 4);
            grid.Children.Add(btnRewardWatchAd);

            // Status overlay
            lblOverlayStatus = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };
            var statusPanel = new StackLayout { Orientation = StackOrientation.Vertical };
            statusPanel.Children.Add(lblOverlayStatus);
            grdStatusOverlay = CreateOverlay(Color.White, statusPanel);
            grid.Children.Add(grdStatusOverlay);

            // Settings overlay
            var setupPanel = new StackLayout { Orientation = StackOrientation.Vertical, WidthRequest = 300 };
            setupPanel.Children.Add(CreateTitleLabel("Settings"));
            setupPanel.Children.Add(CreateDialogButton("Reset Cache and Status", Color.LightBlue, Color.Black, btnClearCache_Clicked));
            setupPanel.Children.Add(CreateDialogButton("View Version Info", Color.LightBlue, Color.Black, btnVersionInfo_Clicked));
            setupPanel.Children.Add(CreateDialogButton("Submit Feedback", Color.LightBlue, Color.Black, btnSubmitFeedback_Clicked));
            setupPanel.Children.Add(CreateDialogButton("View Privary Policy Online", Color.LightBlue, Color.Black, btnViewPolicy_Clicked));
            setupPanel.Children.Add(CreateDialogButton("Close", Color.Purple, Color.White, ClosebtnSetting_Clicked));
            grdSetupOverlay = CreateOverlay(Color.White, setupPanel);
            grid.Children.Add(grdSetupOverlay);

            // Feedback overlay
            edtSubmitFeedback = new Editor
            {
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                HeightRequest = 100
            };
            var feedbackPanel = new StackLayout { Orientation = StackOrientation.Vertical, WidthRequest = 300 };
            feedbackPanel.Children.Add(CreateTitleLabel("Feedback"));
            feedbackPanel.Children.Add(edtSubmitFeedback);
            feedbackPanel.Children.Add(CreateDialogButton("Submit", Color.Purple, Color.White, SubmitFeedbackButton_Clicked));
            feedbackPanel.Children.Add(CreateDialogButton("Close", Color.Purple, Color.White, CloseSubmitFeedbackButton_Clicked));
            grdSubmitFeedbackOverlay = CreateOverlay(Color.LightGoldenrodYellow, feedbackPanel);
            grid.Children.Add(grdSubmitFeedbackOverlay);

            // Debug overlay
            var debugButtons = new Grid
            {
                Margin = new Thickness(10, 0, 10, 10),
                HeightRequest = 40
            };
            debugButtons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            debugButtons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var closeDebugButton = new Button
            {
                Text = "Close",
                BackgroundColor = Color.Purple,
                TextColor = Color.White,
                WidthRequest = 90
            };
            closeDebugButton.Clicked += CloseDebugButton_Clicked;
            Grid.SetColumn(closeDebugButton, 0);
            debugButtons.Children.Add(closeDebugButton);

            var testDebugButton = new Button
            {
                Text = "Test",
                BackgroundColor = Color.Purple,
                TextColor = Color.White,
                WidthRequest = 90
            };
            testDebugButton.Clicked += TestDebugButton_Clicked;
            Grid.SetColumn(testDebugButton, 1);
            debugButtons.Children.Add(testDebugButton);

            edtDebug = CreateLogEditor(10000, 600);

            var debugPanel = new StackLayout { Orientation = StackOrientation.Vertical, WidthRequest = 10000 };
            debugPanel.Children.Add(debugButtons);
            debugPanel.Children.Add(edtDebug);
            grdDebugOverlay = CreateOverlay(Color.LightGoldenrodYellow, debugPanel);
            grid.Children.Add(grdDebugOverlay);

            // In-app purchase overlay
            var connectButton = CreateDialogButton("Connect IAP", Color.LightBlue, Color.Black, BtnConnectIAP_Clicked);
            connectButton.Margin = new Thickness(0);
            var getProductButton = CreateDialogButton("Get Product", Color.LightBlue, Color.Black, BtnGetProduct_Clicked);
            getProductButton.Margin = new Thickness(0);
            var purchaseButton = CreateDialogButton("Make Purchase", Color.LightBlue, Color.Black, BtnMakePurchase_Clicked);
            purchaseButton.Margin = new Thickness(0);

            edtIAPDebug = CreateLogEditor(300, 500);

            var iapPanel = new StackLayout { Orientation = StackOrientation.Vertical, WidthRequest = 300 };
            iapPanel.Children.Add(CreateDialogButton("Close", Color.Purple, Color.White, CloseIAPButton_Clicked));
            iapPanel.Children.Add(connectButton);
            iapPanel.Children.Add(getProductButton);
            iapPanel.Children.Add(purchaseButton);
            iapPanel.Children.Add(edtIAPDebug);
            grdIAPOverlay = CreateOverlay(Color.LightGoldenrodYellow, iapPanel);
            grid.Children.Add(grdIAPOverlay);

            Register("adBanner", adBanner);
            Register("scrollViewMenu", scrollViewMenu);
            Register("pnlMenu", pnlMenu);
            Register("btnCreditLeft", btnCreditLeft);
            Register("btnMenuToggle", btnMenuToggle);
            Register("btnSpeaker", btnSpeaker);
            Register("btnRotate", btnRotate);
            Register("btnOpenGooglePlay", btnOpenGooglePlay);
            Register("btnShareThisApp", btnShareThisApp);
            Register("btnBuyUsACoffee", btnBuyUsACoffee);
            Register("btnRateThisApp", btnRateThisApp);
            Register("btnSetting", btnSetting);
            Register("scrollViewGroup", scrollViewGroup);
            Register("pnlGroups", pnlGroups);
            Register("scrollView", scrollView);
            Register("pnlItems", pnlItems);
            Register("xPlayer", xPlayer);
            Register("btnRewardWatchAd", btnRewardWatchAd);
            Register("grdStatusOverlay", grdStatusOverlay);
            Register("lblOverlayStatus", lblOverlayStatus);
            Register("grdSetupOverlay", grdSetupOverlay);
            Register("grdSubmitFeedbackOverlay", grdSubmitFeedbackOverlay);
            Register("edtSubmitFeedback", edtSubmitFeedback);
            Register("grdDebugOverlay", grdDebugOverlay);
            Register("edtDebug", edtDebug);
            Register("grdIAPOverlay", grdIAPOverlay);
            Register("edtIAPDebug", edtIAPDebug);

            Content = grid;
        }

        private static ImageButton CreateMenuButton(double size, Thickness margin, bool visible, EventHandler clicked)
        {
            // Of the menu buttons, only the credit and toggle buttons are created visible.
            var button = new ImageButton
            {
                Aspect = Aspect.Fill,
                WidthRequest = size,
                HeightRequest = size,
                Margin = margin,
                BackgroundColor = Color.Transparent,
                IsVisible = visible
            };
            button.Clicked += clicked;
            return button;
        }

        private static Frame CreateOverlay(Color background, View content)
        {
            // Overlays start hidden and stay centred with a red border.
            var frame = new Frame
            {
                IsVisible = false,
                BackgroundColor = background,
                CornerRadius = 10,
                BorderColor = Color.Red,
                Margin = new Thickness(20),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(10),
                Content = content
            };
            Grid.SetRow(frame, 0);
            // Spanning five rows covers every row of the main grid, so this assumes that grid
            // keeps exactly five rows.
            Grid.SetRowSpan(frame, 5);
            return frame;
        }

        private static Label CreateTitleLabel(string text)
        {
            return new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = text,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };
        }

        private static Button CreateDialogButton(string text, Color background, Color textColor, EventHandler clicked)
        {
            var button = new Button
            {
                Text = text,
                BackgroundColor = background,
                TextColor = textColor,
                WidthRequest = 90,
                HeightRequest = 40,
                Margin = new Thickness(10, 0, 10, 10)
            };
            button.Clicked += clicked;
            return button;
        }

        /// <summary>
        /// Log editors are read-only, with small white text on black.
        /// </summary>
        private static Editor CreateLogEditor(double width, double height)
        {
            return new Editor
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Editor)),
                IsReadOnly = true,
                BackgroundColor = Color.Black,
                TextColor = Color.White,
                WidthRequest = width,
                HeightRequest = height
            };
        }
    }
}
