// Stand-in for the Java classes of the device that the game makes and calls by name through the Android/Java bridge
// (java.lang, java.util, java.io, android.os, android.widget and the ad SDK's bridge), and for the device's UI thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Threading;
using UnityEngine;

namespace StandIns.Java
{
	/// <summary>The Java class name under which the bridge finds a class.</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	internal sealed class JavaClassAttribute : Attribute
	{
		public readonly string name;
		public JavaClassAttribute(string name) { this.name = name; }
	}

	/// <summary>
	/// The device's UI thread, apart from the game's main thread: service connections, activity results and
	/// runOnUiThread work run here in the order they were posted.
	/// </summary>
	public static class UiThread
	{
		static readonly Queue<Action> queue = new Queue<Action>();
		static bool busy;

		static UiThread()
		{
			new Thread(Run) { IsBackground = true, Name = "Android UI thread" }.Start();
		}

		public static void Post(Action work)
		{
			lock (queue)
			{
				queue.Enqueue(work);
				Monitor.PulseAll(queue);
			}
		}

		/// <summary>Waits until all the work posted so far is done; false if it took longer than the timeout.</summary>
		public static bool WaitIdle(int millisecondsTimeout = 5000)
		{
			var deadline = DateTime.UtcNow.AddMilliseconds(millisecondsTimeout);
			lock (queue)
			{
				while (busy || queue.Count > 0)
				{
					var left = deadline - DateTime.UtcNow;
					if (left <= TimeSpan.Zero)
						return false;
					Monitor.Wait(queue, left);
				}
			}
			return true;
		}

		static void Run()
		{
			while (true)
			{
				Action work;
				lock (queue)
				{
					busy = false;
					Monitor.PulseAll(queue);
					while (queue.Count == 0)
						Monitor.Wait(queue);
					work = queue.Dequeue();
					busy = true;
				}
				try
				{
					work();
				}
				catch (Exception e)
				{
					Host.Log("Uncaught exception on the Android UI thread: " + e);
				}
			}
		}
	}

	[JavaClass("java.lang.Integer")]
	public class Integer
	{
		readonly int value;
		public Integer(int value) { this.value = value; }
		public int intValue() { return value; }
		internal static object Box(object v) { return v is int i ? new Integer(i) : v; }
	}

	[JavaClass("java.util.ArrayList")]
	public class ArrayList
	{
		internal readonly List<object> items;
		public ArrayList() { items = new List<object>(); }
		public ArrayList(int capacity) { items = new List<object>(capacity); }
		public bool add(object item) { items.Add(item); return true; }
		public object get(int index) { return items[index]; }
		public int size() { return items.Count; }
		public bool isEmpty() { return items.Count == 0; }
	}

	[JavaClass("java.io.File")]
	public class File
	{
		internal readonly string path;
		public File(string path) { this.path = path; }
		public string getAbsolutePath() { return Path.GetFullPath(path); }
	}

	[JavaClass("android.os.Bundle")]
	public class Bundle
	{
		public static readonly Creator CREATOR = new Creator();
		internal readonly Dictionary<string, object> map = new Dictionary<string, object>();

		public bool containsKey(string key) { return map.ContainsKey(key); }
		public object get(string key) { return Integer.Box(Value(key)); }
		public string getString(string key) { return Value(key) as string; }
		public ArrayList getStringArrayList(string key) { return Value(key) as ArrayList; }
		public object getParcelable(string key) { return Value(key); }
		public void putInt(string key, int value) { map[key] = value; }
		public void putString(string key, string value) { map[key] = value; }
		public void putStringArrayList(string key, ArrayList value) { map[key] = value; }
		public void putParcelable(string key, object value) { map[key] = value; }

		/// <summary>Writes a copy, as flattening to a parcel does: later changes to this bundle do not travel.</summary>
		public void writeToParcel(Parcel dest, int flags)
		{
			var copy = new Bundle();
			foreach (var kv in map)
			{
				var list = kv.Value as ArrayList;
				copy.map[kv.Key] = list == null ? kv.Value : Copy(list);
			}
			dest.Write(copy);
		}

		static ArrayList Copy(ArrayList list)
		{
			var copy = new ArrayList(list.size());
			copy.items.AddRange(list.items);
			return copy;
		}

