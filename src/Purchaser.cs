/*
 * Runs store purchases through Unity IAP and grants coins or characters when a purchase completes.
 * Start creates the configuration builder, AddProduct registers product ids on it, and
 * InitializePurchasing hands it to UnityPurchasing, so products must be added before initializing.
 * Once initialization succeeds, price labels on the store buttons are filled in. PurchaseProduct
 * stores the coins, product id or character in fields before buying, and ProcessPurchase reads
 * those fields when the store confirms. The store controller and extension provider are static and
 * shared by every instance.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using System.Collections;
using TMPro;

public class Purchaser : Singleton<Purchaser>, IStoreListener
{
	/// <summary>
	/// These ids are used only by BuyConsumable, BuyNonConsumable and BuySubscription.
	/// </summary>
	public static string kProductIDConsumable = "consumable";
	public static string kProductIDNonConsumable = "nonconsumable";
	public static string kProductIDSubscription = "subscription";
	private static string kProductNameAppleSubscription =  "com.unity3d.subscription.new";
	private static string kProductNameGooglePlaySubscription =  "com.unity3d.subscription.original";

	private static IStoreController m_StoreController;          // The Unity Purchasing system.
	private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
	/// <summary>
	/// This is null until Start runs, so AddProduct and InitializePurchasing need Start to have run
	/// first.
	/// </summary>
	private ConfigurationBuilder builder;
	/// <summary>
	/// These fields hold a single pending purchase. A second PurchaseProduct call before
	/// ProcessPurchase overwrites them.
	/// </summary>
	private ViewCharacter viewCharacter;
	private int coinsBought, product_id;
	// Use this for initialization
	void Start () {
		builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance ());
	}
	/// <summary>
	/// If the store is not yet initialized, this starts initialization and returns, and
	/// OnInitialized fills the labels later. Otherwise it fills them now. Each purchasable product
	/// labels only the first button with a matching idProduct.
	/// </summary>
	public void Starting()
	{
		if (m_StoreController == null) {
			InitializePurchasing ();
			return;
		}

		foreach (Product product in m_StoreController.products.all)
		{
			if(product.availableToPurchase)
			{
				foreach (ControlButtons cb in StoreBH.instance.mainParent.GetComponentsInChildren<ControlButtons>()) {
					if(product.definition.id == cb.idProduct)
					{
						cb.textSignoWhite.text= cb.textSignoPurple.text = product.metadata.isoCurrencyCode;
						cb.textPriceWhite.text = cb.textPricePurple.text = product.metadata.localizedPriceString;
						break;
					}
				}
			}
		}
	}
	public void AddProduct(string idProduct, bool consumable)
	{
		if(consumable)
		{
			builder.AddProduct (idProduct, ProductType.Consumable);
		}else
		{
			builder.AddProduct (idProduct, ProductType.NonConsumable);
		}
		
	}

	/// <summary>
	/// Initialization is asynchronous. The result arrives through OnInitialized or
	/// OnInitializeFailed.
	/// </summary>
	public void InitializePurchasing()
	{
		if (IsInitialized()) {
			return;
		}
		UnityPurchasing.Initialize (this, builder);
	}
	private bool IsInitialized()
	{
		// Both references are set together in OnInitialized, so either being null means
		// initialization has not completed.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public void BuyConsumable()
	{
		BuyProductID(kProductIDConsumable);
	}
	public void BuyNonConsumable()
	{
		BuyProductID(kProductIDNonConsumable);
	}

	public void PurchaseProduct(string idProduct, int coins, int product_id)
	{
		this.product_id = product_id;
		coinsBought = coins;
		BuyProductID (idProduct);
	}
	/// <summary>
	/// A null or empty idProduct skips the store and grants the character at once. In that case
	/// ReportTransaction is not called.
	/// </summary>
	public void PurchaseProduct(string idProduct, ViewCharacter vc, int product_id)
	{
		this.product_id = product_id;
		viewCharacter = vc;
		if(!string.IsNullOrEmpty(idProduct)){
			BuyProductID (idProduct);
		}else{
			PersonajeComprado ();
		}
		
	}

	public void BuySubscription()
	{
		BuyProductID(kProductIDSubscription);
	}

	/// <summary>
	/// When the store is not initialized or the product is unavailable, this only logs. The pending
	/// fields stay set.
	/// </summary>
	private void BuyProductID(string productId)
	{
		if (IsInitialized())
		{
			Product product = m_StoreController.products.WithID(productId);			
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
		// Restoring is attempted only on iPhone and macOS players. Other platforms only log.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((result) => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}
		
	/// <summary>
	/// Stores the controller and providers and then fills price labels the same way Starting does.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		
		Debug.Log("OnInitialized: PASS");
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
		foreach (Product product in controller.products.all)
		{
			if(product.availableToPurchase)
			{
				foreach (ControlButtons cb in StoreBH.instance.mainParent.GetComponentsInChildren<ControlButtons>()) {
					if(product.definition.id == cb.idProduct)
					{
						cb.textSignoWhite.text = cb.textSignoPurple.text = product.metadata.isoCurrencyCode;
						cb.textPriceWhite.text = cb.textPricePurple.text = product.metadata.localizedPriceString;
						break;
					}
				}
			}
		}

	}


	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}
	
	/// <summary>
	/// Returns Complete, so the store finishes every transaction here, including types that match
	/// neither branch. For a consumable with a balance of 100 and coinsBought of 50, coins shows
	/// "100", coinsMain shows "150", and 150 is saved.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		if (args.purchasedProduct.definition.type == ProductType.Consumable) {
			Debug.Log ("Coins purchased");
			StoreBH.instance.coins.text = GameManager.instance.userData.coinsAcumulated.ToString();
			GameManager.instance.userData.coinsAcumulated += coinsBought;
			StoreBH.instance.coinsMain.text = GameManager.instance.userData.coinsAcumulated.ToString();
			PersistentUserData.SaveUserData (GameManager.instance.userData);
			GameManager.instance.ReportTransaction (product_id);
			StoreBH.instance.MuestraCVFinal(coinsBought);
		} else if (args.purchasedProduct.definition.type == ProductType.NonConsumable) {
			Debug.Log ("Character purchased");
			GameManager.instance.ReportTransaction (product_id);
			PersonajeComprado ();
		}
		return PurchaseProcessingResult.Complete;
	}
	/// <summary>
	/// Adds the pending character to the user's list, saves it, and downloads its bundle for the
	/// store view.
	/// </summary>
	public void PersonajeComprado()
	{
		GameManager.instance.userData.characters.Add (viewCharacter);
		PersistentUserData.SaveUserData (GameManager.instance.userData);
		StartCoroutine (InstantiateObject (viewCharacter));
	}
	/// <summary>
	/// Follows the same download steps as the profile screen but with a 5-second preloader timeout.
	/// The bundle is handed to StoreBH, and no earlier bundle is unloaded here.
	/// </summary>
	IEnumerator InstantiateObject(ViewCharacter vc)
	{
		while(!Caching.ready)
		{
			yield return null;
		}
		MNP.ShowPreloader("Loading Character", "Wait while character are downloaded");
		Invoke("OnPreloaderTimeOut", 5);
		WWW www = WWW.LoadFromCacheOrDownload(vc.url,0);
		
		yield return www;
		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
			yield break;
		}
		StoreBH.instance.ab = www.assetBundle;
		StoreBH.instance.ChangeCharacter(vc);
		MNP.HidePreloader();
	}
	void OnPreloaderTimeOut()
	{
		MNP.HidePreloader();
	}
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",product.definition.storeSpecificId, failureReason));
	}
}
