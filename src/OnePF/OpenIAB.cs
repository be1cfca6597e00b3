using UnityEngine;
using SimpleJSON;

namespace OnePF
{
    /// <summary>
    /// Values are explicit from zero, so their numbers must keep this order when passed on as
    /// integers.
    /// </summary>
    public enum SearchStrategy
    {
        INSTALLER = 0, /* Only the store specified by the installation */
        BEST_FIT, /* All the stores that support this operation */
        INSTALLER_THEN_BEST_FIT /* First search in the installer, then all the available if it fails */
    }

    /// <summary>
    /// The first member is pinned to zero and the rest follow in order; reordering changes the
    /// numbers sent on.
    /// </summary>
    public enum OptionsVerifyMode
    {
        VERIFY_EVERYTHING = 0, /* Verify everything (signature in the client and with backend) */
        VERIFY_SKIP, /* Skip all verifications */
        VERIFY_ONLY_KNOWN, /* Verify only for known stores */
    }

    public interface IOpenIAB
    {
        void init(Options options);
        void mapSku(string sku, string storeName, string storeSku);
        void unbindService();
        bool areSubscriptionsSupported();
        void queryInventory();
        void queryInventory(string[] inAppSkus);
        /// <summary>
        /// An empty payload is the default when no developer payload is given.
        /// </summary>
        void purchaseProduct(string sku, string developerPayload = "");
        void purchaseSubscription(string sku, string developerPayload = "");
        /// <summary>
        /// Takes the Purchase to consume, so a consumable can be bought again.
        /// </summary>
        void consumeProduct(Purchase purchase);
        void restoreTransactions();
        bool isDebugLog();
        void enableDebugLogging(bool enabled);
        void enableDebugLogging(bool enabled, string tag);
    }
}
