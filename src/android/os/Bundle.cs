/*
 * Thin JNI wrapper around an android.os.Bundle Java object. It exposes typed getters, converts
 * string arrays to and from java.util.ArrayList and round-trips through a Parcel using the static
 * CREATOR. It also reads a RESPONSE_CODE entry leniently.
 */
using UnityEngine;
namespace android.os
{
	public class Bundle
	{
		public AndroidJavaObject jo;
		public Bundle()
		{
			jo = new AndroidJavaObject("android.os.Bundle");
		}
		public Bundle(AndroidJavaObject obj)
		{
			jo = obj;
		}
		public bool containsKey(string key)
		{
			return jo.Call<bool>("containsKey", key);
		}
		public void putStringArrayList(string key, string[] value)
		{
			// The list is pre-sized to the array length, and the boolean result of each add is
			// discarded.
			AndroidJavaObject list = new AndroidJavaObject("java.util.ArrayList", value.Length);
			foreach (string item in value)
				list.Call<bool>("add", item);

			jo.Call("putStringArrayList", key, list);
		}
		public AndroidJavaObject get(string key)
		{
			return jo.Call<AndroidJavaObject>("get", key);
		}
		public AndroidJavaObject getParcelable(string key)
		{
			return jo.Call<AndroidJavaObject>("getParcelable", key);
		}
		public int getInt(string key)
		{
			return jo.Call<int>("getInt", key);
		}
		public string getString(string key)
		{
			return jo.Call<string>("getString", key);
		}
		public string[] getStringArrayList(string key)
		{
			AndroidJavaObject list = jo.Call<AndroidJavaObject>("getStringArrayList", key);
			// A missing key (null list) yields an empty array rather than null.
			if (list == null)
				return new string[0];
			var size = list.Call<int>("size");
			var arr = new string[size];
			for (var i = 0; i < size; i++)
				arr [i] = list.Call<string>("get", i);
			return arr;
		}

		public void writeToParcel(Parcel parcel, int flags)
		{
			jo.Call("writeToParcel", parcel.jo, flags);
		}
		public static Bundle createFromParcel(Parcel source)
		{
			AndroidJavaClass jc = new AndroidJavaClass("android.os.Bundle");
			AndroidJavaObject o = jc.GetStatic<AndroidJavaObject>("CREATOR");
			return new Bundle(o.Call<AndroidJavaObject>("createFromParcel", source.jo));
		}
		/// <summary>
		/// Both an exception and an absent or null-pointer value are treated as 0. Otherwise the
		/// boxed Java Integer is unwrapped through intValue.
		/// </summary>
		public int getResponseCode()
		{
			AndroidJavaObject codeObject;

			try
			{
				codeObject = get("RESPONSE_CODE");
			}
			catch
			{
				Debug.Log("Exception getting bundle response code, assuming OK");
				return 0;  // OK
			}

			if (codeObject == null || codeObject.GetRawObject() == System.IntPtr.Zero)
			{
				Debug.Log("Bundle with null response code, assuming OK (known issue)");
				return 0;  // OK
			}

			return codeObject.Call<int>("intValue");
		}
	}
}
