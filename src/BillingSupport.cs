/*
 * Bridges the game to the platform store and Google Play Games sign-in through one persistent
 * MonoBehaviour singleton. Create builds its GameObject, and Awake registers the instance, starts
 * silent Play Games authentication and initialises IAB. Product-info requests are queued and
 * served one at a time: from a 15-minute cache when every ID is fresh, otherwise by an IAB request
 * whose JSON reply arrives at ProductInfo. Transaction and purchase results arrive as strings on
 * instance methods (TransactionUpdate, PurchaseInfo). These grant items through GameData, track
 * deferred products and raise TransactionUpdateEvent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using MiniJSON;


// StoreProduct

public class StoreProduct
{
	public string productIdentifier;
	public string localizedTitle;
	public string localizedDescription;
	public string price;
	public string priceCurrencyCode;
	/// <summary>
	/// Price in millionths of the currency unit, e.g. 990000 for 0.99.
	/// </summary>
	public long priceAmountMicros;
    /// <summary>
    /// UTC expiry for the cache entry: ProductInfo sets it 15 minutes after the reply, and lookups
    /// treat any earlier time as stale.
    /// </summary>
    public System.DateTime validTil;
}


// Global

public class Global : MonoBehaviour
{
    private const bool UnityAdsTestMode = false;

	/// <summary>
	/// Assigned in Awake. CreateWaiter and EnableAppReceiptRefresh dereference it, so Create must
	/// have run before either is called.
	/// </summary>
	public static Global instance;

	public enum SKPaymentTransactionState
	{
		Purchasing, Purchased, Failed, Restored, Deferred, Canceled
	}



	/// <summary>
	/// Returns a semaphore with count 0 and maximum 1 for another thread to pass to ReleaseWaiter.
	/// A main-thread coroutine then runs the callback on a later frame. A second release before the
	/// coroutine consumes the first exceeds the maximum of 1 and throws.
	/// </summary>
	public static System.Threading.Semaphore CreateWaiter(System.Action callback)
	{
		Semaphore semaphore = new Semaphore(0, 1);
		instance.StartCoroutine(WaitOnHandle(semaphore, callback));
		return semaphore;
	}
	public static void ReleaseWaiter(Semaphore sem)
	{
		sem.Release();
	}
	private static IEnumerator WaitOnHandle(WaitHandle handle, System.Action callback)
	{
		// A zero timeout polls once per frame without blocking the main thread. The handle is
		// closed after the first successful wait, so the semaphore must not be released again.
		while (!handle.WaitOne(0))
			yield return null;

		handle.Close();
		callback();
	}


	#region SignIn

	public static event Action<bool> SignedInEvent;
	private static bool _signInDialogAllowed = false;

	public static bool UserSignInComplete { get; private set; }
	public static bool SignInPending { get; private set; }

	public static bool UserSignedIn { get { return Social.localUser.authenticated; } }
	/// <summary>
	/// Setting this to true after a silent sign-in failed (SignInPending) immediately retries with
	/// the interactive flow.
	/// </summary>
	public static bool SignInDialogAllowed { get { return _signInDialogAllowed; } set { _signInDialogAllowed = value; if (value && SignInPending) SignIn(); } }

	private static void OnUserAuthenticated(bool signedIn)
	{
		UserSignInComplete = true;
	    if (SignedInEvent != null)
			SignedInEvent(signedIn);

		if (signedIn)
			Achievements.Refresh();
	}

	public static void SignIn()
	{
		// Clearing the pending flag first stops a later SignInDialogAllowed = true from starting a
		// second attempt. UserSignInComplete stays false until OnUserAuthenticated runs.
		SignInPending = false;
		UserSignInComplete = false;
		Social.localUser.Authenticate(OnUserAuthenticated);
	}
	public static void SignOut()
	{
		SignInPending = false;
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		if (SignedInEvent != null)
			SignedInEvent(false);
	}

	#endregion

	#region Lifecycle

	public static void Create()
	{
		if (instance != null)
			return;

		GameObject go = new GameObject("Global");
		go.AddComponent<Global>();
	}

	private void Awake()
	{
		gameObject.AddComponent<AdMediation>();
		instance = this;
		DontDestroyOnLoad(transform.gameObject);

		GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder builder = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder();
		GooglePlayGames.PlayGamesPlatform.InitializeInstance(builder.Build());
		GooglePlayGames.PlayGamesPlatform.Activate();
		// The trailing true requests silent authentication. On failure it either falls back to the
		// interactive Social authenticate, if the dialog is allowed, or reports failure and sets
		// SignInPending so that enabling the dialog later retries.
		GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(signedIn =>
		{
			if (signedIn)
				OnUserAuthenticated(true);
			else if (SignInDialogAllowed)
				Social.localUser.Authenticate(OnUserAuthenticated);
			else
			{
				OnUserAuthenticated(false);
				SignInPending = true;
			}
		}, true);

		IAB.Init();
		validAppReceiptFound = true;
	}

	/// <summary>
	/// Flushes only when entering pause (true), not on resume.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
			Analytics.Flush();
	}

	private void OnApplicationQuit()
	{
		Analytics.Flush();
	}

	#endregion

	#region Product Requests

	private class ProductRequest
	{
		public System.DateTime timeout;
		public string[] productIds;
		public StoreProductHandler handler;
	}

	/// <summary>
	/// The head is the request in flight. ProductInfo answers and dequeues it, so at most one IAB
	/// products request is outstanding at a time.
	/// </summary>
	private static Queue<ProductRequest> productRequestQueue = new Queue<ProductRequest>();

	// Cache

	private static Dictionary<string, StoreProduct> cachedStoreProducts = new Dictionary<string, StoreProduct>();

	/// <summary>
	/// Get the cached product info for a product ID.  If not within the cache, or has expired, returns null.
	/// </summary>
	public static StoreProduct GetCachedProductInfo(string productId, System.DateTime validAtTime)
	{
		// If not in the cache, return
		if (!cachedStoreProducts.ContainsKey(productId))
			return null;

		// Check the expiry
		StoreProduct p = cachedStoreProducts[productId];
		// CompareTo below zero means validTil is earlier than validAtTime. An entry whose expiry
		// equals the query time still counts as valid.
		if (p.validTil.CompareTo(validAtTime) < 0)
			return null;
		// It's valid, return it

		return p;
	}

	/// <summary>
	/// All-or-nothing: a single missing or stale ID returns null, so the caller re-requests the
	/// whole set. An empty ID array yields an empty dictionary, which counts as a hit.
	/// </summary>
	private static Dictionary<string, StoreProduct> GetCachedProductInfos(string[] product_ids)
	{
		Dictionary<string, StoreProduct> found = new Dictionary<string, StoreProduct>(product_ids.Length);
		System.DateTime validAtTime = System.DateTime.UtcNow;

		// Verify that *all* of the product infos are in the cache
		foreach (string productId in product_ids)
		{
			// If not in the cache, return
			if (!cachedStoreProducts.ContainsKey(productId))
				return null;

			// Check the expiry
			StoreProduct p = cachedStoreProducts[productId];
			if (p.validTil.CompareTo(validAtTime) < 0)
				return null;
			// It's valid, save it

			found[productId] = p;
		}
		return found;
	}


	/// <summary>
	/// Handles the reply to the head request's IAB query and is ignored when the queue is empty,
	/// e.g. after a timeout flush. Every returned product is cached and handed to the head's
	/// handler. IDs the store didn't return are simply absent from the table.
	/// </summary>
	public void ProductInfo(string productsString)
	{
		if (productRequestQueue.Count == 0)
			return;

		// Parse the product string
		var products = Json.Deserialize(productsString) as List<object>;
		// Expects a JSON array of objects. Any other payload leaves products null, throws here and
		// leaves the head request queued.
		var table = new Dictionary<string, StoreProduct>(products.Count);

		// Calculate cache validity
		System.DateTime validTime = System.DateTime.UtcNow.AddMinutes(15);

		for (int i = 0; i < products.Count; i++)
		{
			Dictionary<string, object> product = products[i] as Dictionary<string, object>;

			StoreProduct p = new StoreProduct();
			p.productIdentifier = product["productId"] as string;
			p.localizedTitle = product["title"] as string;
			p.localizedDescription = product["description"] as string;
			p.price = product["price"] as string;
			p.priceCurrencyCode = product["price_currency_code"] as string;
			// Convert.ToInt64 accepts whichever numeric type the JSON parser produced.
			p.priceAmountMicros = System.Convert.ToInt64(product["price_amount_micros"]);
            p.validTil = validTime;

			table[p.productIdentifier] = p;
			cachedStoreProducts[p.productIdentifier] = p;
		}

		// Dequeued only after the table is built and cached, so the head stays in flight until its
		// reply has been fully processed.
		ProductRequest request = productRequestQueue.Dequeue();
		request.handler(table);

		// Issue any further product requests
		if (productRequestQueue.Count > 0)
			IssueNextProductRequest();
	}

	/// <summary>
	/// Serves the head from cache when possible, recursing through consecutive cache hits. The
	/// first miss sends IAB.ProductsRequest and waits for ProductInfo.
	/// </summary>
	private static void IssueNextProductRequest()
	{
		ProductRequest request = productRequestQueue.Peek();

		Dictionary<string, StoreProduct> found = GetCachedProductInfos(request.productIds);
		if (found != null)
		{
			// The handler runs before Dequeue. A handler that calls GetStoreProducts therefore
			// sees a non-empty queue and only enqueues; the check below then issues that new
			// request.
			request.handler(found);
			productRequestQueue.Dequeue();
			if (productRequestQueue.Count > 0)
				IssueNextProductRequest();
		}
		else
			IAB.ProductsRequest(request.productIds);
	}

	/// <summary>
	/// If the head has waited at least a minute, every queued request is answered with an empty
	/// dictionary before the new one is queued. Example: a request queued at time t with no reply,
	/// then a call at t+65s, flushes it; the new request becomes the head and is issued.
	/// </summary>
	public static void GetStoreProducts(string[] product_ids, StoreProductHandler handler)
	{
		// First do maintenance on the queue, by optionally flushing any old requests which never returned
		if (productRequestQueue.Count > 0 &&
		    productRequestQueue.Peek().timeout.CompareTo(System.DateTime.UtcNow) <= 0)
		{
			while (productRequestQueue.Count > 0)
			{
				ProductRequest request = productRequestQueue.Dequeue();
				request.handler(new Dictionary<string, StoreProduct>());
			}
		}

		// Queue request

		ProductRequest r = new ProductRequest();
		r.timeout = System.DateTime.UtcNow.AddMinutes(1);
		r.productIds = product_ids;
		r.handler = handler;
		productRequestQueue.Enqueue(r);
		// Only a request that lands in an empty queue is issued here. Otherwise it waits until the
		// requests ahead of it are answered.
		if (productRequestQueue.Count == 1)
		{
			// Since this was the first of what might be a series of requests, issue it!
			IssueNextProductRequest();
		}
	}

	#endregion

	#region Deferred Transaction Tracking

	public static bool IsAnyTransactionDeferred()
	{
		return deferredTransactions != null && deferredTransactions.Count > 0;
	}
	public static bool IsTransactionDeferred(string product)
	{
		return deferredTransactions != null && deferredTransactions.Contains(product);
	}

	/// <summary>
	/// The list is created lazily and reset to null when emptied, so null and empty both mean
	/// nothing deferred. Duplicate products are ignored.
	/// </summary>
	private static void AddDeferredTransaction(string product)
	{
		if (deferredTransactions == null)
			deferredTransactions = new List<string>(1);
		if (!deferredTransactions.Contains(product))
			deferredTransactions.Add(product);
	}
	private static void RemoveDeferredTransaction(string product)
	{
		if (deferredTransactions == null || !deferredTransactions.Contains(product))
			return;
		deferredTransactions.Remove(product);
		if (deferredTransactions.Count == 0)
			deferredTransactions = null;
	}

	#endregion

	#region Transaction Update

	public delegate void TransactionUpdateHandler(string productIdentifier, SKPaymentTransactionState state);

	public static event TransactionUpdateHandler TransactionUpdateEvent;

	// Normally for IOS
	[DllImport("__Internal")]
	private static extern bool IOS_Store_getReceiptURL(System.IntPtr buffer, uint maxBufferLength);

	public static void RequestProductPayment(string productStr)
	{
		IAB.RequestProductPayment(productStr);
	}


	/// <summary>
	/// Parses "productId,state[,transactionId]", where state is the integer value of
	/// SKPaymentTransactionState. For example, "gems,1,abc" is Purchased with transaction abc. Only
	/// Purchased and Restored read the third field, and int.Parse throws on a non-numeric state.
	/// </summary>
	public void TransactionUpdate(string transaction)
	{
		var items = transaction.Split(',');
		string productIdentifier = items [0];
		SKPaymentTransactionState state = (SKPaymentTransactionState)(int.Parse(items [1]));
		string transactionIdentifier = null;
		if (state == SKPaymentTransactionState.Purchased || state == SKPaymentTransactionState.Restored)
			transactionIdentifier = items [2];

		if (state == SKPaymentTransactionState.Purchased || state == SKPaymentTransactionState.Restored)
		{
			// A valid result goes through normal handling. An invalid one grants nothing, is
			// reported to listeners as Failed and is logged as Purchased_Invalid or
			// Restored_Invalid.
			ValidatePurchase (productIdentifier, state == SKPaymentTransactionState.Purchased, valid => {
				if (valid)
					OnTransactionStateHandled (productIdentifier, state, transactionIdentifier);
				else
				{
					SendTransactionUpdateEvent (productIdentifier, SKPaymentTransactionState.Failed);
					string sEvent = (state == SKPaymentTransactionState.Purchased ? "Purchased" : "Restored");
					Analytics.IAPEvent (sEvent + "_Invalid", productIdentifier);
				}
			});
		}
		else
			OnTransactionStateHandled (productIdentifier, state, transactionIdentifier);
	}

	public static void SendTransactionUpdateEvent(string productIdentifier, SKPaymentTransactionState state)
	{
		if (TransactionUpdateEvent != null)
			TransactionUpdateEvent(productIdentifier, state);
	}

	/// <summary>
	/// Purchased grants one consumable unit or the non-consumable, and Restored always grants as
	/// non-consumable. Purchased, Restored and Failed clear any deferred entry, while Deferred adds
	/// one. Listeners hear every state, but Purchasing is not sent to analytics.
	/// </summary>
	private static void OnTransactionStateHandled(string productIdentifier, SKPaymentTransactionState state, string transactionIdentifier)
	{
		// Respond to transaction state
		if (state == SKPaymentTransactionState.Purchased)
		{
			if (GameData.IsConsumable(productIdentifier))
				GameData.ApplyConsumable(productIdentifier, 1);
			else
				GameData.ApplyNonConsumable(productIdentifier);
			RemoveDeferredTransaction(productIdentifier);
		}
		else if (state == SKPaymentTransactionState.Restored)
		{
			GameData.ApplyNonConsumable(productIdentifier);
			RemoveDeferredTransaction(productIdentifier);
		}
		else if (state == SKPaymentTransactionState.Failed)
		{
			RemoveDeferredTransaction(productIdentifier);
		}
		else if (state == SKPaymentTransactionState.Deferred)
		{
			AddDeferredTransaction(productIdentifier);
		}

		SendTransactionUpdateEvent(productIdentifier, state);

		// Log IAP events
		if (state != SKPaymentTransactionState.Purchasing)
			Analytics.IAPEvent(state.ToString(), productIdentifier);
	}

	private static void ValidatePurchase(string productIdentifier, bool report, OperationResultHandler resultHandler)
	{
		resultHandler(true);
	}

	#endregion

	#region Application Receipt

	/// <summary>
	/// The native call writes into a 256-byte unmanaged buffer. The path is read only when the call
	/// returns true, and the buffer is freed either way.
	/// </summary>
	public static string GetAppStoreReceiptPath()
	{
		string receiptPath = null;
		System.IntPtr buffer = Marshal.AllocHGlobal(256);
		if (IOS_Store_getReceiptURL(buffer, 256))
			receiptPath = Marshal.PtrToStringAuto(buffer);
		Marshal.FreeHGlobal(buffer);
		return receiptPath;
	}

	private static bool IsValidPurchase(IAP.AppReceipt appReceipt, string productIdentifier)
	{
		if (appReceipt == null)
			return false;
		foreach (var ip in appReceipt.in_app)
		{
			if (ip.product_id.Equals(productIdentifier))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Returns whether we've found a valid app receipt previously.
	/// </summary>
	public static bool validAppReceiptFound { get; private set; }

	public delegate void AppReceiptHandler(IAP.AppReceipt appReceipt);
	private static bool appReceiptRefreshEnabled = false;
	private static event AppReceiptHandler onReceiptRefreshed;		// Invoked when the receipt refreshing is enabled

	/// <summary>
	/// All queued handlers share the same outcome: "true" loads the receipt file, and anything else
	/// passes null.
	/// </summary>
	private void OnReceiptRefreshed(string result)
	{
		// This should never occur, but...
		if (onReceiptRefreshed == null)
			return;

		// The event is detached before invoking, so a handler that re-registers through
		// RefreshReceipt joins the next round instead of this one.
		AppReceiptHandler handler = onReceiptRefreshed;
		onReceiptRefreshed = null;

		bool refreshed = result.Equals("true");
		if (refreshed)
			LoadAppReceipt(handler);
		else
			handler(null);
	}

	/// <summary>
	/// Takes effect once. Handlers queued while refresh was disabled are answered immediately
	/// through OnReceiptRefreshed with "false", i.e. with null.
	/// </summary>
	public static void EnableAppReceiptRefresh()
	{
		if (appReceiptRefreshEnabled)
			return;

		appReceiptRefreshEnabled = true;

		// Issue a receipt refresh immediately, if there is a handler waiting on it
		if (onReceiptRefreshed == null)
			return;

		Debug.Log("#### Refreshing App Receipt");
		instance.OnReceiptRefreshed("false");
	}

	// If not already in process of refreshing the app receipt, and this refresh hasn't been disabled, trigger one
	public static void RefreshReceipt(AppReceiptHandler handler)
	{
		// Always add to the refresh list
		onReceiptRefreshed += handler;

		// If refresh isn't enabled, return now
		if (!appReceiptRefreshEnabled)
			return;

		// When enabled, the handler stays subscribed and is also called at once with null, so the
		// next OnReceiptRefreshed calls it again.
		Debug.Log("#### Refreshing App Receipt");
		handler(null);
	}

	/// <summary>
	/// The handler receives the parsed receipt, and validAppReceiptFound becomes true, only when a
	/// path exists and LoadReceiptFile returns non-null. Otherwise the handler receives null.
	/// </summary>
	public static void LoadAppReceipt(AppReceiptHandler handler)
	{
		string receiptPath = Global.GetAppStoreReceiptPath();
		if (receiptPath != null)
		{
			IAP.AppReceipt appReceipt = IAP.LoadReceiptFile(receiptPath);
			if (appReceipt != null)
			{
				validAppReceiptFound = true;
				handler(appReceipt);
				return;
			}
		}
		handler(null);
	}

	private static void ApplyNonConsumablePurchases(IAP.AppReceipt appReceipt)
	{
		if (appReceipt == null || appReceipt.in_app == null)
			return;
		foreach (var ip in appReceipt.in_app)
			GameData.ApplyNonConsumable(ip.product_id);
	}

	/// <summary>
	/// Restore System-managed transactions.
	/// </summary>
	public static void RestorePurchases(OperationResultHandler resultHandler)
	{
		resultHandler(true);
	}

	#endregion

	public delegate void OperationResultHandler(bool result);
	public delegate void StoreProductHandler(Dictionary<string, StoreProduct> products);
	private static List<string> deferredTransactions;

	/// <summary>
	/// Consumables are credited one unit and then consumed with the token so they can be bought
	/// again. Non-consumables are granted without using the token.
	/// </summary>
	public static void ApplyPurchase(string productId, string purchaseToken)
	{
		if (GameData.IsConsumable(productId))
		{
			GameData.ApplyConsumable(productId, 1);
			IAB.ConsumePurchase(purchaseToken);
		}
		else
			GameData.ApplyNonConsumable(productId);
	}

	/// <summary>
	/// Expects a JSON object with productId, purchaseToken and purchaseState. Purchases in any
	/// non-zero state are ignored.
	/// </summary>
	public void PurchaseInfo(string jsonObject)
	{
		// Get the info
		var toutputObj = Json.Deserialize(jsonObject) as Dictionary<string, object>;
		string productId = toutputObj["productId"] as string;
		string purchaseToken = toutputObj["purchaseToken"] as string;
		int purchaseState = System.Convert.ToInt32(toutputObj["purchaseState"]);

		if (purchaseState == 0)	// 0 = "Purchased"
			ApplyPurchase(productId, purchaseToken);
	}

	public void OnActivityResult(string jsonObject)
	{
		IAB.OnActivityResult(jsonObject);
	}
}
