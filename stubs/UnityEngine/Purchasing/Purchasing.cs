// Stand-in for Unity IAP (UnityEngine.Purchasing), the store billing: no store and no payment.
// UnityPurchasing.Initialize calls the listener's OnInitialized at once with a controller whose
// products are the builder's (OnInitializeFailed with NoProductsAvailable if the builder has
// none). Every purchase is answered unpaid: OnPurchaseFailed with PaymentDeclined
// (ProductUnavailable for an id the builder did not add). Only a test's call of PayNextPurchase
// has the next purchase paid: ProcessPurchase gets the product with a receipt of a transaction of
// its own, whose payload names the product. Restoring transactions answers false.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }

	public enum PurchaseProcessingResult { Pending }

	public enum InitializationFailureReason { NoProductsAvailable }

	public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

	public class ProductDefinition
	{
		public string id { get; private set; }

		public ProductDefinition(string id) { this.id = id; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }

		public ProductDefinition definition { get; private set; }

		/// <summary>The last paid purchase's receipt: {"Store", "TransactionID", "Payload"}.</summary>
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		readonly Product[] m_Products;

		internal ProductCollection(Product[] products) { m_Products = products; }

		/// <summary>The product with that id, or null.</summary>
		public Product WithID(string id) { return m_Products.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

		public Product purchasedProduct { get; }
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public class StandardPurchasingModule
	{
		static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

		StandardPurchasingModule() { }

		public static StandardPurchasingModule Instance() { return s_Instance; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

		ConfigurationBuilder() { }

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		/// <summary>Adding an id again replaces the earlier definition.</summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			m_Products.RemoveAll(p => p.id == id);
			m_Products.Add(new ProductDefinition(id));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static bool s_PayNext;

		/// <summary>For tests only: the next purchase of a product of the catalogue is paid.</summary>
		public static void PayNextPurchase() { s_PayNext = true; }

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var products = builder.m_Products.Select(d => new Product(d)).ToArray();
			if (products.Length == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			Debug.Log("[purchasing] initialised with " + products.Length + " products");
			listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider());
		}

		sealed class StoreController : IStoreController
		{
			readonly IStoreListener m_Listener;

			internal StoreController(IStoreListener listener, ProductCollection products)
			{
				m_Listener = listener;
				this.products = products;
			}

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(Product product)
			{
				if (product == null || products.WithID(product.definition.id) == null)
				{
					var unknown = product ?? new Product(new ProductDefinition(""));
					Debug.Log("[purchasing] unknown product " + unknown.definition.id);
					m_Listener.OnPurchaseFailed(unknown, PurchaseFailureReason.ProductUnavailable);
					return;
				}
				if (!s_PayNext)
				{
					Debug.Log("[purchasing] payment declined for " + product.definition.id);
					m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				s_PayNext = false;
				string transactionId = Guid.NewGuid().ToString("N");
				string payload = new JObject { ["productId"] = product.definition.id, ["orderId"] = transactionId }.ToString(Formatting.None);
				product.receipt = new JObject { ["Store"] = "StandIn", ["TransactionID"] = transactionId, ["Payload"] = payload }.ToString(Formatting.None);
				Debug.Log("[purchasing] paid " + product.definition.id);
				m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
			}

			public void ConfirmPendingPurchase(Product product)
			{
				Debug.Log("[purchasing] confirmed " + product.definition.id);
			}

			public void InitiatePurchase(string productId)
			{
				var product = products.WithID(productId)
					?? new Product(new ProductDefinition(productId));
				InitiatePurchase(product);
			}
		}

		sealed class ExtensionProvider : IExtensionProvider, IAppleExtensions
		{
			public T GetExtension<T>() where T : IStoreExtension { return this is T extension ? extension : default(T); }

			public void RestoreTransactions(Action<bool> callback)
			{
				Debug.Log("[purchasing] nothing to restore");
				callback?.Invoke(false);
			}
		}
	}
}
