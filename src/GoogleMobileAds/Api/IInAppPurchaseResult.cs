namespace GoogleMobileAds.Api {
    /// <summary>
    /// This is handed to ProcessCompletedInAppPurchase. Call FinishPurchase once ProductId has been
    /// fulfilled.
    /// </summary>
    public interface IInAppPurchaseResult {
        /// <summary>
        /// The SKU of the item that triggered this result.
        /// </summary>
        string ProductId {
            get;
        }

        /// <summary>
        /// Instructs the mediator that the result has been finished processing and the user's product should be fulfilled.
        /// </summary>
        void FinishPurchase();
    }
}
