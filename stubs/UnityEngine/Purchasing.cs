// Billing stand-in of Unity's in-app purchasing (UnityEngine.Purchasing). It never charges: the store
// initializes with the products the builder added, and every purchase answers unpaid through
// OnPurchaseFailed. Nothing in it calls ProcessPurchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Only Consumable exists here, whereas Unity also defines NonConsumable and Subscription.
	/// </summary>
	public enum ProductType { Consumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PurchasingUnavailable }
	public enum InitializationFailureReason { }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension
	{
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type) => this.id = storeSpecificId = id;

		public string id { get; }
		public string storeSpecificId { get; }
	}

	public class Product
	{
		public Product(ProductDefinition definition) => this.definition = definition;

		public ProductDefinition definition { get; }
		/// <summary>
		/// Always true in this stub, whereas in Unity it depends on the product data the store
		/// returns.
		/// </summary>
		public bool availableToPurchase => true;
	}

	public class ProductCollection
	{
		readonly List<Product> all;

		internal ProductCollection(IEnumerable<Product> products) => all = products.ToList();

		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public PurchaseEventArgs(Product purchasedProduct) => this.purchasedProduct = purchasedProduct;

		public Product purchasedProduct { get; }
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new Product(new ProductDefinition(id, type)));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store(listener, builder.products);
			// OnInitialized is called before Initialize returns. In Unity, initialization
			// completes asynchronously, later.
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider
		{
			readonly IStoreListener listener;

			public Store(IStoreListener listener, IEnumerable<Product> products)
			{
				this.listener = listener;
				this.products = new ProductCollection(products);
			}

			public ProductCollection products { get; }

			// Unpaid, always.
			public void InitiatePurchase(Product product) => listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);

			public T GetExtension<T>() where T : IStoreExtension => default;
		}
	}
}
