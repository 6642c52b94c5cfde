// Stand-in for Unity IAP (UnityEngine.Purchasing; a billing service, not rebuilt): a store of the products the builder got, which
// answers a purchase unpaid unless a test's own call (StoreHost) sets it to pay. It answers in the next frame, as a store dialog would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }
	public enum InitializationFailureReason { NoProductsAvailable }
	public enum PurchaseFailureReason { PaymentDeclined, UserCancelled, ProductUnavailable }
	public enum PurchaseProcessingResult { Pending }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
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

	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class AppleAppStore { public const string Name = "AppleAppStore"; }

	/// <summary>A product's id in each store, by store name.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> ids = new Dictionary<string, string>();

		public void Add(string id, params string[] stores) { foreach (string store in stores) ids[store] = id; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get; internal set; }
		public ProductType type { get; internal set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
		public string localizedTitle { get; internal set; }
		public string localizedDescription { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
		public decimal localizedPrice { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public bool hasReceipt { get { return receipt != null; } }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		public Product[] all { get; internal set; }

		/// <summary>The product of that id, or null.</summary>
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<KeyValuePair<ProductDefinition, IDs>> products = new List<KeyValuePair<ProductDefinition, IDs>>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.Add(new KeyValuePair<ProductDefinition, IDs>(new ProductDefinition { id = id, type = type }, storeIDs));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>Opens the store of the device's platform (the App Store on an iPhone, else Google Play) with the builder's
		/// products, each under its id in that store; the listener gets it in the next frame.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store(listener, Application.platform == RuntimePlatform.IPhonePlayer ? AppleAppStore.Name : GooglePlay.Name, builder);
			store.Later(() => {
				if (store.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else listener.OnInitialized(store, store);
			});
		}
	}

	/// <summary>The host's side of the store (tests): what it answers to a purchase, unpaid unless a test's own call sets it,
	/// and the confirmations and restores it got. EngineHost.Reset sets it back.</summary>
	public static class StoreHost
	{
		public enum Answer { Unpaid, Paid, Cancelled }

		public static Answer answer;
		public static readonly List<string> Confirmed = new List<string>();
		public static int Restores;

		public static void Reset()
		{
			answer = Answer.Unpaid;
			Confirmed.Clear();
			Restores = 0;
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener listener;
		readonly string storeName;
		int transactions;

		public ProductCollection products { get; private set; }

		public Store(IStoreListener listener, string storeName, ConfigurationBuilder builder)
		{
			this.listener = listener;
			this.storeName = storeName;
			products = new ProductCollection { all = builder.products.Select(p => new Product {
				definition = new ProductDefinition { id = p.Key.id, type = p.Key.type,
					storeSpecificId = p.Value.Where(i => i.Key == storeName).Select(i => i.Value).DefaultIfEmpty(p.Key.id).First() },
				// The stand-in store's catalog prices every product at 0.99 USD.
				metadata = new ProductMetadata { localizedPriceString = "0.99", isoCurrencyCode = "USD", localizedPrice = 0.99m,
					localizedTitle = p.Key.id, localizedDescription = p.Key.id } }).ToArray() };
		}

		/// <summary>Paid: the listener processes the product with a new receipt (the unified receipt JSON). Otherwise the purchase fails:
		/// declined, cancelled by the user, or an unknown product.</summary>
		public void InitiatePurchase(string productId)
		{
			Product product = products.WithID(productId);
			StoreHost.Answer answer = StoreHost.answer;
			Later(() => {
				if (product == null) listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
				else if (answer == StoreHost.Answer.Cancelled) listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
				else if (answer == StoreHost.Answer.Unpaid) listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				else
				{
					product.transactionID = storeName + "." + (++transactions);
					product.receipt = "{\"Store\":\"" + storeName + "\",\"TransactionID\":\"" + product.transactionID
						+ "\",\"Payload\":\"" + product.definition.storeSpecificId + "\"}";
					listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				}
			});
		}

		public void ConfirmPendingPurchase(Product product)
		{
			if (product == null) Debug.LogError("IAP stand-in: ConfirmPendingPurchase with no product");
			else StoreHost.Confirmed.Add(product.definition.id);
		}

		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

		/// <summary>Every product is consumable, so none comes back; the callback is told the restore succeeded.</summary>
		public void RestoreTransactions(Action<bool> callback)
		{
			StoreHost.Restores++;
			Later(() => callback(true));
		}

		/// <summary>In the next frame, through the listener when it is a behaviour; at once otherwise.</summary>
		internal void Later(Action answer)
		{
			var behaviour = listener as MonoBehaviour;
			if (behaviour) behaviour.StartCoroutine(NextFrame(answer));
			else answer();
		}

		static IEnumerator NextFrame(Action answer)
		{
			yield return null;
			answer();
		}
	}
}
