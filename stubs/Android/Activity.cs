// Stand-in for the Android app around the game: UnityPlayer and its activity (files folder, package manager,
// service binding, activities it starts), intents and the services installed on the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace StandIns.Java
{
	[JavaClass("com.unity3d.player.UnityPlayer")]
	public static class UnityPlayer
	{
		public static readonly Activity currentActivity = new Activity();

		/// <summary>Delivers to the named GameObject on the main thread at the next frame, from any thread.</summary>
		public static void UnitySendMessage(string gameObject, string methodName, string message)
		{
			Host.SendMessageNextFrame(gameObject, methodName, message);
		}
	}

	[JavaClass("com.unity3d.player.UnityPlayerActivity")]
	public class Activity
	{
		public const int RESULT_OK = -1;
		public const int RESULT_CANCELED = 0;
		readonly Dictionary<object, ServiceInfo> connections = new Dictionary<object, ServiceInfo>(ReferenceEqualityComparer.Instance);

		public string getPackageName()
		{
			return Application.bundleIdentifier;
		}

		/// <summary>The folder in the setting GAME_DATA_DIR, else one in the temp folder; made when missing.</summary>
		public File getFilesDir()
		{
			// On Android this is the app's private internal files folder, fixed by the system.
			// This stub reads an environment variable or builds a temp path, and creates the
			// folder itself.
			string dir = System.Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			if (string.IsNullOrEmpty(dir))
				dir = Path.Combine(Path.GetTempPath(), getPackageName(), "files");
			Directory.CreateDirectory(dir);
			return new File(dir);
		}

		public PackageManager getPackageManager() { return new PackageManager(); }

		public void runOnUiThread(AndroidJavaRunnable action) { UiThread.Post(() => action()); }

		/// <summary>Binds the service the intent names; the connection hears onServiceConnected later, on the UI thread.</summary>
		public bool bindService(Intent service, object conn, int flags)
		{
			var info = PackageManager.Resolve(service).FirstOrDefault();
			if (info == null)
				return false;
			lock (connections)
				connections[conn] = info;
			object binder = info.bind();
			UiThread.Post(() => JavaBridge.CallMethod(conn, "onServiceConnected", new ComponentName(info.packageName, info.name), binder));
			return true;
		}

		public void unbindService(object conn)
		{
			lock (connections)
			{
				if (!connections.Remove(conn))
					throw new ArgumentException("Service not registered: " + conn);
			}
		}

		/// <summary>
		/// This stub only logs the intent; Android would launch the matching activity, or throw
		/// ActivityNotFoundException when no activity handles it.
		/// </summary>
		public void startActivity(Intent intent) { Host.Log("Activity: start " + intent); }

		/// <summary>Opens the pending intent's screen; its result comes back through onActivityResult.</summary>
		public void startIntentSenderForResult(IntentSender intent, int requestCode, Intent fillInIntent, int flagsMask, int flagsValues, int extraFlags)
		{
			var pending = intent.pending;
			Host.Log("Activity: start for result " + pending.intent + ", request " + requestCode);
			UiThread.Post(() =>
			{
				// No purchase screen appears here: the store object settles the request at once on
				// the UI thread. Android instead shows the Play Store flow and answers once the
				// user finishes.
				int resultCode = pending.store.Pay(pending.intent, out Intent data);
				onActivityResult(requestCode, resultCode, data);
			});
		}

		/// <summary>The game's activity hands every result to Global.OnActivityResult as {"request", "result", "data": extras}.</summary>
		public void onActivityResult(int requestCode, int resultCode, Intent data)
		{
			var result = new Dictionary<string, object> { ["request"] = requestCode, ["result"] = resultCode };
			if (data != null)
				result["data"] = data.getExtras().map;
			UnityPlayer.UnitySendMessage("Global", "OnActivityResult", JsonSerializer.Serialize(result));
		}
	}

	[JavaClass("android.content.Intent")]
	public class Intent
	{
		readonly string action;
		string package;
		readonly List<string> categories = new List<string>();
		readonly Bundle extras = new Bundle();

		public Intent() { }
		public Intent(string action) { this.action = action; }
		public string getAction() { return action; }
		public string getPackage() { return package; }
		public Bundle getExtras() { return extras; }
		public Intent setPackage(string packageName) { package = packageName; return this; }
		public Intent addCategory(string category) { categories.Add(category); return this; }
		public Intent putExtra(string name, int value) { extras.putInt(name, value); return this; }
		public Intent putExtra(string name, string value) { extras.putString(name, value); return this; }

		public override string ToString()
		{
			var parts = new List<string>();
			if (action != null)
				parts.Add("act=" + action);
			if (categories.Count > 0)
				parts.Add("cat=[" + string.Join(",", categories) + "]");
			if (package != null)
				parts.Add("pkg=" + package);
			if (extras.map.Count > 0)
				parts.Add("(has extras)");
			return "Intent { " + string.Join(" ", parts) + " }";
		}
	}

	/// <summary>A Play Store purchase screen, to be opened by the app.</summary>
	[JavaClass("android.app.PendingIntent")]
	public class PendingIntent
	{
		internal readonly Intent intent;
		internal readonly PlayBilling store;
		internal PendingIntent(Intent intent, PlayBilling store) { this.intent = intent; this.store = store; }
		public IntentSender getIntentSender() { return new IntentSender(this); }
	}

	[JavaClass("android.content.IntentSender")]
	public class IntentSender
	{
		internal readonly PendingIntent pending;
		internal IntentSender(PendingIntent pending) { this.pending = pending; }
	}

	[JavaClass("android.content.ComponentName")]
	public class ComponentName
	{
		readonly string packageName, className;
		public ComponentName(string packageName, string className) { this.packageName = packageName; this.className = className; }
		public override string ToString() { return "ComponentInfo{" + packageName + "/" + className + "}"; }
	}

	/// <summary>A service installed on the device: the action it answers and the binder it hands out.</summary>
	public class ServiceInfo
	{
		public readonly string packageName, name, action;
		internal readonly Func<object> bind;
		internal ServiceInfo(string packageName, string name, string action, Func<object> bind)
		{
			this.packageName = packageName;
			this.name = name;
			this.action = action;
			this.bind = bind;
		}
	}

	public class ResolveInfo
	{
		public readonly ServiceInfo serviceInfo;
		internal ResolveInfo(ServiceInfo serviceInfo) { this.serviceInfo = serviceInfo; }
	}

	[JavaClass("android.content.pm.PackageManager")]
	public class PackageManager
	{
		/// <summary>
		/// Only these two services ever resolve in this stub; on a device the package manager lists
		/// whatever installed apps declare.
		/// </summary>
		static readonly ServiceInfo[] services =
		{
			new ServiceInfo(PlayBilling.PACKAGE, "com.android.vending.billing.InAppBillingService", "com.android.vending.billing.InAppBillingService.BIND", () => PlayBilling.binder),
			new ServiceInfo(PlayBilling.PACKAGE, "com.android.vending.licensing.LicensingService", PlayLicensing.DESCRIPTOR, () => new PlayLicensing()),
		};

		internal static IEnumerable<ServiceInfo> Resolve(Intent intent)
		{
			return services.Where(s => s.action == intent.getAction() && (intent.getPackage() == null || intent.getPackage() == s.packageName));
		}

		public ArrayList queryIntentServices(Intent intent, int flags)
		{
			var list = new ArrayList();
			foreach (var s in Resolve(intent))
				list.add(new ResolveInfo(s));
			return list;
		}
	}
}
