/*
 * A global-namespace Debug class whose Log, warning, error and assert methods do nothing. Code
 * that names Debug by its simple name binds here rather than to UnityEngine.Debug. Only
 * LogException is passed on to Unity.
 */
using System;
using UnityEngine;

public class Debug
{
	public static void Log(object message)
	{
	}

	public static void LogFormat(string format, params object[] args)
	{
	}
	
	public static void LogWarning(object message)
	{
	}

	public static void LogWarning(object message, UnityEngine.Object context)
	{
	}
	
	public static void LogError(object message)
	{
	}
	
	public static void LogException(System.Exception e)
	{
        UnityEngine.Debug.LogException(e);
	}
	
	public static void Assert(bool condition) 
	{
	}

	public static void Assert(bool condition, object message)
	{
	}
	
	public static void AssertFormat(bool condition, string format, params object[] args)
	{
	}

}
