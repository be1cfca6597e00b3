// Stand-in for the OpenIAB billing plugin's SkuDetails (a product's price as the store lists it).
namespace OnePF
{
    public class SkuDetails
    {
        public string Sku;
        // Price text as shown to the player, e.g. "1.99 EUR".
        public string Price;
        // Price as a number in invariant culture, e.g. "1.99".
        public string PriceValue;
        public string CurrencyCode;
    }
}
