// Stand-in for the app store behind the OpenIAB billing plugin (implements IOpenIAB). Billing is
// supported and the inventory starts with no purchase. A purchase answers unpaid unless a test has
// set PayNextPurchase; paid purchases are kept for later inventory queries of this run.
using System.Collections.Generic;
using System.Globalization;

namespace OnePF
{
    public class StoreStandIn : IOpenIAB
    {
        // Only a test sets this: the next purchase is paid, later ones are unpaid again.
        public static bool PayNextPurchase;

        // Price of a product whose item data has none.
        private const float TestPrice = 0.99f;
        private const string Currency = "EUR";
        // Store response codes as the plugin passes them on.
        private const int ResultError = 6;
        private const int ResultItemAlreadyOwned = 7;

        private bool bound;
        private bool debugLog;
        private Dictionary<string, string> storeSkus = new Dictionary<string, string>();
        private List<Purchase> purchases = new List<Purchase>();

        public void init(Options options)
        {
            bound = true;
            OpenIABEventManager.OnBillingSupported();
        }

        public void mapSku(string sku, string storeName, string storeSku)
        {
            storeSkus[sku] = storeSku;
        }

        public void unbindService()
        {
            bound = false;
        }

        public bool areSubscriptionsSupported()
        {
            return false;
        }

        public void queryInventory()
        {
            queryInventory(new string[0]);
        }

        public void queryInventory(string[] inAppSkus)
        {
            if (!bound)
            {
                OpenIABEventManager.OnQueryInventoryFailed("Billing service is not bound");
                return;
            }
            List<SkuDetails> details = new List<SkuDetails>();
            foreach (string sku in inAppSkus)
            {
                CarModifierItem item = ShopManager.GetItemBySKU(sku);
                float price = item != null && item.Price > 0 ? item.Price : TestPrice;
                string priceValue = price.ToString("0.00", CultureInfo.InvariantCulture);
                details.Add(new SkuDetails { Sku = sku, Price = priceValue + " " + Currency, PriceValue = priceValue, CurrencyCode = Currency });
            }
            OpenIABEventManager.OnQueryInventorySucceeded(new Inventory(details, new List<Purchase>(purchases)));
        }

        public void purchaseProduct(string sku, string developerPayload = "")
        {
            if (purchases.Exists(p => p.Sku == sku))
            {
                OpenIABEventManager.OnPurchaseFailed(ResultItemAlreadyOwned, "Item already owned");
            }
            else if (PayNextPurchase)
            {
                PayNextPurchase = false;
                Purchase purchase = new Purchase(sku);
                purchases.Add(purchase);
                OpenIABEventManager.OnPurchaseSucceeded(purchase);
            }
            else
            {
                OpenIABEventManager.OnPurchaseFailed(ResultError, "Payment was not made");
            }
        }

        public void purchaseSubscription(string sku, string developerPayload = "")
        {
            purchaseProduct(sku, developerPayload);
        }

        public void consumeProduct(Purchase purchase)
        {
            purchases.RemoveAll(p => p.Sku == purchase.Sku);
        }

        // This store restores purchases through an inventory query.
        public void restoreTransactions()
        {
            queryInventory();
        }

        public bool isDebugLog()
        {
            return debugLog;
        }

        public void enableDebugLogging(bool enabled)
        {
            debugLog = enabled;
        }

        public void enableDebugLogging(bool enabled, string tag)
        {
            debugLog = enabled;
        }
    }
}
