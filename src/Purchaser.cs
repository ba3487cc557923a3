/*
 * Registers the products with Unity IAP on Start and keeps the controller once initialisation
 * succeeds. Without a controller, BuyProduct fails at once; otherwise it stores one callback and
 * starts the purchase. Success and failure both pass through Finish, which calls and clears that
 * callback and then saves. Only LargePack is consumable, and buying it sets the hero pack flag.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
	public static Purchaser inst = null;
	// Indexed by IAPItem.
	public string[] productIds = new string[] { "digby_heroes_chest", "digby_time_doubler", "digby_vip_pass", "digby_auto_digbots" };

	private IStoreController controller;
	private Action<IAPResults> purchaseCallback;

	void Awake()
	{
		inst = this;
	}

	void Start()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		for (int i = 0; i < productIds.Length; i++)
			builder.AddProduct(productIds[i], i == (int)IAPItem.LargePack ? ProductType.Consumable : ProductType.NonConsumable);
		UnityPurchasing.Initialize(this, builder);
	}

	public void BuyProduct(IAPItem item, Action<IAPResults> callback)
	{
		if (controller == null)
		{
			callback(IAPResults.Failed);
			return;
		}
		// Starting a second purchase before the first ends replaces the stored callback, so only
		// the later caller hears a result.
		purchaseCallback = callback;
		controller.InitiatePurchase(productIds[(int)item]);
	}

	public void OnInitialized(IStoreController c, IExtensionProvider extensions)
	{
		controller = c;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.LogWarning("IAP initialisation failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		if (args.purchasedProduct.definition.id == productIds[(int)IAPItem.LargePack])
			GM.inst.currentSaveData.hasEverBoughtHeroPack = true;
		Finish(IAPResults.Success);
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Debug.LogWarning(string.Format("Purchase of {0} failed: {1}", product.definition.id, reason));
		Finish(IAPResults.Failed);
	}

	void Finish(IAPResults result)
	{
		// Cleared before the call, so a callback that starts another purchase keeps its new
		// callback.
		Action<IAPResults> callback = purchaseCallback;
		purchaseCallback = null;
		if (callback != null)
			callback(result);
		GM.inst.SaveGame();
	}
}
