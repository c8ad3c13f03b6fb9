// Stand-in for Plugin.MtAdmob, an ad service that is not rebuilt: every request is answered with
// an ad at once, its events raised on the main thread, and each ad shown printed as one line.
using System;
using MarcTron.Plugin.CustomEventArgs;
using Xamarin.Forms;

namespace MarcTron.Plugin.CustomEventArgs
{
    public class MTEventArgs : EventArgs
    {
        /// <summary>
        /// Only the error message is kept here; the plugin's args also carry the reward type and
        /// amount.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}

namespace MarcTron.Plugin.Controls
{
    public class MTAdView : View
    {
        private string _adsId;

        public event EventHandler AdsImpression;
        public event EventHandler<MTEventArgs> AdsFailedToLoad;
        public event EventHandler AdsLoaded;
        /// <summary>
        /// AdsOpened, AdsClicked, AdsClosed and AdsLeftApplication are never raised here; the
        /// plugin raises them when the user interacts with a banner.
        /// </summary>
        public event EventHandler AdsOpened;
        public event EventHandler AdsClicked;
        public event EventHandler AdsClosed;
        public event EventHandler AdsLeftApplication;

        /// <summary>
        /// Setting an id loads a banner; its events come after the setter returns, so handlers
        /// added right after it still hear them.
        /// </summary>
        public string AdsId
        {
            get { return _adsId; }
            set
            {
                _adsId = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        AdsFailedToLoad?.Invoke(this, new MTEventArgs { ErrorMessage = "No ad unit id" });
                        return;
                    }
                    AdsLoaded?.Invoke(this, EventArgs.Empty);
                    Console.WriteLine($"ad: banner {value}");
                    AdsImpression?.Invoke(this, EventArgs.Empty);
                });
            }
        }
    }
}

namespace MarcTron.Plugin
{
    public class MTRewardedAdOptions
    {
        public string CustomData { get; set; }

        public string UserId { get; set; }
    }

    public static class CrossMTAdmob
    {
        public static MTAdmob Current { get; private set; } = new MTAdmob();
    }

    public class MTAdmob
    {
        private string _interstitialId;
        private string _rewardedId;

        public event EventHandler OnInterstitialLoaded;
        public event EventHandler OnInterstitialOpened;
        public event EventHandler OnInterstitialClosed;

        public event EventHandler OnRewardedVideoAdLoaded;
        public event EventHandler<MTEventArgs> OnRewardedVideoAdFailedToLoad;
        public event EventHandler OnRewardedVideoAdOpened;
        public event EventHandler OnRewardedVideoStarted;
        public event EventHandler OnRewardedVideoAdCompleted;
        public event EventHandler<MTEventArgs> OnRewarded;
        public event EventHandler OnRewardedVideoAdClosed;
        public event EventHandler OnRewardedVideoAdLeftApplication;

        public void LoadInterstitial(string adUnitId)
        {
            _interstitialId = adUnitId;
            // Loading never fails here, even for a null or empty id, unlike the rewarded load
            // below.
            Device.BeginInvokeOnMainThread(() => OnInterstitialLoaded?.Invoke(this, EventArgs.Empty));
        }

        public void ShowInterstitial()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                OnInterstitialOpened?.Invoke(this, EventArgs.Empty);
                Console.WriteLine($"ad: interstitial {_interstitialId}");
                OnInterstitialClosed?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// The options are ignored here.
        /// </summary>
        public void LoadRewardedVideo(string adUnitId, MTRewardedAdOptions options)
        {
            _rewardedId = adUnitId;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (string.IsNullOrEmpty(adUnitId))
                {
                    OnRewardedVideoAdFailedToLoad?.Invoke(this, new MTEventArgs { ErrorMessage = "No ad unit id" });
                    return;
                }
                OnRewardedVideoAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void ShowRewardedVideo()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                OnRewardedVideoAdOpened?.Invoke(this, EventArgs.Empty);
                OnRewardedVideoStarted?.Invoke(this, EventArgs.Empty);
                Console.WriteLine($"ad: rewarded {_rewardedId}");
                OnRewardedVideoAdCompleted?.Invoke(this, EventArgs.Empty);
                OnRewarded?.Invoke(this, new MTEventArgs());
                OnRewardedVideoAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
