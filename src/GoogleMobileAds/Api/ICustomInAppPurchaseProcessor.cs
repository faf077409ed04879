namespace GoogleMobileAds.Api {
    /// <summary>
    /// Implement this to handle each purchase yourself once it is started.
    /// </summary>
    public interface ICustomInAppPurchaseProcessor {
        /// <summary>
        /// This function is called when an in app purchase was initiated.
        /// </summary>
        /// <param name="purchase">The in app purchase that was initiated.</param>
        void ProcessInAppPurchase(ICustomInAppPurchase purchase);
    }
}
