using SelsaVik.Common;
using MarcTron.Plugin;
using MarcTron.Plugin.Controls;
using Plugin.InAppBilling;
using Prism.Common;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.CommunityToolkit.Core;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelsaVik.Views
{
    public partial class MainPage : ContentPage
    {
        private MTAdView adBanner;
        private ScrollView scrollViewMenu;
        private StackLayout pnlMenu;
        private ImageButton btnCreditLeft;
        private ImageButton btnMenuToggle;
        private ImageButton btnSpeaker;
        private ImageButton btnRotate;
        private ImageButton btnOpenGooglePlay;
        private ImageButton btnShareThisApp;
        private ImageButton btnBuyUsACoffee;
        private ImageButton btnRateThisApp;
        private ImageButton btnSetting;
        private ScrollView scrollViewGroup;
        private StackLayout pnlGroups;
        private ScrollView scrollView;
        private StackLayout pnlItems;
        private MediaElement xPlayer;
        private Button btnRewardWatchAd;
        private Frame grdStatusOverlay;
        private Label lblOverlayStatus;
        private Frame grdSetupOverlay;
        private Frame grdSubmitFeedbackOverlay;
        private Editor edtSubmitFeedback;
        private Frame grdDebugOverlay;
        private Editor edtDebug;
        private Frame grdIAPOverlay;
        private Editor edtIAPDebug;

        /// <summary>
        /// Builds the page in code: the main column stacks banner, menu, groups, items, player and
        /// reward button, and the overlays are later Grid children so they draw on top of it.
        /// </summary>
        private void InitializeComponent()
        {
            adBanner = new MTAdView();

            btnCreditLeft = new ImageButton();
            btnMenuToggle = new ImageButton();
            btnSpeaker = new ImageButton();
            btnRotate = new ImageButton();
            btnOpenGooglePlay = new ImageButton();
            btnShareThisApp = new ImageButton();
            btnBuyUsACoffee = new ImageButton();
            btnRateThisApp = new ImageButton();
            btnSetting = new ImageButton();

            pnlMenu = new StackLayout
            {
                Children =
                {
                    btnCreditLeft,
                    btnMenuToggle,
                    btnSpeaker,
                    btnRotate,
                    btnOpenGooglePlay,
                    btnShareThisApp,
                    btnBuyUsACoffee,
                    btnRateThisApp,
                    btnSetting
                }
            };
            scrollViewMenu = new ScrollView { Content = pnlMenu };

            pnlGroups = new StackLayout();
            scrollViewGroup = new ScrollView { Content = pnlGroups };

            pnlItems = new StackLayout();
            scrollView = new ScrollView { Content = pnlItems };

            xPlayer = new MediaElement();

            btnRewardWatchAd = new Button();

            lblOverlayStatus = new Label();
            grdStatusOverlay = new Frame { Content = lblOverlayStatus, IsVisible = false };

            grdSetupOverlay = new Frame { IsVisible = false };

            edtSubmitFeedback = new Editor();
            grdSubmitFeedbackOverlay = new Frame { Content = edtSubmitFeedback, IsVisible = false };

            edtDebug = new Editor();
            grdDebugOverlay = new Frame { Content = edtDebug, IsVisible = false };

            edtIAPDebug = new Editor();
            grdIAPOverlay = new Frame { Content = edtIAPDebug, IsVisible = false };

            var root = new Grid();
            root.Children.Add(new StackLayout
            {
                Children =
                {
                    adBanner,
                    scrollViewMenu,
                    scrollViewGroup,
                    scrollView,
                    xPlayer,
                    btnRewardWatchAd
                }
            });
            root.Children.Add(grdStatusOverlay);
            root.Children.Add(grdSetupOverlay);
            root.Children.Add(grdSubmitFeedbackOverlay);
            root.Children.Add(grdDebugOverlay);
            root.Children.Add(grdIAPOverlay);

            Content = root;
        }
    }
}
