using GoogleMobileAds.Api;

/// <summary>
/// INativeExpressAdClient defines an interface for the client side handling of Native Express Ads.
/// </summary>
namespace GoogleMobileAds.Common
{
    using System;

    /// <summary>
    /// This client has the same lifecycle as the banner client. Create the view at a fixed
    /// AdPosition or at x, y, then call LoadAd. Show and Hide keep the view; Destroy removes it.
    /// Events report load, failure, opening, closing and leaving the app.
    /// </summary>
    internal interface INativeExpressAdClient
    {
        // Raised when an ad is loaded into the native express ad view.
        event EventHandler<EventArgs> OnAdLoaded;

        // Raised when an ad request failed.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Raised when the ad is opened.
        event EventHandler<EventArgs> OnAdOpening;

        // Raised when the user returned from the app after an ad has been clicked.
        event EventHandler<EventArgs> OnAdClosed;

        // Raised when the ad click caused the user to leave the application.
        event EventHandler<EventArgs> OnAdLeavingApplication;

        // Creates a Native Express Ad.
        void CreateNativeExpressAdView(
            string adUnitId,
            AdSize adSize,
            AdPosition position);

        // Creates a Native Express Ad with customized position.
        void CreateNativeExpressAdView(
            string adUnitId,
            AdSize adSize,
            int x,
            int y);

        // Loads an ad.
        void LoadAd(AdRequest request);

        // Displays the NativeExpressAdView on the screen.
        void ShowNativeExpressAdView();

        // Hides the NativeExpressAdView from the screen, but does not destroy the NativeExpressAdView.
        void HideNativeExpressAdView();

        // Destroys the NativeExpressAdView.
        void DestroyNativeExpressAdView();
    }
}
