/*
 * Connects the game to the Unity IAP store for several consumable shop packages and an ad-removal
 * product. Start calls InitializePurchasing, which registers every product ID with a
 * ConfigurationBuilder and hands this object to UnityPurchasing as the store listener.
 * OnInitialized later stores the controller and extension provider in static fields, and
 * IsInitialized checks them. Until that callback arrives, BuyItem, BuyRemoveAds and
 * RestorePurchases do nothing. When the store reports a purchase, ProcessPurchase matches the
 * product ID and either credits a shop package through PurchaseShop or turns ads off through
 * PlayerData.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;

public class InAppPurchaser : MonoBehaviour, IStoreListener
{
	public static InAppPurchaser instance;
	
	//Payment Consumable Item
	public static string kProductIDShopID1 = "shopid1";
	/// <summary>
	/// Package numbers used by BuyItem and ProcessPurchase match these suffixes: 1, 2, 4, 5 and 6.
	/// Number 3 has no product.
	/// </summary>
	public static string kProductIDShopID2 = "shopid2";
	public static string kProductIDShopID4 = "shopid4";
	public static string kProductIDShopID5 = "shopid5";
	public static string kProductIDShopID6 = "shopid6";
	
	// Remove ADS
	public static string kProductIDRemoveAds = "removeads";

	/// <summary>
	/// Setting this replaces the ID used by InitializePurchasing, BuyItem and ProcessPurchase. A
	/// new value only reaches the store catalogue if it is set before initialization.
	/// </summary>
	public static string KProductIDShopID2
	{
		get
		{
			return kProductIDShopID2;
		}
		set
		{
			InAppPurchaser.kProductIDShopID2 = value;
		}
	}

	
	/// <summary>
	/// The store objects are static, so once OnInitialized has filled them they outlive this
	/// component and are shared by any later instance.
	/// </summary>
	private static IStoreController m_StoreController;
	
	private static IExtensionProvider m_StoreExtensionProvider;

	/// <summary>
	/// The first instance becomes the singleton and survives scene loads. Any later copy, for
	/// example from reloading a scene that contains this object, destroys its own GameObject.
	/// </summary>
	void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else if (instance != null) {
			Destroy (gameObject);
		}
	}
	
	// Use this for initialization
	void Start () {
		// A null controller means the store has not finished initializing yet, so only then is
		// initialization requested.
		if (m_StoreController == null) {
			InitializePurchasing();
		}
	}
	
	public void InitializePurchasing() {
		if (IsInitialized()) {
			return;
		}
		ConfigurationBuilder builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
		// CONSUMABLE
		builder.AddProduct(kProductIDShopID1, ProductType.Consumable);
		builder.AddProduct(kProductIDShopID2, ProductType.Consumable);
		builder.AddProduct(kProductIDShopID4, ProductType.Consumable);
		builder.AddProduct(kProductIDShopID5, ProductType.Consumable);
		builder.AddProduct(kProductIDShopID6, ProductType.Consumable);
		builder.AddProduct(kProductIDRemoveAds, ProductType.Consumable);
		// Initialization is asynchronous: the result arrives through OnInitialized or
		// OnInitializeFailed on this listener.
		UnityPurchasing.Initialize (this, builder);
	}    
	
	private bool IsInitialized() {
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}
	
	// Purchase Shop Item
	public void BuyItem(int package)
	{
		// Only packages 1, 2, 4, 5 and 6 start a purchase. Any other number, including 3, falls
		// through silently.
		switch (package)
		{
			case 1:
			{
				BuyProductID(InAppPurchaser.kProductIDShopID1);
				break;
			}
			case 2:
			{
				BuyProductID(InAppPurchaser.kProductIDShopID2);
				break;
			}
			case 4:
			{
				BuyProductID(InAppPurchaser.kProductIDShopID4);
				break;
			}
			case 5:
			{
				BuyProductID(InAppPurchaser.kProductIDShopID5);
				break;
			}
			case 6:
			{
				BuyProductID(InAppPurchaser.kProductIDShopID6);
				break;
			}
		}
	}
	// Purchase Remove ADS
	public void BuyRemoveAds()
	{
		BuyProductID(InAppPurchaser.kProductIDRemoveAds);
	}
	
	// Buy
	private void BuyProductID(string productId) {
		// Nothing is bought unless the controller exists and the product is known and marked
		// available. In every other case the call returns without any feedback.
		if (IsInitialized())
		{
			Product product = m_StoreController.products.WithID(productId);
			
			if (product != null && product.availableToPurchase)
			{	
				m_StoreController.InitiatePurchase(product);
			}
		}
	}

	public void RestorePurchases() {
		if (!IsInitialized()) {
			return;
		}
		
		// Restoring transactions is only attempted on iPhone and macOS players, through the Apple
		// store extension.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
			
			IAppleExtensions extensions = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			
			extensions.RestoreTransactions(result => {
			});
		}
	}
	
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}    
	
	public void OnInitializeFailed (InitializationFailureReason error) {
		
	}
	
	// Process Purchase
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) 
	{
		
		// IDs are compared ordinally, so the match is exact and case-sensitive.
		if (String.Equals(args.purchasedProduct.definition.id, kProductIDShopID1, StringComparison.Ordinal))
		{
			PurchaseShop.Instance.CompletePurchase(1);
		}
		
		else if (String.Equals(args.purchasedProduct.definition.id, kProductIDShopID2, StringComparison.Ordinal))
		{
			PurchaseShop.Instance.CompletePurchase(2);
		}
		
		else if (String.Equals(args.purchasedProduct.definition.id, kProductIDShopID4, StringComparison.Ordinal))
		{
			PurchaseShop.Instance.CompletePurchase(4);
		}
		
		else if (String.Equals(args.purchasedProduct.definition.id, kProductIDShopID5, StringComparison.Ordinal))
		{
			PurchaseShop.Instance.CompletePurchase(5);
		}
		
		else if (String.Equals(args.purchasedProduct.definition.id, kProductIDShopID6, StringComparison.Ordinal))
		{
			PurchaseShop.Instance.CompletePurchase(6);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, kProductIDRemoveAds, StringComparison.Ordinal))
		{
			// Buying "removeads" switches ads off in the saved player data. On the Home scene, the
			// settings screen also reloads so it reflects the change immediately.
			PlayerData.Instance.SetADSOn(false);
			if (Application.loadedLevelName == "Home")
				Setting.Instance.LoadADSSetting();
		}
		
		// Complete is returned for every product, matched or not, so the store treats each
		// transaction as finished once this method returns.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason) {
	}
}
