namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Ad formats supported by Unity Native Express views.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Custom native ad template. This is a custom format available only for line item reservations. It
        /// contains a combination of image, text and video assets.
        ///
        /// See <see href="https://support.google.com/dfp_premium/answer/6371320">here</see> for information on
        /// how to set this up.
        /// </summary>
        CustomTemplate
    }
}
