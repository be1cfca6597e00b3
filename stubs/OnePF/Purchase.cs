// Stand-in for the OpenIAB billing plugin's Purchase (a bought product as the store reports it).
namespace OnePF
{
    public class Purchase
    {
        public string Sku;

        public Purchase(string sku)
        {
            Sku = sku;
        }
    }
}
