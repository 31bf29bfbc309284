// Stand-in for the Play Store app's services on the device: in-app billing (API 3: products from a catalogue that
// the player sets, nothing owned, every payment declined) and licensing (every check is refused).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace StandIns.Java
{
	/// <summary>
	/// The billing service's answers. The bound service asks Current at each call; the answers are virtual so that
	/// another Current may answer otherwise.
	/// </summary>
	public class PlayBilling
	{
		public const string PACKAGE = "com.android.vending";
		public const string DESCRIPTOR = "com.android.vending.billing.IInAppBillingService";
		public const int RESULT_OK = 0, RESULT_BILLING_UNAVAILABLE = 3, RESULT_ITEM_UNAVAILABLE = 4;
		public const int RESULT_DEVELOPER_ERROR = 5, RESULT_ERROR = 6, RESULT_ITEM_NOT_OWNED = 8;

		public static PlayBilling Current = new PlayBilling();
		internal static readonly Binder binder = new Service();
		const string CURRENCY = "USD";
		static readonly Dictionary<string, string> catalogue = new Dictionary<string, string>();

		/// <summary>The products on sale: id to displayed price in US dollars (e.g. "$1.99").</summary>
		public static void SetCatalogue(IDictionary<string, string> productIdToPrice)
		{
			lock (catalogue)
			{
				catalogue.Clear();
				foreach (var kv in productIdToPrice)
					catalogue[kv.Key] = kv.Value;
			}
		}

		static bool TryGetPrice(string productId, out string price)
		{
			lock (catalogue)
				return catalogue.TryGetValue(productId ?? "", out price);
		}

		public virtual int isBillingSupported(int apiVersion, string packageName, string type)
		{
			return apiVersion >= 3 && (type == "inapp" || type == "subs") ? RESULT_OK : RESULT_BILLING_UNAVAILABLE;
		}

		public virtual Bundle getSkuDetails(int apiVersion, string packageName, string type, Bundle skusBundle)
		{
			var result = new Bundle();
			var ids = skusBundle == null ? null : skusBundle.getStringArrayList("ITEM_ID_LIST");
			if (ids == null)
			{
				result.putInt("RESPONSE_CODE", RESULT_DEVELOPER_ERROR);
				return result;
			}
			var details = new ArrayList();
			foreach (string id in ids.items)
			{
				// The title is the product id, the description is empty and the currency is always
				// USD, whereas the Play service gives the titles and descriptions set for the
				// app's products and prices in the player's currency.
				if (TryGetPrice(id, out string price))
					details.add(JsonSerializer.Serialize(new Dictionary<string, object>
					{
						["productId"] = id, ["type"] = type, ["price"] = price, ["price_amount_micros"] = Micros(price),
						["price_currency_code"] = CURRENCY, ["title"] = id, ["description"] = ""
					}));
			}
			result.putInt("RESPONSE_CODE", RESULT_OK);
			result.putStringArrayList("DETAILS_LIST", details);
			return result;
		}

		/// <summary>The amount in a displayed price, in millionths.</summary>
		static long Micros(string price)
		{
			string n = new string(price.Where(c => char.IsDigit(c) || c == '.' || c == ',').ToArray());
			n = n.Contains('.') ? n.Replace(",", "") : n.Replace(',', '.');
			return n.Length == 0 ? 0 : (long)(decimal.Parse(n, CultureInfo.InvariantCulture) * 1000000);
		}

		public virtual Bundle getBuyIntent(int apiVersion, string packageName, string sku, string type, string developerPayload)
		{
			var result = new Bundle();
			if (!TryGetPrice(sku, out string price))
			{
				result.putInt("RESPONSE_CODE", RESULT_ITEM_UNAVAILABLE);
				return result;
			}
			var intent = new Intent("com.android.vending.billing.PURCHASE").setPackage(PACKAGE).putExtra("packageName", packageName)
				.putExtra("sku", sku).putExtra("type", type).putExtra("developerPayload", developerPayload);
			result.putInt("RESPONSE_CODE", RESULT_OK);
			result.putParcelable("BUY_INTENT", new PendingIntent(intent, this));
			return result;
		}

		/// <summary>
		/// continuationToken is ignored and no INAPP_CONTINUATION_TOKEN is written, so a caller
		/// always gets a single page; the Play service pages a long list of owned items with that
		/// token.
		/// </summary>
		public virtual Bundle getPurchases(int apiVersion, string packageName, string type, string continuationToken)
		{
			var result = new Bundle();
			result.putInt("RESPONSE_CODE", RESULT_OK);
			result.putStringArrayList("INAPP_PURCHASE_ITEM_LIST", new ArrayList());
			result.putStringArrayList("INAPP_PURCHASE_DATA_LIST", new ArrayList());
			result.putStringArrayList("INAPP_DATA_SIGNATURE_LIST", new ArrayList());
			return result;
		}

		public virtual int consumePurchase(int apiVersion, string packageName, string purchaseToken)
		{
			return RESULT_ITEM_NOT_OWNED;
		}

		/// <summary>The purchase screen that a buy intent opens: returns the activity result code and its data.</summary>
		public virtual int Pay(Intent buyIntent, out Intent data)
		{
			Host.Log("Play Store: payment for " + buyIntent.getExtras().getString("sku") + " declined");
			data = new Intent().putExtra("RESPONSE_CODE", RESULT_ERROR);
			return Activity.RESULT_CANCELED;
		}

		/// <summary>The bound service: reads each call from its parcel and writes Current's answer to the reply.</summary>
		sealed class Service : Binder
		{
			public Service() : base(DESCRIPTOR) { }

			protected override bool onTransact(int code, Parcel data, Parcel reply, int flags)
			{
				if (code < 1 || code > 5)
					return false;
				data.enforceInterface(DESCRIPTOR);
				var store = Current;
				int apiVersion = data.readInt();
				string packageName = data.readString();
				reply.writeNoException();
				switch (code)
				{
					case 1:
						reply.writeInt(store.isBillingSupported(apiVersion, packageName, data.readString()));
						return true;
					case 2:
						string type = data.readString();
						return Write(reply, store.getSkuDetails(apiVersion, packageName, type, data.readInt() != 0 ? Bundle.CREATOR.createFromParcel(data) : null));
					case 3:
						return Write(reply, store.getBuyIntent(apiVersion, packageName, data.readString(), data.readString(), data.readString()));
					case 4:
						return Write(reply, store.getPurchases(apiVersion, packageName, data.readString(), data.readString()));
					default:
						reply.writeInt(store.consumePurchase(apiVersion, packageName, data.readString()));
						return true;
				}
			}

			static bool Write(Parcel reply, Bundle bundle)
			{
				reply.writeInt(bundle != null ? 1 : 0);
				if (bundle != null)
					bundle.writeToParcel(reply, 0);
				return true;
			}
		}
	}

	/// <summary>The licensing service: answers every check, later and one way, with NOT_LICENSED and no signed data.</summary>
	public class PlayLicensing : Binder
	{
		public const string DESCRIPTOR = "com.android.vending.licensing.ILicensingService";
		const string LISTENER = "com.android.vending.licensing.ILicenseResultListener";
		public const int NOT_LICENSED = 1;

		public PlayLicensing() : base(DESCRIPTOR) { }

		protected override bool onTransact(int code, Parcel data, Parcel reply, int flags)
		{
			if (code != 1)
				return false;
			data.enforceInterface(DESCRIPTOR);
			// The nonce and package name are read and dropped: the Play licensing service signs
			// response data that holds them, but here the listener gets null signed data and a
			// null signature.
			data.readLong();
			data.readString();
			object listener = data.readStrongBinder();
			UiThread.Post(() =>
			{
				var answer = Parcel.obtain();
				answer.writeInterfaceToken(LISTENER);
				answer.writeInt(NOT_LICENSED);
				answer.writeString(null);
				answer.writeString(null);
				JavaBridge.CallMethod(listener, "transact", 1, answer, null, FLAG_ONEWAY);
				answer.recycle();
			});
			return true;
		}
	}
}
