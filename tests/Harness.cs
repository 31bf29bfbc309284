using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test as a new launch of the app: every static field of the game, the stand-ins and the
/// player goes back to the value it had before the first launch, the save folder is a new one, and the
/// player registers its assets and scenes and plays through the splash.
/// </summary>
public static class Harness
{
	static List<(FieldInfo field, object value, object items)> snapshot;

	static IEnumerable<FieldInfo> StaticFields()
	{
		var assemblies = new[] { typeof(GameManager).Assembly, typeof(Host).Assembly, typeof(Program).Assembly };
		return assemblies.SelectMany(a => a.GetTypes())
			.Where(t => !t.IsGenericTypeDefinition && !t.Name.StartsWith("<"))
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsLiteral && !f.Name.StartsWith("<>"));
	}

	static object Items(object value)
	{
		if (value is Array a)
			return a.Clone();
		if (value is IDictionary d)
			return d.Keys.Cast<object>().Select(k => (object)new DictionaryEntry(k, d[k])).ToList();
		return value is IEnumerable e && !(value is string) && !(value is Array) ? e.Cast<object>().ToList() : null;
	}

	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void TakeSnapshot() { Fresh(); }

	/// <summary>Puts every static back as it was when the tests were loaded, and empties the host.</summary>
	public static void Clean()
	{
		Fresh();
		Host.Reset();
	}

	static void Fresh()
	{
		// Work the last launch left on the thread pool, queued or running, or on the device's UI thread ends before its statics go.
		Host.Settle();
		if (snapshot == null)
		{
			snapshot = StaticFields().Select(f => (f, f.GetValue(null), Items(f.GetValue(null)))).ToList();
			return;
		}
		foreach (var (field, value, items) in snapshot)
		{
			if (!field.IsInitOnly)
				field.SetValue(null, value);
			if (items is Array saved)
				Array.Copy(saved, (Array)value, saved.Length);
			if (items == null || value == null || items is Array)
				continue;
			value.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(value, null);
			foreach (var item in (List<object>)items)
			{
				if (value is IDictionary d)
					d[((DictionaryEntry)item).Key] = ((DictionaryEntry)item).Value;
				else
					(value.GetType().GetMethod("Add") ?? value.GetType().GetMethod("Enqueue"))?.Invoke(value, new[] { item });
			}
		}
	}

	/// <summary>A new launch with an empty save folder; returns the folder.</summary>
	public static string Launch(string dataDir = null)
	{
		Clean();
		dataDir = dataDir ?? Directory.CreateTempSubdirectory("game-test").FullName;
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Program.Launch();
		return dataDir;
	}

	/// <summary>Runs typed commands as the player reads them; returns what they printed.</summary>
	public static string Run(params string[] commands)
	{
		return string.Join("\n", commands.Select(Program.Run));
	}

	public static HUDManager.Screen Screen { get { return HUDManager.instance.GetCurrentScreen(); } }

	public static string Label(string name)
	{
		var go = GameObject.Find(name);
		return go ? go.GetComponent<UnityEngine.UI.Text>().text : null;
	}
}
