// Stand-in for the OpenIAB billing plugin's OpenIABEventManager: the events through which the
// store answers. The plugin raises them from its native callbacks; here the store stand-in does.
using System;

namespace OnePF
{
    public static class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;

        internal static void OnBillingSupported()
        {
            if (billingSupportedEvent != null) billingSupportedEvent();
        }

        internal static void OnQueryInventorySucceeded(Inventory inventory)
        {
            if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(inventory);
        }

        internal static void OnQueryInventoryFailed(string error)
        {
            if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error);
        }

        internal static void OnPurchaseSucceeded(Purchase purchase)
        {
            if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
        }

        internal static void OnPurchaseFailed(int errorCode, string error)
        {
            if (purchaseFailedEvent != null) purchaseFailedEvent(errorCode, error);
        }
    }
}
