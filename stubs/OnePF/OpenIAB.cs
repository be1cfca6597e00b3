// Stand-in for the OpenIAB billing plugin's static entry point. The plugin picks the native
// billing of the platform; here every call goes to the store stand-in.
namespace OnePF
{
    public static class OpenIAB
    {
        private static IOpenIAB billing = new StoreStandIn();

        public static void init(Options options)
        {
            billing.init(options);
        }

        public static void queryInventory()
        {
            billing.queryInventory();
        }

        public static void queryInventory(string[] inAppSkus)
        {
            billing.queryInventory(inAppSkus);
        }

        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            billing.purchaseProduct(sku, developerPayload);
        }
    }
}
