namespace GoogleMobileAds.Api {
    /// <summary>
    /// This is passed to RecordResolution. Failure is first, so it is the default value.
    /// </summary>
    public enum PurchaseResolutionType {
        /// <summary>
        /// Purchase failed.
        /// </summary>
        Failure,

        /// <summary>
        /// Purchase succeeded.
        /// </summary>
        Success,

        /// <summary>
        /// Purchase was cancelled.
        /// </summary>
        Cancelled,

        /// <summary>
        /// Invalid product referenced by advertisement, verify that your SKU
        /// matches the product referenced by this impression.
        /// </summary>
        InvalidProduct
    }
}
