using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Casino.Scripts.Global
{
    /// <summary>
    /// Registers the catalogue of MyStoreConfiguration with Unity IAP and listens to the store; a
    /// paid purchase is kept in Storage and credited through the game's server.
    /// </summary>
    public class PurchaseManager : IStoreListener
    {
        private static PurchaseManager instance;
        public static PurchaseManager Instance => instance ?? (instance = new PurchaseManager());

        private IStoreController storeController;
        private IExtensionProvider storeExtensions;

        /// <summary>
        /// The route that credits a good, by the prefix of its product id.
        /// </summary>
        private static readonly Dictionary<string, string> purchaseRoutes = new Dictionary<string, string>
        {
            { "shop", AppClient.PurchaseRoute },
            { "deal", AppClient.TimelyOfferV2Route },
            { "festival", AppClient.FestivalPurchaseRoute },
            { "wheel", AppClient.BigWinWHeelPurchaseRoute },
        };

        /// <summary>
        /// Asks the store once; the lobby calls it on every visit, and each visit sends the first
        /// transaction that the server has not credited yet.
        /// </summary>
        public void InitializePurchasing()
        {
            Transaction transaction = Storage.Instance.GetTransaction();
            if (transaction != null)
            {
                var msg = new JsonObject();
                msg["receiptToken"] = transaction.receiptToken;
                msg["transactionId"] = transaction.transactionId;
                SendTransaction(msg, transaction.goodType, null);
            }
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
        /// Keeps the receipt as a transaction and sends it to the route of its good; the purchase
        /// stays pending until the server has credited it.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Product product = e.purchasedProduct;
            PurchaseReceipt receipt = JsonHelper.DeserializeObject<PurchaseReceipt>(product.receipt);
            string goodType = product.definition.id.Split('_')[0];
            var msg = new JsonObject();
            msg["receiptToken"] = receipt.Payload;
            msg["transactionId"] = receipt.TransactionID;
            Storage.Instance.AddTransaction(msg, goodType);
            Debug.Log("Purchase of " + product.definition.id + " sent to the server");
            SendTransaction(msg, goodType, product);
            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// On OK the chips are credited and the transaction completed; a receipt credited before is
        /// only completed; any other refusal puts the transaction back for a later lobby visit.
        /// </summary>
        private void SendTransaction(JsonObject msg, string goodType, Product product)
        {
            string token = msg["receiptToken"].ToString();
            PomeloConnector.Instance.Execute(purchaseRoutes[goodType], msg, data =>
            {
                if (Code.IsEqual(data, (int)Code.LogicErrorCode.TRANSACTION_EXIST))
                {
                    CompleteTransaction(token, product);
                    return;
                }
                if (!Code.IsOK(data))
                {
                    Storage.Instance.PutbackTransaction(token);
                    return;
                }

                long chips;
                string bundleName;
                if (goodType == "wheel")
                {
                    chips = JsonHelper.DeserializeObject<LuckyWheelResult>(data["result"]).chips;
                    bundleName = EconomyController.Instance.Economy.bigWinWheel.pricing.goodId;
                }
                else
                {
                    PurchasedItem item = JsonHelper.DeserializeObject<PurchasedItem>(data["result"]);
                    chips = item.chips;
                    bundleName = item.id;
                }
                UserController.Instance.UpdateUser(JsonHelper.DeserializeObject<User>(data["user"]));
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, 2f, true);
                PlayerDataManager.Instance.DisplayPurchasePopup(chips, 2f);
                AnalyticsManager.LogCompletedPurchase(chips, bundleName, AppClient.StoreType);
                CompleteTransaction(token, product);
            });
        }

        /// <summary>
        /// A transaction sent again from Storage has no product to confirm to the store.
        /// </summary>
        private void CompleteTransaction(string token, Product product)
        {
            Storage.Instance.MarkTransactionComplete(token);
            if (product != null)
            {
                storeController.ConfirmPendingPurchase(product);
            }
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
        }
    }
}
