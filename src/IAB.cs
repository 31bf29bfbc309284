/*
 * Wraps the Android in-app billing service (API version 3) for Unity. Init binds to the Play Store
 * billing service, and once the binder arrives the nested InAppBillingService marshals each call
 * into Parcels and sends it through IBinder.transact. Product queries, purchase lookups and
 * consumption run on thread-pool workers that attach to the JNI, lock billingServiceConnection and
 * report back to the "Global" game object through UnitySendMessage. A purchase starts in
 * RequestProductPayment, which stores a random payload in detail and the product in
 * paymentRequestProduct, and ends in OnActivityResult, which matches the request code, verifies
 * the signature with AppKey and reports one of the Transaction* outcomes. Init must run before the
 * other calls, since they lock billingServiceConnection and read the fields it fills in.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using MiniJSON;
using UnityEngine;
using android.os;
using android.content;

public static class IAB
{
	/// <summary>
	/// Response codes the billing service returns in RESPONSE_CODE; OnActivityResult compares
	/// against the literals 1 and 0, which equal USER_CANCELED and OK here.
	/// </summary>
	public const int BILLING_RESPONSE_RESULT_OK = 0;
	public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;
	public const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3;
	public const int BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE = 4;
	public const int BILLING_RESPONSE_RESULT_DEVELOPER_ERROR = 5;
	public const int BILLING_RESPONSE_RESULT_ERROR = 6;
	public const int BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED = 7;
	public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;

	private const int BIND_AUTO_CREATE = 1;
	/// <summary>
	/// Sent as the first argument of every service call.
	/// </summary>
	private const int BILLING_API_VERSION = 3;

	/// <summary>
	/// Set by Init and reset to null by Deinit.
	/// </summary>
	static AndroidJavaClass unityPlayer = null;
	static AndroidJavaObject activity = null;
	static string packageName = null;
	static ServiceConnection billingServiceConnection = null;

	/// <summary>
	/// Assigned in the connection callbacks and in Deinit, and read by the workers and
	/// RequestProductPayment, all while holding the lock on billingServiceConnection; null means no
	/// usable connection.
	/// </summary>
	static InAppBillingService service = null;

	/// <summary>
	/// Random 8-byte payload of the latest purchase request, created by RequestProductPayment and
	/// consumed by CheckProductPayment.
	/// </summary>
	internal static byte[] detail = null;
	/// <summary>
	/// Zero while no purchase is pending; OnActivityResult ignores results whose request code
	/// differs from it.
	/// </summary>
	static int paymentRequestCode = 0;
	static string paymentRequestProduct = null;

	#region Wrapped API

	// Android service wrapper for AIDL interfaces.
	class InAppBillingService
	{
		/// <summary>
		/// Written as the interface token at the start of every request parcel, ahead of the
		/// arguments.
		/// </summary>
		const string DESCRIPTOR = "com.android.vending.billing.IInAppBillingService";

		/// <summary>
		/// Transaction codes select the remote method and must match the service interface's method
		/// order.
		/// </summary>
		const int TRANSACTION_isBillingSupported = 1;
		const int TRANSACTION_getSkuDetails = 2;
		const int TRANSACTION_getBuyIntent = 3;
		const int TRANSACTION_getPurchases = 4;
		const int TRANSACTION_consumePurchase = 5;

		IBinder mRemote;

		public InAppBillingService(IBinder remote)
		{
			mRemote = remote;
		}

		// Available since version 3:
		//   Provides billing support status for an in-app item type
		//   IN_APP for in-app SKU items or SUBS for subscription SKU items.
		//   in string(Type) type : Returns 0 if success and billing is available.
		//      BILLING_RESPONSE_RESULT_OK
		//      BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE
		//      BILLING_RESPONSE_RESULT_DEVELOPER_ERROR
		public int isBillingSupported(int apiVersion, string packageName, string type)
		{
			// Every wrapper follows the same steps: obtain two parcels, write the token and the
			// arguments in the order the remote side reads them, transact synchronously with flags
			// 0, let readException rethrow any remote exception, then read the result; the finally
			// block recycles both parcels even when transact throws.
			var _data = Parcel.obtain();
			var _reply = Parcel.obtain();
			int _result;
			try
			{
				_data.writeInterfaceToken(DESCRIPTOR);
				_data.writeInt(apiVersion);
				_data.writeString(packageName);
				_data.writeString(type);
				mRemote.transact(TRANSACTION_isBillingSupported, _data, _reply, 0);
				_reply.readException();
				_result = _reply.readInt();
			}
			finally
			{
				_reply.recycle();
				_data.recycle();
			}
			return _result;
		}

		// Available since version 3:
		//   Retrieve SKU product details for a given Billing SKU list.
		//   in int : Billing API version that the Third-party is using.
		//   in string : package name of the current app.
		//   in string : can take any of the following IN_APP or SUBS values.
		//   in Bundle : containing a StringArrayList of SKU strings.
		//   Returns Bundle with
		//     int RESPONSE_CODE
		//     StringArrayList DETAILS_LIST
		public Bundle getSkuDetails(int apiVersion, string packageName, string type, Bundle skusBundle)
		{
			var _data = Parcel.obtain();
			var _reply = Parcel.obtain();
			Bundle _result;
			try
			{
				_data.writeInterfaceToken(DESCRIPTOR);
				_data.writeInt(apiVersion);
				_data.writeString(packageName);
				_data.writeString(type);
				// A Bundle argument is preceded by a 1/0 marker telling the remote side whether a
				// Bundle follows.
				if ((skusBundle != null))
				{
					_data.writeInt(1);
					skusBundle.writeToParcel(_data, 0);
				}
				else
				{
					_data.writeInt(0);
				}
				mRemote.transact(TRANSACTION_getSkuDetails, _data, _reply, 0);
				_reply.readException();
				// A zero marker in the reply means the service sent no Bundle, so the caller
				// receives null.
				if ((0 != _reply.readInt()))
				{
					_result = Bundle.createFromParcel(_reply);
				}
				else
				{
					_result = null;
				}
			}
			finally
			{
				_reply.recycle();
				_data.recycle();
			}
			return _result;
		}

		// Available since version 3:
		//   Returns a pending intent to launch the purchase flow for an in-app item.
		//   in int : Billing API version that the Third-party is using.
		//   in string : package name of the current app.
		//   in string : product identifier of purchase
		//   in string : can take any of the following IN_APP or SUBS values.
		//   in string : extra data up to 360 characters, returned with purchase data in response
		//   Returns Bundle with
		//     int RESPONSE_CODE
		//     PendingIntent BUY_INTENT
		public Bundle getBuyIntent(int apiVersion, string packageName, string sku, string type, string developerPayload)
		{
			var _data = Parcel.obtain();
			var _reply = Parcel.obtain();
			Bundle _result;
			try
			{
				_data.writeInterfaceToken(DESCRIPTOR);
				_data.writeInt(apiVersion);
				_data.writeString(packageName);
				_data.writeString(sku);
				_data.writeString(type);
				_data.writeString(developerPayload);
				mRemote.transact(TRANSACTION_getBuyIntent, _data, _reply, 0);
				_reply.readException();
				if ((0 != _reply.readInt()))
				{
					_result = Bundle.createFromParcel(_reply);
				}
				else
				{
					_result = null;
				}
			}
			finally
			{
				_reply.recycle();
				_data.recycle();
			}
			return _result;
		}

		// Available since version 3:
		//   Returns the most recent purchases made by the user for each SKU, even if
		//   the purchase is expired, canceled, or consumed.
		//   in int : Billing API version that the Third-party is using.
		//   in string : package name of the current app.
		//   in string : can take any of the following IN_APP or SUBS values.
		//   in string : set to null or empty string on initial request, or to value of 'INAPP_CONTINUATION_TOKEN' from previous set of purchased items
		//   Returns Bundle with
		//     int RESPONSE_CODE
		//     StringArrayList INAPP_PURCHASE_ID_LIST
		//     StringArrayList INAPP_PURCHASE_ITEM_LIST
		//     StringArrayList INAPP_PURCHASE_DATA_LIST
		//     StringArrayList INAPP_DATA_SIGNATURE_LIST
		//     String INAPP_CONTINUATION_TOKEN
		public Bundle getPurchases(int apiVersion, string packageName, string type, string continuationToken)
		{
			var _data = Parcel.obtain();
			var _reply = Parcel.obtain();
			Bundle _result;
			try
			{
				_data.writeInterfaceToken(DESCRIPTOR);
				_data.writeInt(apiVersion);
				_data.writeString(packageName);
				_data.writeString(type);
				_data.writeString(continuationToken);
				mRemote.transact(TRANSACTION_getPurchases, _data, _reply, 0);
				_reply.readException();
				if ((0 != _reply.readInt()))
				{
					_result = Bundle.createFromParcel(_reply);
				}
				else
				{
					_result = null;
				}
			}
			finally
			{
				_reply.recycle();
				_data.recycle();
			}
			return _result;
		}

		// Available since version 3:
		//    Consume a purchase.
		//   in int : Billing API version that the Third-party is using.
		//   in string : package name of the current app.
		//   in string : purchaseToken token of purchase object
		//      BILLING_RESPONSE_RESULT_OK
		//      BILLING_RESPONSE_RESULT_DEVELOPER_ERROR
		//      BILLING_RESPONSE_RESULT_ERROR
		public int consumePurchase(int apiVersion, string packageName, string purchaseToken)
		{
			var _data = Parcel.obtain();
			var _reply = Parcel.obtain();
			int _result;
			try
			{
				_data.writeInterfaceToken(DESCRIPTOR);
				_data.writeInt(apiVersion);
				_data.writeString(packageName);
				_data.writeString(purchaseToken);
				mRemote.transact(TRANSACTION_consumePurchase, _data, _reply, 0);
				_reply.readException();
				_result = _reply.readInt();
			}
			finally
			{
				_reply.recycle();
				_data.recycle();
			}
			return _result;
		}
	}

	#endregion

	internal static void UnitySendMessage(string gameObjectName, string methodName, string message)
	{
		// Calls the static UnitySendMessage on the Java UnityPlayer class, so unityPlayer must
		// already be set by Init.
		unityPlayer.CallStatic("UnitySendMessage", new object[]{gameObjectName, methodName, message});
	}

	public static void Init()
	{
		Debug.Log("Starting in-app billing setup.");
		// GetPurchases is handed to the waiter, which onConnected releases after the support
		// check.
		Semaphore waiter = Global.CreateWaiter(() => GetPurchases());

		unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		packageName = activity.Call<string>("getPackageName");

		billingServiceConnection = new ServiceConnection();
		// Clearing service under the lock makes later workers take their no-service path instead
		// of calling a dead binder.
		billingServiceConnection.onDisconnected += () =>
		{
			lock (billingServiceConnection)
			{
				service = null;
			}
		};
		billingServiceConnection.onConnected += (binder) =>
		{
			lock (billingServiceConnection)
			{
				// Service connected, look at what is supported
				service = new InAppBillingService(binder);

				// The support result is only logged; service stays assigned even when billing is
				// unsupported.
				int isBillingSupportedResult = service.isBillingSupported(BILLING_API_VERSION, packageName, "inapp");
				bool isBillingSupported = (isBillingSupportedResult == BILLING_RESPONSE_RESULT_OK);
				Debug.Log("isBillingSupported: " + isBillingSupported);

				Global.ReleaseWaiter(waiter);
				waiter = null;
			}
		};

		// The bind intent is restricted with setPackage to the Play Store package so only that
		// app's service can match it.
		AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", new object[]{"com.android.vending.billing.InAppBillingService.BIND"});
		intent.Call<AndroidJavaObject>("setPackage", "com.android.vending");

		// Verify that the intent resolves to a valid service.
		AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
		AndroidJavaObject resolveInfos = null;
		// Any exception from queryIntentServices is swallowed, leaving resolveInfos null so the
		// unavailable branch runs.
		try
		{
			resolveInfos = packageManager.Call<AndroidJavaObject>("queryIntentServices", intent, 0);
		}
		catch
		{
		}

		// Binding is attempted only when at least one service matches; otherwise service stays
		// null, onConnected never runs and the waiter is not released by it.
		if ((resolveInfos != null) && !resolveInfos.Call<bool>("isEmpty"))
		{
			Debug.Log("Billing service available. Binding...");
			bool result = activity.Call<bool>("bindService", intent, billingServiceConnection, BIND_AUTO_CREATE);
			Debug.Log("bindService result: " + result);
		}
		else
		{
			Debug.Log("Billing service unavailable on device.");
		}
	}

	/// <summary>
	/// Binds to the licensing service and, on connect, asks it to check the license with a fresh
	/// random nonce; the result listener unbinds and disposes its token when verification is
	/// reported. It uses activity and packageName set by Init, and its local service shadows the
	/// static field.
	/// </summary>
	public static void CheckLicense()
	{
		ServiceConnection licensingServiceConnection = new ServiceConnection();
		LicensingService service = null;
		licensingServiceConnection.onDisconnected += () =>
		{
			service = null;
		};
		licensingServiceConnection.onConnected += (binder) =>
		{
			service = new LicensingService(binder);
			long nonce = 0L;
			var rnd = new byte[8];
			RandomNumberGenerator.Create().GetBytes(rnd);
			// Builds the 64-bit nonce big-endian from the 8 random bytes: bytes 01 02 00 00 00 00
			// 00 03 give 0x0102000000000003; a first byte of 0x80 or more makes it negative.
			for(int i = 0; i < 8; ++i) nonce = (nonce << 8) | rnd[i];
			LicenseResultListener resultListener = new LicenseResultListener();
			resultListener.onVerifyLicense += () =>
			{
				licensingServiceConnection.Unbind(activity);
				resultListener.token.Dispose();
				resultListener = null;
			};
			service.checkLicense(nonce, packageName, resultListener);
		};
		licensingServiceConnection.Bind(activity, "com.android.vending.licensing.ILicensingService", "com.android.vending");
	}

	public static void Deinit()
	{
		// Returns at once if Init never ran or Deinit already ran; after this the lock object is
		// null, so later worker calls would throw on lock.
		if(billingServiceConnection == null) return;
		lock(billingServiceConnection)
		{
			Debug.Log("Unbinding from billing service.");
			activity.Call("unbindService", billingServiceConnection);
			unityPlayer = null;
			activity = null;
			billingServiceConnection = null;
			service = null;
		}
	}

	// the IAB.ProductsRequest operation deadlocks on the service connection unless called from a worker thread

	internal static void ProductsRequestWorker(object product_ids_obj)
	{
		// Thread-pool threads are not attached to the JVM, so the worker attaches first and
		// detaches on each exit path.
		System.IntPtr env = UnityEngine.AndroidJNI.AttachCurrentThread();

		lock(billingServiceConnection)
		{
			if(service == null)
			{
				// An empty JSON array is still sent so the receiver always gets a ProductInfo
				// reply.
				UnitySendMessage("Global", "ProductInfo", "[]");
				UnityEngine.AndroidJNI.DetachCurrentThread();
				return;
			}

			StringBuilder sb = new StringBuilder("[");
			int n = 0;
			try
			{
				int i = 0;
				var product_ids = (string[])product_ids_obj;
				// Queries at most 20 IDs per getSkuDetails call: 45 IDs go as batches of 20, 20
				// and 5; with zero IDs the do-while still sends one empty query.
				do
				{
					string[] productList = new string[Mathf.Min(20, product_ids.Length - i)];
					System.Array.Copy(product_ids, i, productList, 0, productList.Length);
					i += productList.Length;

					Bundle skuQuery = new Bundle ();
					skuQuery.putStringArrayList ("ITEM_ID_LIST", productList);
					Bundle skuDetails = service.getSkuDetails (BILLING_API_VERSION, packageName, "inapp", skuQuery);

					int response = skuDetails.getResponseCode ();
					Debug.Log ("PRODUCT QUERY responseCode: " + response);

					if (response == BILLING_RESPONSE_RESULT_OK)
					{
						string[] details = skuDetails.getStringArrayList("DETAILS_LIST");
						foreach (var detail in details)
						{
							// n counts details across all batches, so commas only separate
							// entries: two details a and b give "[a,b]".
							if(n++ != 0) sb.Append(",");
							sb.Append(detail);
						}
					}
				}
				while(i < product_ids.Length);
			}
			catch (Exception ex)
			{
				// An exception stops the remaining batches, but the details gathered so far are
				// still closed with "]" and sent.
				Analytics.LogException(ex, false);
			}
			sb.Append("]");
			UnitySendMessage("Global", "ProductInfo", sb.ToString());
		}

		UnityEngine.AndroidJNI.DetachCurrentThread();
	}

	public static void ProductsRequest(string[] product_ids)
	{
		// IDs are lowercased with the invariant culture before the query.
		string[] lcPids = new string[product_ids.Length];
		for (int i = 0; i < product_ids.Length; ++i) {
			lcPids [i] = product_ids [i].ToLowerInvariant ();
		}
		ThreadPool.QueueUserWorkItem(ProductsRequestWorker, lcPids);
	}

	// the IAB.GetPurchases operation deadlocks on the service connection unless called from a worker thread

	internal static void GetPurchasesWorker(object state)
	{
		System.IntPtr env = UnityEngine.AndroidJNI.AttachCurrentThread();

		lock (billingServiceConnection) {
			if (service == null) {
				UnityEngine.AndroidJNI.DetachCurrentThread();
				return;
			}
			try {
				string continuation_token = null;
				// Pages through purchases: the first call sends a null token, and the loop repeats
				// while the service returns a non-empty INAPP_CONTINUATION_TOKEN, stopping early
				// on a non-OK response or missing lists.
				do {
					Bundle ownedItems = service.getPurchases (BILLING_API_VERSION, packageName, "inapp", continuation_token);
					int response = ownedItems.getResponseCode ();
					Debug.Log ("PURCHASES QUERY responseCode: " + response);

					if (response != BILLING_RESPONSE_RESULT_OK)
						break;

					if (!ownedItems.containsKey ("INAPP_PURCHASE_DATA_LIST") ||
						!ownedItems.containsKey ("INAPP_DATA_SIGNATURE_LIST")) {
						Debug.Log ("InAppBillingService.getPurchases BAD RESPONSE!");
						break;
					}
					string[] purchaseDataList = ownedItems.getStringArrayList ("INAPP_PURCHASE_DATA_LIST");
					string[] dataSignature = ownedItems.getStringArrayList ("INAPP_DATA_SIGNATURE_LIST");
					// Signature i is paired with purchase data i; only entries that AppKey.Verify
					// accepts are forwarded, each as its own PurchaseInfo message.
					for (int i = 0, n = purchaseDataList.Length; i != n; ++i) {
						Debug.Log ("PurchaseInfo SIG=\"" + dataSignature [i] + "\" DATA=" + purchaseDataList [i]);
						bool valid = AppKey.Verify (purchaseDataList [i], dataSignature [i]);
						Debug.Log ("PurchaseInfo: " + (valid ? "VALID " : "INVALID "));
						if (valid) {
							UnitySendMessage ("Global", "PurchaseInfo", purchaseDataList [i]);
						}
					}
					continuation_token = ownedItems.getString ("INAPP_CONTINUATION_TOKEN");
				} while((continuation_token != null) && (continuation_token.Length != 0));
			}
			catch (Exception ex)
			{
				Analytics.LogException(ex, false);
			}
		}

		UnityEngine.AndroidJNI.DetachCurrentThread();
	}

	public static void GetPurchases()
	{
		ThreadPool.QueueUserWorkItem(GetPurchasesWorker);
	}

	public static bool CheckProductPayment(string payload)
	{
		// Returns false when no request is pending; otherwise detail is cleared before comparing,
		// so a second check against the same request returns false.
		if(detail == null) return false;
		byte[] res1 = detail;
		byte[] res2 = System.Convert.FromBase64String(payload);
		detail = null;
		if(res2.Length != res1.Length) return false;
		// Besides equal length, only the first 8 bytes are compared, which covers all of the
		// 8-byte payload RequestProductPayment creates.
		for(int i = 0; i < 8; ++i) if (res2 [i] != res1 [i]) return false;
		return true;
	}

	public static void RequestProductPayment(string productStr)
	{
		// Runs on the caller's thread; failures are reported as a TransactionUpdate message of the
		// product followed by ",2".
		lock (billingServiceConnection) {
			if (service == null) {
				UnitySendMessage("Global", "TransactionUpdate", productStr + ",2");
				UnityEngine.AndroidJNI.DetachCurrentThread();
				return;
			}
			try {
				// Each request overwrites the previous payload, so only the latest purchase can
				// pass CheckProductPayment.
				detail = new byte[8];
				RandomNumberGenerator.Create().GetBytes(detail);
				string payload = System.Convert.ToBase64String(detail);
				Bundle buyIntentBundle = service.getBuyIntent (BILLING_API_VERSION, packageName, productStr, "inapp", payload);
				int response = buyIntentBundle.getResponseCode ();
				if (response == BILLING_RESPONSE_RESULT_OK) {
					// The request code and product are remembered so OnActivityResult can match
					// the result and name the product in the outcome events.
					paymentRequestCode = 1337;
					paymentRequestProduct = productStr;
					Debug.Log ("Launching buy intent for " + productStr + ". Request code: " + paymentRequestCode);
					AndroidJavaObject pendingIntent = buyIntentBundle.getParcelable ("BUY_INTENT");
					AndroidJavaObject intentSender = pendingIntent.Call<AndroidJavaObject>("getIntentSender");
					// Launches the purchase UI with no fill-in intent and zero flags; the result
					// arrives later through OnActivityResult.
					activity.Call ("startIntentSenderForResult", intentSender, paymentRequestCode, null, 0, 0, 0);
					Debug.Log ("### startIntentSenderForResult DONE ###");
					return;
				}
			} catch (Exception e)
			{
				Analytics.LogException(e, false);
			}
			// Reached when the response is not OK or an exception was thrown.
			Debug.Log("Launching buy intent FAILED");
			UnitySendMessage("Global", "TransactionUpdate", productStr + ",2");
		}
	}

	private static void TransactionCanceled()
	{
		// Each Transaction* helper reports its outcome to Global and Analytics, then resets the
		// pending request so later results with the same code are ignored.
		Global.SendTransactionUpdateEvent(paymentRequestProduct, Global.SKPaymentTransactionState.Canceled);
		Analytics.IAPEvent("Canceled", paymentRequestProduct);

		paymentRequestCode = 0;
		paymentRequestProduct = null;
	}

	private static void TransactionFail()
	{
		Global.SendTransactionUpdateEvent(paymentRequestProduct, Global.SKPaymentTransactionState.Failed);
		Analytics.IAPEvent("Failed", paymentRequestProduct);

		paymentRequestCode = 0;
		paymentRequestProduct = null;
	}

	private static void TransactionInvalid()
	{
		// Reports the same Failed state as TransactionFail but with a distinct analytics label.
		Global.SendTransactionUpdateEvent(paymentRequestProduct, Global.SKPaymentTransactionState.Failed);
		Analytics.IAPEvent("Purchased_Invalid", paymentRequestProduct);

		paymentRequestCode = 0;
		paymentRequestProduct = null;
	}

	private static void TransactionComplete()
	{
		Global.SendTransactionUpdateEvent(paymentRequestProduct, Global.SKPaymentTransactionState.Purchased);
		Analytics.IAPEvent("Purchased", paymentRequestProduct);

		paymentRequestCode = 0;
		paymentRequestProduct = null;
	}

	public static void OnActivityResult(string jsonObject)
	{
		Debug.Log("*** OnActivityResult: " + jsonObject);
		// Expects JSON with "request", "result" and an optional "data" object. Checks run in this
		// order: request mismatch is ignored, no data fails, a missing RESPONSE_CODE becomes -1
		// and fails, 1 cancels, any other nonzero code fails, missing purchase data or signature
		// fails, a bad signature is invalid, and otherwise the purchase completes.
		var jsonDict = Json.Deserialize(jsonObject) as Dictionary<string, object>;
		int request = System.Convert.ToInt32(jsonDict["request"]);
		int result_code = System.Convert.ToInt32(jsonDict["result"]);
		// With no purchase pending paymentRequestCode is 0, so only a result carrying request 0
		// would get past this check.
		if(request != paymentRequestCode)
		{
			return;
		}
		if(!jsonDict.ContainsKey("data"))
		{
			TransactionFail();
			return;
		}
		Dictionary<string, object> data = jsonDict["data"] as Dictionary<string, object>;
		int responseCode = -1;
		if(data.ContainsKey("RESPONSE_CODE")) responseCode = System.Convert.ToInt32(data["RESPONSE_CODE"]);
		if(responseCode == 1) // BILLING_RESPONSE_RESULT_USER_CANCELED
		{
			TransactionCanceled();
			return;
		}
		if(responseCode != 0) // BILLING_RESPONSE_RESULT_OK
		{
			TransactionFail();
			return;
		}
		if(!data.ContainsKey("INAPP_PURCHASE_DATA") || !data.ContainsKey("INAPP_DATA_SIGNATURE"))
		{
			TransactionFail();
			return;
		}
		string purchaseDataJson = data["INAPP_PURCHASE_DATA"] as string;
		string dataSignature = data["INAPP_DATA_SIGNATURE"] as string;
		if(!AppKey.Verify(purchaseDataJson, dataSignature))
		{
			Debug.Log("Purchase Verification Failed!");
			TransactionInvalid();
			return;
		}
		Debug.Log("Purchase Verification Success!");
		try
		{
			// PurchaseInfo runs before TransactionComplete, so if it throws the catch reports the
			// purchase as invalid instead.
			Global.instance.PurchaseInfo(purchaseDataJson);
			TransactionComplete();
			// Parses the original activity-result JSON again and reads its top-level "productId",
			// not the one inside the purchase data.
			Dictionary<string, object> explicitProdResult = Json.Deserialize(jsonObject) as Dictionary<string, object>;
			string productId   = explicitProdResult["productId"] as string;
			Global.GetStoreProducts(new string[]{productId}, (Dictionary<string, StoreProduct> products)=>{
				if (!products.ContainsKey(productId)){
					return;
				}
				StoreProduct prodData = products[productId];
				// Converts micros to a decimal price: 990000 becomes 0.99.
				decimal priceAmount  = ((decimal)prodData.priceAmountMicros)/(new decimal(1000000));
				Analytics.Transaction(prodData.productIdentifier, priceAmount, prodData.priceCurrencyCode, purchaseDataJson, dataSignature);
			});
		}
		catch (Exception e)
		{
			TransactionInvalid();
			Analytics.LogException(e, false);
		}
	}

	internal static void ConsumePurchaseWorker(object state)
	{
		// Attaches the thread-pool thread to the JVM for the binder call and detaches on both exit
		// paths.
		System.IntPtr env = UnityEngine.AndroidJNI.AttachCurrentThread();

		string token = (string)state;

		lock (billingServiceConnection) {
			if (service == null) {
				UnityEngine.AndroidJNI.DetachCurrentThread();
				return;
			}
			try {
				// The returned code is not inspected; only exceptions are logged.
				service.consumePurchase (BILLING_API_VERSION, packageName, token);
			} catch (Exception e) {
				Analytics.LogException (e, false);
			}
		}

		UnityEngine.AndroidJNI.DetachCurrentThread();
	}

	public static void ConsumePurchase(string purchaseToken)
	{
		// Queued on the thread pool like the other service calls, with the token as the worker's
		// state.
		ThreadPool.QueueUserWorkItem(ConsumePurchaseWorker, purchaseToken);
	}
}
