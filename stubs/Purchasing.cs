// Stand-in for the Unity IAP billing service (UnityEngine.Purchasing): an IAPButton's click asks the
// store, which answers unpaid unless a test's own call has set it to pay.
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public class Product
    {
        internal Product(string id, ProductType type) { definition = new ProductDefinition(id, type); }

        public ProductDefinition definition { get; private set; }
    }

    internal static class Store
    {
        /// <summary>Only a test sets this.</summary>
        internal static bool pays;
    }

    public class IAPButton : MonoBehaviour
    {
        public class OnPurchaseCompletedEvent : UnityEvent<Product> { }

        public string productId;
        public ProductType productType;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(Purchase);
        }

        private void Purchase()
        {
            if (!Store.pays)
            {
                Debug.Log("Store: " + productId + " not paid");
                return;
            }
            Debug.Log("Store: " + productId + " paid");
            onPurchaseComplete.Invoke(new Product(productId, productType));
        }
    }
}
