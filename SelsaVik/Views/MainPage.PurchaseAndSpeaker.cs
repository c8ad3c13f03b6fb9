/*
 * Runs one in-app purchase through the billing plugin, then handles the page's overlay, ad-reward,
 * rotation and speaker buttons. MakePurchase connects, purchases, and always disconnects in its
 * finally block, collecting each step into a text log that ends up in edtIAPDebug. The speaker
 * methods keep the saved IsSpeakerOn flag and xPlayer's volume in step and then refresh the icon,
 * and the toggle reads that saved flag to choose a direction.
 */
using Plugin.InAppBilling;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace SelsaVik.Views
{
    public partial class MainPage : ContentPage
    {

        public async Task<bool> MakePurchase(string productId)
        {
            // Each step appends a line to this log, so the debug text shows how far the purchase
            // flow got.
            var msg = "MakePurchase()";
            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    msg += Environment.NewLine + " offline or can't connect";
                    // Jumping out of the try still runs the finally block first, so the disconnect
                    // is logged and awaited before the log is displayed.
                    goto doneGotoLabel;
                    // We are offline or can't connect, don't try to purchase
                }

                //try to purchase item

                var purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchase, null, null);

                msg += Environment.NewLine + " after PurchaseAsync line";

                //possibility that a null came through.
                if (purchase == null)
                {
                    //did not purchase
                    msg += Environment.NewLine + " purchase == null";
                    goto doneGotoLabel;
                }
                else if (purchase.State == PurchaseState.Purchased)
                {
                    //purchased!
                    msg += Environment.NewLine + " purchase.State == PurchaseState.Purchased";
                    goto doneGotoLabel;
                }
                else
                {
                    // Any state other than Purchased falls through to the finally block and on to
                    // the label like the other paths.
                    msg += Environment.NewLine + " Other = " + purchase.State.ToString();
                }
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                //Billing Exception handle this based on the type
                msg += Environment.NewLine + " purchaseEx = " + purchaseEx;
            }
            catch (Exception ex)
            {
                //Something else has gone wrong, log it
                msg += Environment.NewLine + " Error = " + ex;
            }
            finally
            {
                msg += Environment.NewLine + "DisconnectAsync";
                await billing.DisconnectAsync();
            }

doneGotoLabel:

            edtIAPDebug.Text = msg;

            // True is returned on every path, including failures and exceptions, so the outcome
            // can only be read from the debug text.
            return true;


        }


        private void CloseIAPButton_Clicked(object sender, EventArgs e)
        {
            grdIAPOverlay.IsVisible = false;
        }

        private void TestDebugButton_Clicked(object sender, EventArgs e)
        {
        }

        private  void BtnRewardWatchAd_Clicked(object sender, EventArgs e)
        {
            AskToWatchAdToEarnCredit("Earn Credit");
        }

        /// <summary>
        ///  Rotate Screen
        /// </summary>
        public void BtnRotate_Clicked(object sender, EventArgs e)
        {
            // Rotation is only allowed once the first banner impression has loaded; otherwise the
            // user gets a short toast.
            if (IsFirstBannerImpressionLoaded)
            {
                // The orientation cycles between 0 and 1: from 1 it becomes 2, which is over the
                // limit, so it wraps to 0.
                SelectedOrientation++;
                if (SelectedOrientation > 1)
                    SelectedOrientation = 0; // set to portrait

                // The page sends itself as the sender, and subscribers to "rotate" apply the
                // change.
                MessagingCenter.Send<MainPage>(this, "rotate");

            }
            else
            {
                DisplayToastMessage(3, "Please wait for a few second before rotate ...");

            }

        }

        public void SetSpeakerOn()
        {
            // The saved flag is set before the volume, so the icon refresh and the next toggle
            // both see the new state.
            SelsaVik.Common.LocallySavedData.IsSpeakerOn = true;

            xPlayer.Volume = 1.0;

            RefreshSpeakerIcon();
        }

        public void SetSpeakerOff()
        {
            SelsaVik.Common.LocallySavedData.IsSpeakerOn = false;

            xPlayer.Volume = 0.0;

            RefreshSpeakerIcon();
        }

        /// <summary>
        /// Routes a stored or requested on/off value through the same methods, so the flag, volume
        /// and icon never diverge.
        /// </summary>
        void SetSpeakerToValue(bool onOff)
        {
            if (onOff)
                SetSpeakerOn();
            else
                SetSpeakerOff();

        }

        public void btnSpeaker_Clicked(object sender, EventArgs e)
        {

            // The toggle relies on the saved flag, not the player's current volume, to decide
            // which way to switch.
            if (SelsaVik.Common.LocallySavedData.IsSpeakerOn)
                SetSpeakerOff();
            else
                SetSpeakerOn();
        }
        private void BtnPremium_Clicked(object sender, EventArgs e)
        {
        }
    }
}
