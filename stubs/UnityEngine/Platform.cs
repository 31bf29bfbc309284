// Stand-in for Unity's platform services: PlayerPrefs (in memory), Application, Resources (text assets
// read from Resources/*.txt beside the game, other assets from what the host registered), Debug, and the
// script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> values = new Dictionary<string, int>();
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out int v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteAll() { values.Clear(); }
	}

	public static class Application
	{
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string bundleIdentifier { get { return "com.game.downhill"; } }
		/// <summary>This host cannot check that the build is genuine, so it is never confirmed genuine.</summary>
		public static bool genuineCheckAvailable { get { return false; } }
		public static bool genuine { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Only logs the URL; Unity opens it in a browser.
		/// </summary>
		public static void OpenURL(string url) { Host.Log("open URL " + url); }

		public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
		/// <summary>The device has no advertising id here: the callback gets an empty one.</summary>
		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
		{
			callback("", false, "no advertising id");
			return true;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			if (Host.resources.TryGetValue(path, out var asset) && asset is T t)
				return t;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && File.Exists(file))
				return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			return null;
		}
		public static T[] LoadAll<T>(string path) where T : Object
		{
			// Finds host-registered assets only, never the text files Load reads from disk.
			return Host.resources.Where(r => r.Key.StartsWith(path + "/") && r.Value is T).Select(r => (T)r.Value).ToArray();
		}
	}

	public static class Debug
	{
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	/// <summary>
	/// Tooltip and header text are dropped; Unity keeps them in public tooltip and header fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		/// <summary>
		/// Takes one type only; Unity also accepts two or three.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
