using UnityEngine;
using OnePF;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Talks to the billing plugin for the item shop: starts billing, asks the prices of the items
/// that have a SKU, buys items and restores earlier purchases. Answers go to the scene's
/// ShopManager.
/// </summary>
public class PurchaseManager : MonoBehaviour {

    [HideInInspector]
    public bool Intialized;
    // When set, the next inventory answer restores purchases instead of giving prices.
    [HideInInspector]
    public bool RestorePurchases;

    void OnEnable() {
        OpenIABEventManager.billingSupportedEvent += billingSupported;
        OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailed;
        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceeded;
        OpenIABEventManager.purchaseFailedEvent += purchaseFailed;
    }

    void OnDisable() {
        OpenIABEventManager.billingSupportedEvent -= billingSupported;
        OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailed;
        OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceeded;
        OpenIABEventManager.purchaseFailedEvent -= purchaseFailed;
    }

    void Start() {
        Options options = new Options();
        options.verifyMode = OptionsVerifyMode.VERIFY_SKIP;
        OpenIAB.init(options);
    }

    /// <summary>
    /// Asks the store for the player's purchases.
    /// </summary>
    public void QueryInventory() {
        OpenIAB.queryInventory();
    }

    /// <summary>
    /// Asks the store for the prices of every item that has a SKU.
    /// </summary>
    public void GetAllPurchaseableItems() {
        OpenIAB.queryInventory(ShopManager.GetAllItemSKUs().Where(sku => sku != null).ToArray());
    }

    public void PurchaseItem(CarModifierItem item) {
        shopManager().BeginPurchase();
        OpenIAB.purchaseProduct(item.SKU);
    }

    private ShopManager shopManager() {
        return GameObject.Find("Canvas").GetComponent<ShopManager>();
    }

    private void billingSupported() {
        Debug.Log("Billing supported");
        Intialized = true;
    }

    private void queryInventorySucceeded(Inventory inventory) {
        if (RestorePurchases) {
            RestorePurchases = false;
            List<CarModifierItem> restoredItems = new List<CarModifierItem>();
            foreach (Purchase purchase in inventory.GetAllPurchases()) {
                CarModifierItem item = ShopManager.GetItemBySKU(purchase.Sku);
                if (item != null && !item.Owned) {
                    CarItemsXmlFunctions.AddOwnedItem(item.Id, -1);
                    restoredItems.Add(item);
                }
            }
            shopManager().PurchasesRestored(restoredItems);
        } else {
            shopManager().PriceQueryDone(inventory.GetAllAvailableSkus());
        }
    }

    private void queryInventoryFailed(string error) {
        Debug.Log("Query inventory failed: " + error);
        shopManager().PriceQueryFailed();
    }

    private void purchaseSucceeded(Purchase purchase) {
        shopManager().PuchaseSuccessful(purchase, true);
    }

    private void purchaseFailed(int errorCode, string error) {
        Debug.Log("Purchase failed: " + errorCode + " " + error);
        shopManager().PurchaseFailed(errorCode, error);
    }
}
