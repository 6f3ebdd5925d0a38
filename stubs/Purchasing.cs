// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service, not rebuilt. It answers
// unpaid: no product has a receipt unless a test's own call sets one.
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
    public class Product {
        public bool hasReceipt;
    }

    public class IAPButton : MonoBehaviour {
        private readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

        public Product GetProductWithId(string id) {
            if (!products.TryGetValue(id, out Product product)) {
                products[id] = product = new Product();
            }
            return product;
        }
    }
}
