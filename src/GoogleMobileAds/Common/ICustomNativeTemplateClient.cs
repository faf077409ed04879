namespace GoogleMobileAds.Common
{
    using System.Collections.Generic;
    using GoogleMobileAds.Api;

    // This provides an interface for native ads activities.
    internal interface ICustomNativeTemplateClient
    {
        // Determines the type of the native ad.
        string GetTemplateId();

        // Returns the bytes associated with this Image asset.
        byte[] GetImageByteArray(string key);

        // Gets available asset names.
        List<string> GetAvailableAssetNames();

        // Returns the string asset for the specified name, or NULL if it doesn't exist.
        string GetText(string key);

        // Performs a click on the given asset.
        void PerformClick(string assetName);

        // Records an impression.
        void RecordImpression();
    }
}
