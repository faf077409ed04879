/*
 * A purchase exposes its product id and accepts a PurchaseResolutionType through RecordResolution.
 */
namespace GoogleMobileAds.Api {
    public interface ICustomInAppPurchase {
        string ProductId {
            get;
        }

        void RecordResolution(PurchaseResolutionType resolution);
    }
}
