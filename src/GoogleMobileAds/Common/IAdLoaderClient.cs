namespace GoogleMobileAds.Common
{
    using System;
    using GoogleMobileAds.Api;

    // This class provides methods and events for ad activities.
    internal interface IAdLoaderClient
    {
        // Raised when an ad request failed.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Raised when custom native template ads load.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // Loads an ad.
        void LoadAd(AdRequest request);
    }
}
