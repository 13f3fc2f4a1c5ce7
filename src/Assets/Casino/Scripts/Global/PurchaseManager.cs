using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Casino.Scripts.Global
{
    /// <summary>
    /// Registers the catalogue of MyStoreConfiguration with Unity IAP and listens to the store.
    /// </summary>
    public class PurchaseManager : IStoreListener
    {
        private static PurchaseManager instance;
        public static PurchaseManager Instance => instance ?? (instance = new PurchaseManager());

        private IStoreController storeController;
        private IExtensionProvider storeExtensions;

        /// <summary>
        /// Asks the store once; the lobby calls it on every visit.
        /// </summary>
        public void InitializePurchasing()
        {
            if (storeController != null)
            {
                return;
            }
            UnityPurchasing.Initialize(this, MyStoreConfiguration.CreateBuilder());
        }

        public void BuyProduct(string productId)
        {
            if (storeController == null)
            {
                Debug.Log("Purchase of " + productId + " refused: the store is not initialized");
                return;
            }
            storeController.InitiatePurchase(productId);
        }

        /// <summary>
        /// Only the App Store restores purchases, through its extension.
        /// </summary>
        public void RestorePurchases()
        {
            if (storeExtensions == null)
            {
                Debug.Log("Restore purchases refused: the store is not initialized");
                return;
            }
            storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
            {
                Debug.Log("Restore purchases: " + result);
            });
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            storeExtensions = extensions;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("Store initialization failed: " + error);
        }

        /// <summary>
        /// Nothing here credits a purchase, so none is confirmed to the store.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.Log("Purchase of " + e.purchasedProduct.definition.id + " left pending");
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
        }
    }
}
