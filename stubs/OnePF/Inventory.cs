// Stand-in for the OpenIAB billing plugin's Inventory (the answer of an inventory query).
using System.Collections.Generic;

namespace OnePF
{
    public class Inventory
    {
        private List<SkuDetails> skuDetails;
        private List<Purchase> purchases;

        public Inventory(List<SkuDetails> skuDetails, List<Purchase> purchases)
        {
            this.skuDetails = skuDetails;
            this.purchases = purchases;
        }

        public List<SkuDetails> GetAllAvailableSkus()
        {
            return skuDetails;
        }

        public List<Purchase> GetAllPurchases()
        {
            return purchases;
        }
    }
}
