namespace GoogleMobileAds.Api {
    /// <summary>
    /// Processor for purchases completed for you. It supplies the Android key used for verification
    /// and receives each completed result.
    /// </summary>
    public interface IDefaultInAppPurchaseProcessor {
        /// <summary>
        /// The Android Public Key, for verification of in app purchases.
        /// </summary>
        string AndroidPublicKey {
            get;
        }

        /// <summary>
        /// This function is called when a full in app purchase was completed.
        /// </summary>
        /// <param name="result">The trasnaction result.</param>
        void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);

        /// <summary>
        /// Returns true if a purchase is valid.
        /// </summary>
        /// <param name="sku">The SKU result.</param>
        bool IsValidPurchase(string sku);
    }
}
