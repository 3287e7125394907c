// Stand-in for the engine's in-app purchasing (a plain stand-in): products and a store that answers
// unpaid. Only a test's own Store.GiveReceipt call gives a product a receipt; nothing is bought.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id;
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode = "USD";
        public decimal localizedPrice;
    }

    public class Product
    {
        public readonly ProductDefinition definition;
        public readonly ProductMetadata metadata = new ProductMetadata();

        public Product(string id)
        {
            definition = new ProductDefinition { id = id };
        }

        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }

    public static class Store
    {
        private static readonly Dictionary<string, Product> Products = new Dictionary<string, Product>();

        /// <summary>The product with that id; one never bought has no receipt.</summary>
        public static Product WithID(string id)
        {
            if (!Products.TryGetValue(id, out Product product))
                Products[id] = product = new Product(id);
            return product;
        }

        /// <summary>For tests only: records a purchase of the product.</summary>
        public static void GiveReceipt(string id, string receipt, string transactionID)
        {
            Debug.Log("[Store] Receipt given for " + id);
            Product product = WithID(id);
            product.receipt = receipt;
            product.transactionID = transactionID;
        }

        public static void Reset()
        {
            Products.Clear();
        }
    }
}
