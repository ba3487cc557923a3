// Stand-in for the Unity engine (headless): services — Analytics (recorded), Advertisements (always ready, finish a frame later), Purchasing (purchases fail unless a test allows one), Social (signed out, reports recorded).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	// Clears every service record on EngineLoop.Reset.
	public static class ServiceRecords
	{
#pragma warning disable CA2255
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook() { EngineLoop.onReset += Reset; }
		public static void Reset()
		{
			Analytics.Analytics.events.Clear();
			Advertisement.failNext = false;
			Advertisement.shown = 0;
			Advertisement.isShowing = false;
			PurchasingTest.succeedNext = false;
			PurchasingTest.purchases.Clear();
			Social.progressReports.Clear();
			Social.scoreReports.Clear();
			Social.achievementsUIShown = Social.leaderboardUIShown = 0;
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			EventSystems.EventSystem.current = null;
			ServiceRunner.inst = null;
		}
	}

	// Runs service callbacks on a later frame of the engine loop.
	internal sealed class ServiceRunner : MonoBehaviour
	{
		internal static ServiceRunner inst;
		internal static void NextFrame(Action action)
		{
			if (inst == null) inst = new GameObject("StandInServiceRunner").AddComponent<ServiceRunner>();
			inst.StartCoroutine(Later(action));
		}
		static IEnumerator Later(Action action) { yield return null; action(); }
	}

	public static class Social
	{
		public static readonly List<(string id, double progress)> progressReports = new List<(string, double)>();
		public static readonly List<(long score, string board)> scoreReports = new List<(long, string)>();
		public static int achievementsUIShown, leaderboardUIShown;
		public static ILocalUser localUser { get; } = new LocalUser();
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { progressReports.Add((achievementID, progress)); callback?.Invoke(true); }
		public static void ReportScore(long score, string board, Action<bool> callback) { scoreReports.Add((score, board)); callback?.Invoke(true); }
		public static void ShowAchievementsUI() { achievementsUIShown++; }
		public static void ShowLeaderboardUI() { leaderboardUIShown++; }

		sealed class LocalUser : ILocalUser
		{
			public bool authenticated => false;
			public string userName => "";
			public string id => "0";
			public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
			public void Authenticate(Action<bool, string> callback) { callback?.Invoke(false, "signed out"); }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string userName { get; }
		string id { get; }
		void Authenticate(Action<bool> callback);
		void Authenticate(Action<bool, string> callback);
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	public static class Analytics
	{
		public static readonly List<(string name, IDictionary<string, object> data)> events = new List<(string, IDictionary<string, object>)>();
		public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, null); }
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			// Only recorded in memory, with a copy of the data, and always Ok; Unity Analytics
			// sends the event and can report results such as NotInitialized or TooManyItems.
			events.Add((customEventName, eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData)));
			return AnalyticsResult.Ok;
		}
		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData = null, string signature = null)
		{
			// Recorded as a custom event named Transaction, with the receipt and signature
			// dropped, whereas Unity sends a dedicated transaction event.
			return CustomEvent("Transaction", new Dictionary<string, object> { { "productId", productId }, { "amount", amount }, { "currency", currency } });
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
		public string gamerSid { get; set; }
	}

	public static class Advertisement
	{
		public static bool failNext;
		public static int shown;
		public static bool isShowing { get; internal set; }
		public static bool isSupported => true;
		public static bool isInitialized => true;
		public static void Initialize(string gameId, bool testMode = false) { }
		/// <summary>
		/// Always true, even before Initialize; Unity Ads answers false until an ad for the
		/// placement has loaded.
		/// </summary>
		public static bool IsReady(string placementId = null) { return true; }
		public static void Show(ShowOptions showOptions) { Show(null, showOptions); }
		public static void Show(string placementId = null, ShowOptions showOptions = null)
		{
			var result = failNext ? ShowResult.Failed : ShowResult.Finished;
			failNext = false;
			shown++;
			isShowing = true;
			// Nothing is shown, and the callback gets only Finished or Failed, never Skipped; with
			// Unity Ads the result depends on how the player leaves the ad.
			ServiceRunner.NextFrame(() => { isShowing = false; showOptions?.resultCallback?.Invoke(result); });
		}
	}
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }

	// Test hook: succeedNext (set only by a test's own code) makes the next purchase succeed; purchases records the product ids asked for.
	public static class PurchasingTest
	{
		public static bool succeedNext;
		public static readonly List<string> purchases = new List<string>();
	}

	public interface IPurchasingModule { }
	public class StandardPurchasingModule : IPurchasingModule { public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); } }
	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> ids = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (var s in stores) ids[s] = id; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
		public string id { get; }
		public string storeSpecificId { get; }
		public ProductType type { get; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString = "", localizedTitle = "", localizedDescription = "", isoCurrencyCode = "";
		public decimal localizedPrice;
	}

	public class Product
	{
		internal Product(ProductDefinition definition, bool available) { this.definition = definition; availableToPurchase = available; }
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase { get; }
		public bool hasReceipt => receipt != null;
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product[] all { get; }
		public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
		public Product WithStoreSpecificID(string id) { return Array.Find(all, p => p.definition.storeSpecificId == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; }
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }
		/// <summary>
		/// The store IDs are ignored and the product id doubles as the store-specific id; Unity
		/// takes the store-specific id from IDs for the active store.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) { products.Add(new ProductDefinition(id, id, type)); return this; }
	}

	// Initialises at once; each purchase answers a frame later, failed (PaymentDeclined) unless PurchasingTest.succeedNext.
	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store(listener, new ProductCollection(builder.products.ConvertAll(d => new Product(d, true)).ToArray()));
			// OnInitialized runs before Initialize returns, while Unity calls it later, once the
			// store has answered.
			listener.OnInitialized(store, store);
		}

		sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;
			public ProductCollection products { get; }
			public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }
			public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId) ?? new Product(new ProductDefinition(productId, productId, ProductType.Consumable), false)); }
			public void InitiatePurchase(Product product)
			{
				bool paid = PurchasingTest.succeedNext && product.availableToPurchase;
				PurchasingTest.succeedNext = false;
				PurchasingTest.purchases.Add(product.definition.id);
				ServiceRunner.NextFrame(() =>
				{
					if (!paid) { listener.OnPurchaseFailed(product, product.availableToPurchase ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable); return; }
					product.transactionID = "standin-" + PurchasingTest.purchases.Count;
					product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\"}";
					// The returned PurchaseProcessingResult is ignored, and ConfirmPendingPurchase
					// does nothing; in Unity, Pending keeps the transaction open until it is
					// confirmed.
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				});
			}
			public void ConfirmPendingPurchase(Product product) { }
			public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }
			/// <summary>
			/// Reports success without replaying any purchases; Unity's Apple restore sends
			/// restored purchases to ProcessPurchase.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback) { callback?.Invoke(true); }
		}
	}
}