		object Value(string key) { return map.TryGetValue(key, out object v) ? v : null; }

		public class Creator
		{
			public Bundle createFromParcel(Parcel source) { return (Bundle)source.Read(); }
		}
	}

	/// <summary>Values written and read back in order; reading past the end gives 0 or null.</summary>
	[JavaClass("android.os.Parcel")]
	public class Parcel
	{
		readonly List<object> values = new List<object>();
		int position;

		public static Parcel obtain() { return new Parcel(); }
		public void recycle() { values.Clear(); position = 0; }
		public void writeInterfaceToken(string interfaceName) { Write(interfaceName); }
		public void writeNoException() { Write(0); }
		public void writeInt(int value) { Write(value); }
		public void writeLong(long value) { Write(value); }
		public void writeString(string value) { Write(value); }
		public void writeStrongBinder(object binder) { Write(binder); }
		public int readInt() { return (int)(Read() ?? 0); }
		public long readLong() { return (long)(Read() ?? 0L); }
		public string readString() { return (string)Read(); }
		public object readStrongBinder() { return Read(); }

		public void enforceInterface(string interfaceName)
		{
			string token = readString();
			if (token != interfaceName)
				throw new SecurityException("Binder invocation to an incorrect interface: " + token + " instead of " + interfaceName);
		}

		public void readException()
		{
			int code = readInt();
			if (code != 0)
				throw new InvalidOperationException("Remote exception " + code + ": " + readString());
		}

		internal void Write(object value) { values.Add(value); }
		internal object Read() { return position < values.Count ? values[position++] : null; }
	}

	/// <summary>A local binder: answers the interface query itself and hands other calls to onTransact.</summary>
	[JavaClass("android.os.Binder")]
	public class Binder
	{
		public const int INTERFACE_TRANSACTION = 0x5f4e5446;
		public const int FLAG_ONEWAY = 1;
		readonly string descriptor;

		public Binder() { }
		protected Binder(string descriptor) { this.descriptor = descriptor; }

		public bool transact(int code, Parcel data, Parcel reply, int flags)
		{
			if (code != INTERFACE_TRANSACTION)
				return onTransact(code, data, reply, flags);
			if (reply != null)
				reply.writeString(descriptor);
			return true;
		}

		protected virtual bool onTransact(int code, Parcel data, Parcel reply, int flags) { return false; }
	}

	[JavaClass("android.os.Build$VERSION")]
	public static class BuildVersion
	{
		/// <summary>The device's API level.</summary>
		public static int SDK_INT = 23;
	}

	/// <summary>External storage is the folder in the setting EXTERNAL_STORAGE (else "sdcard" in the temp folder); mounted when it exists.</summary>
	[JavaClass("android.os.Environment")]
	public static class AndroidEnvironment
	{
		public const string MEDIA_MOUNTED = "mounted";
		public const string MEDIA_REMOVED = "removed";

		public static File getExternalStorageDirectory()
		{
			string dir = System.Environment.GetEnvironmentVariable("EXTERNAL_STORAGE");
			return new File(string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "sdcard") : dir);
		}

		public static string getExternalStorageState()
		{
			return Directory.Exists(getExternalStorageDirectory().path) ? MEDIA_MOUNTED : MEDIA_REMOVED;
		}
	}

	/// <summary>Shows its text by printing it.</summary>
	[JavaClass("android.widget.Toast")]
	public class Toast
	{
		readonly string text;
		Toast(string text) { this.text = text; }
		public static Toast makeText(object context, string text, int duration) { return new Toast(text); }
		public void show() { Host.Log("Toast: " + text); }
	}

	/// <summary>The ad mediation SDK's bridge: keeps the keys it is given (no ad network is reached).</summary>
	[JavaClass("com.supersonic.unity.androidbridge.AndroidBridge")]
	public class AdBridge
	{
		static readonly AdBridge instance = new AdBridge();
		public string appLovinSdkKey, chartboostAppId, chartboostAppSignature;

		AdBridge() { }
		public static AdBridge getInstance() { return instance; }
		public void setAppLovinSDKKey(string key) { appLovinSdkKey = key; }
		public void setChartboostAppId(string appId) { chartboostAppId = appId; }
		public void setChartboostAppSignature(string appSignature) { chartboostAppSignature = appSignature; }
	}
}
