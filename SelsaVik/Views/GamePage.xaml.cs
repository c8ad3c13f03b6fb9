/*
 * Shows the selected item's PDF in a viewer with its toolbar hidden, with a collapsible menu of
 * speaker, rotate and zoom buttons and a banner ad. The constructor sets up the controls and
 * banner, starts the PDF download, then asks the shared main page instance to re-check which items
 * it enables. Speaker and rotate clicks are passed to that main page instance, and the speaker
 * icon is redrawn from locally saved data. Banner impressions increment an ad counter keyed by
 * page type, orientation and ad type.
 */
using SelsaVik.Common;
using System;
using System.Reflection;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace SelsaVik.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GamePage : ContentPage {
		/// <summary>
		/// True means the next menu toggle click reveals the buttons; it flips after every click.
		/// </summary>
		private bool SetIconVisible = true;

		public GamePage() {
			InitializeComponent();
			InitOnce();
			LoadSelectedStage();
			MarkThisStageAsCompleted();
			// Appearing fires on every show, including a return from another page, so the icon
			// picks up speaker changes made elsewhere.
			this.Appearing += GamePage_Appearing;
		}

		private void GamePage_Appearing(object sender, EventArgs e) {
			GlobalHelper.WriteDebug(MethodBase.GetCurrentMethod());
			RefreshSpeakerIcon();
		}

		private void SetMenuButtons() {
			btnMenuToggle.Source = GlobalImageSource.Menu;
			btnBack.Source = GlobalImageSource.GoBack;
			btnRotate.Source = GlobalImageSource.Rotate;
			btnZoomIn.Source = GlobalImageSource.ZoomIn;
			btnZoomOut.Source = GlobalImageSource.ZoomOut;

			// With background music disabled, the speaker button is passed to the menu panel as
			// not visible; otherwise its icon is set from the saved speaker state.
			if (!RemotePackageSettings.PackageConfig.EnableBackgroundMusic)
				this.pnlMenu.AddButtonIfVisibleElseDetach(btnSpeaker, false);
			else
				RefreshSpeakerIcon();
		}
		private void RefreshSpeakerIcon() {
			if (LocallySavedData.IsSpeakerOn)
				btnSpeaker.Source = GlobalImageSource.SpeakerGreen;
			else
				btnSpeaker.Source = GlobalImageSource.SpeakerRed;
		}

		private void InitOnce() {
			InitControls();
		}
		private void InitControls() {
			DeviceDisplay.KeepScreenOn = true;
			SetMenuButtons();
			SetupBanner();

		}


		private void MarkThisStageAsCompleted() {
			GlobalSettings.MainPageInstance.CheckAndEnableItems();
		}
		private void LoadSelectedStage() {
			// Any exception while reading the selection or starting the download is caught and
			// ignored, so the page still opens without the PDF.
			try {
				ItemConfig stage = GlobalSettings.SelectedItem;
				// The viewer's own toolbar is hidden because zoom is driven by this page's
				// buttons.
				pdfViewer.IsToolbarVisible = false;
				pdfViewer.WidthRequest = 50000;
				pdfViewer.HeightRequest = 50000;
				GlobalHelper.DownloadPdfFromHttpUrl(stage.ContentUrl, pdfViewer);
			} catch (Exception) {
			}
		}
		private void BackButton_Clicked(object sender, EventArgs e) {
			CloseThisGame();
		}

		private void CloseThisGame() {
			this.Navigation.PopAsync();
		}
		private void SetupBanner() {
			adBanner.AdsId = GlobalSettings.AdUnitIds.BannerId;
			//Remove handlers, if added before
			adBanner.AdsImpression -= AdBanner_AdsImpression;
			adBanner.AdsFailedToLoad -= AdBanner_AdsFailedToLoad;
			adBanner.AdsLoaded -= AdBanner_AdsLoaded;
			adBanner.AdsOpened -= AdBanner_AdsOpened;
			adBanner.AdsClicked -= AdBanner_AdsClicked;
			adBanner.AdsClosed -= AdBanner_AdsClosed;
			adBanner.AdsLeftApplication -= AdBanner_AdsLeftApplication;

			// Removing before adding keeps each handler attached once, even if the banner setup
			// runs again.
			adBanner.AdsImpression += AdBanner_AdsImpression;
			adBanner.AdsFailedToLoad += AdBanner_AdsFailedToLoad;
			adBanner.AdsLoaded += AdBanner_AdsLoaded;
			adBanner.AdsOpened += AdBanner_AdsOpened;
			adBanner.AdsClicked += AdBanner_AdsClicked;
			adBanner.AdsClosed += AdBanner_AdsClosed;
			adBanner.AdsLeftApplication += AdBanner_AdsLeftApplication;
		}

		private void AdBanner_AdsLeftApplication(object sender, EventArgs e) {
			GlobalHelper.WriteDebug(MethodBase.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), GlobalSettings.MainPageInstance.SelectedOrientation, AdType.Banner));
		}

		private void AdBanner_AdsClosed(object sender, EventArgs e) {
			GlobalHelper.WriteDebug(MethodBase.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), GlobalSettings.MainPageInstance.SelectedOrientation, AdType.Banner));
		}

		private void AdBanner_AdsClicked(object sender, EventArgs e) {
			GlobalHelper.WriteDebug(MethodBase.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), GlobalSettings.MainPageInstance.SelectedOrientation, AdType.Banner));
		}

		private void AdBanner_AdsOpened(object sender, EventArgs e) {
			GlobalHelper.WriteDebug(MethodBase.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), GlobalSettings.MainPageInstance.SelectedOrientation, AdType.Banner));
		}

		private void AdBanner_AdsLoaded(object sender, EventArgs e) {
			GlobalHelper.WriteDebug(MethodBase.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), GlobalSettings.MainPageInstance.SelectedOrientation, AdType.Banner));
		}

		/// <summary>
		/// A failure logs only its error message and leaves the ad count unchanged.
		/// </summary>
		private void AdBanner_AdsFailedToLoad(object sender, MarcTron.Plugin.CustomEventArgs.MTEventArgs e) {
			GlobalHelper.WriteDebug(MethodBase.GetCurrentMethod(), e.ErrorMessage);
		}

		private void AdBanner_AdsImpression(object sender, EventArgs e) {
			// Only impressions increment the counter; the other handlers just log the current
			// count.
			GlobalSettings.IncrementAdCount(GetType(), GlobalSettings.MainPageInstance.SelectedOrientation, AdType.Banner);
			GlobalHelper.WriteDebug(MethodBase.GetCurrentMethod(), GlobalSettings.GetAdCount(GetType(), GlobalSettings.MainPageInstance.SelectedOrientation, AdType.Banner));
		}

		private void btnSpeaker_Clicked(object sender, EventArgs e) {
			// The main page toggles the shared speaker state, and the icon is then redrawn to
			// match it.
			GlobalSettings.MainPageInstance.btnSpeaker_Clicked(sender, e);
			RefreshSpeakerIcon();
		}

		private void btnRotate_Clicked(object sender, EventArgs e) {
			GlobalSettings.MainPageInstance.BtnRotate_Clicked(sender, e);
		}

		private void BtnZoomIn_Clicked(object sender, EventArgs e) {
			// Each click adds 20 percent; for example 100 becomes 120, capped at the viewer's
			// maximum zoom.
			var zoom = pdfViewer.ZoomPercentage;
			zoom += 20;
			if (zoom > pdfViewer.MaximumZoomPercentage)
				zoom = pdfViewer.MaximumZoomPercentage;
			pdfViewer.ZoomPercentage = zoom;
		}
		private void BtnZoomOut_Clicked(object sender, EventArgs e) {
			var zoom = pdfViewer.ZoomPercentage;
			// Each click removes 20 percent with a floor of 50; for example 60 would give 40,
			// which is raised to 50.
			zoom -= 20;
			if (zoom < 50)
				zoom = 50;

			pdfViewer.ZoomPercentage = zoom;
		}

		private void btnMenuToggle_Clicked(object sender, EventArgs e) {
			// Opening rotates the menu icon to 90 degrees over 500 ms and fades the buttons in;
			// closing rotates it back and hides them at once without a fade.
			if (SetIconVisible) {
				btnMenuToggle.RotateTo(90, 500);
				btnSpeaker.FadeToVisible();

				btnRotate.FadeToVisible();
				btnZoomIn.FadeToVisible();
				btnZoomOut.FadeToVisible();

			} else {
				btnMenuToggle.RotateTo(0, 500);

				btnZoomIn.IsVisible = btnZoomOut.IsVisible = btnRotate.IsVisible = btnSpeaker.IsVisible = false;
			}

			SetIconVisible = !SetIconVisible;
		}
	}
}
