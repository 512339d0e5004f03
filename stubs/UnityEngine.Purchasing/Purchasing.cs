// Stand-in for UnityEngine.Purchasing (Unity IAP), as the game calls it. UnityPurchasing.Initialize answers at once
// with OnInitialized: the store holds the products added to the ConfigurationBuilder, each with its id as title
// and description and a plain local price ("$0.99"), and no receipt. Nothing can be paid here: every
// InitiatePurchase answers at once with OnPurchaseFailed (PaymentDeclined; ProductUnavailable for an id the
// store does not hold), and ProcessPurchase is never called. RestoreTransactions completes with nothing restored.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable
	}

	public enum InitializationFailureReason
	{
		NoProductsAvailable
	}

	public enum PurchaseFailureReason
	{
		ProductUnavailable,
		PaymentDeclined
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public string localizedTitle { get; private set; }
		public string localizedDescription { get; private set; }

		public ProductMetadata(string priceString, string title, string description)
		{
			localizedPriceString = priceString;
			localizedTitle = title;
			localizedDescription = description;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public string receipt { get; private set; }

		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}
	}

	public class ProductCollection
	{
		readonly Product[] _products;

		internal ProductCollection(Product[] products)
		{
			_products = products;
		}

		public Product[] all
		{
			get { return _products; }
		}

		public Product WithID(string id)
		{
			return Array.Find(_products, p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
	}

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
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreConfiguration
	{
	}

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance()
		{
			return _instance;
		}
	}

	public class ConfigurationBuilder
	{
		readonly List<ProductDefinition> _products = new List<ProductDefinition>();
		readonly LocalStore _store = new LocalStore();

		internal IEnumerable<ProductDefinition> products
		{
			get { return _products; }
		}

		/// <summary>
		/// The module argument is ignored and every call gives a new builder with its own store; in
		/// Unity IAP the module decides which store the builder is set up for.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public T Configure<T>() where T : IStoreConfiguration
		{
			return (T)(object)_store;
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			_products.RemoveAll(p => p.id == id);
			_products.Add(new ProductDefinition(id, type));
			return this;
		}

		internal LocalStore Store
		{
			get { return _store; }
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<Product> products = new List<Product>();
			foreach (ProductDefinition d in builder.products)
				products.Add(new Product(d, new ProductMetadata("$0.99", d.id, d.id)));
			if (products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			builder.Store.Open(listener, new ProductCollection(products.ToArray()));
			listener.OnInitialized(builder.Store, builder.Store);
		}
	}

	// The store of this build: the controller, its extensions and its configuration in one.
	class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayConfiguration
	{
		IStoreListener _listener;

		public ProductCollection products { get; private set; }

		internal void Open(IStoreListener listener, ProductCollection products)
		{
			_listener = listener;
			this.products = products;
		}

		public void InitiatePurchase(Product product)
		{
			_listener.OnPurchaseFailed(product, product == null || products.WithID(product.definition.id) == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
		}

		public void InitiatePurchase(string productId)
		{
			InitiatePurchase(products.WithID(productId));
		}

		/// <summary>
		/// Does nothing here; in Unity IAP it finishes with the store a purchase that
		/// ProcessPurchase returned as Pending.
		/// </summary>
		public void ConfirmPendingPurchase(Product product)
		{
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return (T)(object)this;
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			callback(true);
		}

		public void SetPublicKey(string key)
		{
		}
	}
}
