/*
 * Declares the main page's control references: an ad banner, a scrollable menu panel with its
 * image buttons, scrollable group and item panels, a MediaElement player, a reward-ad button and
 * several frames used as overlays. The status overlay holds a label, and the feedback, debug and
 * in-app purchase overlays each hold an editor. None of these fields is assigned here.
 */
using SelsaVik.Common;
using MarcTron.Plugin;
using MarcTron.Plugin.Controls;
using Plugin.InAppBilling;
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
        /// <summary>
        /// Same control type that DownloadMp3 takes, so a cached mp3 can be set as its source.
        /// </summary>
        private MediaElement xPlayer;
        /// <summary>
        /// A plain Button, not an ImageButton, so DetachButtons and AddButtonIfVisibleElseDetach
        /// cannot be used with it.
        /// </summary>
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
    }
}
