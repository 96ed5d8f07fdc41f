/*
 * Lists the store products to register, each an id paired with a PurchaseType. The array is built
 * on the first read of Products and reused after that, and it holds one non-consumable entry.
 */
using UnityEngine.Purchasing;

namespace BranoRio
{
    public class PurchasesSettings
    {
        public class Product
        {
            private string _id;
            private PurchaseType _type;

            public string Id { get { return _id;} }
            public PurchaseType Type { get { return _type; } }

            public Product(string id, PurchaseType type)
            {
                _id = id;
                _type = type;
            }
        }

        private Product[] _products;

        public Product[] Products
        {
            get
            {
                if (_products == null)
                {
                    InitProducts();
                }
                return _products;
            }
        }

        private void InitProducts()
        {
            _products = new Product[]
            {
                new Product("blowupheroes.noads", PurchaseType.NonConsumable)
            };
        }
    }
}
