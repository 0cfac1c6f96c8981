/*
 * Sells four consumable coin packs through Unity IAP and adds the bought coins to the saved
 * "coins" balance. Start begins an asynchronous store setup, and the store answers through
 * OnInitialized or OnInitializeFailed. The Buy methods and RestorePurchases do nothing but log
 * until OnInitialized has stored the controller. Each Buy method passes its product id to
 * BuyProductID, which starts the purchase. The store then calls ProcessPurchase, which adds the
 * pack's amount in PlayerPrefs. The controller and the extension provider are static fields, so
 * every instance shares them.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// These product ids are registered with the store and matched again in ProcessPurchase, so
	/// both places must use the same strings.
	/// </summary>
	public static string PRODUCT_1000_COINS = "coins1000";
	public static string PRODUCT_5000_COINS = "coins5000";
	public static string PRODUCT_15000_COINS = "coins15000";
	public static string PRODUCT_50000_COINS = "coins50000";
	
	/// <summary>
	/// These stay null until OnInitialized runs, and IsInitialized needs both of them set.
	/// </summary>
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;

	public static IAPManager Instance { get; set; }
	
	void Awake()
	{
		// Main reaches whichever instance was awakened most recently through this property.
		Instance = this;
	}

	void Start()
	{
		// Setup is skipped when an earlier instance already received a controller, because the
		// fields are static.
		if (m_StoreController == null)
		{
			InitializePurchasing();
		}
	}
	
	public void InitializePurchasing()
	{
		if (IsInitialized())
		{
			return;
		}
			
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		
		builder.AddProduct(PRODUCT_1000_COINS, ProductType.Consumable);
		builder.AddProduct(PRODUCT_5000_COINS, ProductType.Consumable);
		builder.AddProduct(PRODUCT_15000_COINS, ProductType.Consumable);
		builder.AddProduct(PRODUCT_50000_COINS, ProductType.Consumable);

		// This call returns before the store is ready, and the result arrives later through the
		// IStoreListener callbacks on this object.
		UnityPurchasing.Initialize(this, builder);
	}
	
	private bool IsInitialized()
	{
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}
	
	public void Buy1000Coins()
	{
		BuyProductID(PRODUCT_1000_COINS);
	}
	
	public void Buy5000Coins()
	{
		BuyProductID(PRODUCT_5000_COINS);
	}
	
	public void Buy15000Coins()
	{
		BuyProductID(PRODUCT_15000_COINS);
	}

	public void Buy50000Coins()
	{
		BuyProductID(PRODUCT_50000_COINS);
	}

	void BuyProductID(string productId)
	{
		if (IsInitialized())
		{
			Product product = m_StoreController.products.WithID(productId);

			// A product the store did not return, or cannot sell right now, is only logged and not
			// bought.
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				m_StoreController.InitiatePurchase(product);
			}
			else
			{
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		else
		{
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}
	
	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// Transactions are restored through the Apple extension, so only iOS and macOS players try
		// it.
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
		    Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");

			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			
			// This callback only logs the result flag, and any restored transactions arrive
			// through ProcessPurchase.
			apple.RestoreTransactions((result) => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}
	
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("OnInitialized: PASS");
		
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}
	
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}
	
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// An ordinal comparison of the purchased id picks the amount to add. For example, buying
		// "coins5000" with 1200 saved coins stores 6200.
		if (String.Equals (args.purchasedProduct.definition.id, PRODUCT_1000_COINS, StringComparison.Ordinal)) 
		{
			Debug.Log ("1000");
			PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 1000);
		} 
		else if (String.Equals (args.purchasedProduct.definition.id, PRODUCT_5000_COINS, StringComparison.Ordinal)) 
		{
			Debug.Log ("5000");
			PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 5000);
		} 
		else if (String.Equals (args.purchasedProduct.definition.id, PRODUCT_15000_COINS, StringComparison.Ordinal)) 
		{
			Debug.Log ("15000");
			PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 15000);
		} 
		else if (String.Equals (args.purchasedProduct.definition.id, PRODUCT_50000_COINS, StringComparison.Ordinal)) 
		{
			Debug.Log ("50000");
			PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 50000);
		} 
		else 
		{
			Debug.Log (string.Format ("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}
			
		// Complete is returned for every id, recognized or not, which tells the store the
		// transaction needs no more delivery.
		return PurchaseProcessingResult.Complete;
	}
		
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}
}
