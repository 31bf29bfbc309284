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
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static T Get<T>(string key, T defaultValue) { return values.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		public static void Save() { }
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Path.GetTempPath(), "game-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isMobilePlatform { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string bundleIdentifier { get { return "com.game.downhill"; } }
		public static string version { get { return "1.0"; } }
		public static bool genuine { get { return true; } }
		/// <summary>This host cannot check that the build is genuine.</summary>
		public static bool genuineCheckAvailable { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static void OpenURL(string url) { Host.Log("open URL " + url); }
		public static void Quit() { Host.Quit(); }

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
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load<Object>(path); }
		public static Object Load(string path, Type systemTypeInstance) { return Load<Object>(path); }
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
			return Host.resources.Where(r => r.Key.StartsWith(path + "/") && r.Value is T).Select(r => (T)r.Value).ToArray();
		}
		public static void UnloadUnusedAssets() { }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { }
		public static void Log(object message, Object context) { }
		public static void LogFormat(string format, params object[] args) { }
		public static void LogWarning(object message) { }
		public static void LogWarning(object message, Object context) { }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message, Object context) { Console.Error.WriteLine(message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
}
