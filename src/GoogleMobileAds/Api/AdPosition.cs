namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Ad positions supported by Unity banner views.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// This is the placement passed to CreateBannerView and CreateNativeExpressAdView.
        /// </summary>
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }
}
