// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): serves no ad; a load fails with a message.
using System;

namespace GoogleMobileAds.Api {
    public class AdFailedToLoadEventArgs : EventArgs {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs { }

    public class AdSize {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest {
        public class Builder {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class BannerView {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // position is the game's own AdPosition enum (src/GoogleMobileAds/Api/AdPosition.cs).
        public BannerView(string adUnitId, AdSize adSize, Enum position) { }

        /// <summary>
        /// In this stub the failure event fires at once, inside LoadAd. The SDK reports success or
        /// failure later, after its network request.
        /// </summary>
        public void LoadAd(AdRequest request) {
            OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad to show (stand-in)" });
        }

        public void Show() { }
        public void Destroy() { }
    }

    public class InterstitialAd {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) {
            OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad to show (stand-in)" });
        }

        public void Show() { }
    }
}
