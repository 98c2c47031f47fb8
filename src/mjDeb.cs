/*
 * Gives static logging methods marked Conditional("MJDEB_ON"). Unless that symbol is defined where
 * a call is compiled, the compiler removes the call and never evaluates its arguments, and every
 * body here is empty anyway.
 */
using System.Diagnostics;
using UnityEngine;

public class mjDeb : MonoBehaviour {
	static string default_col = "#70C000";
	
	/// <summary>
	/// Because the method is conditional, calls to it compile to nothing unless MJDEB_ON is
	/// defined, and the string building in an argument such as "no have key = " + key is removed
	/// along with the call.
	/// </summary>
	[Conditional("MJDEB_ON")]
	public static void Log(object str)
	{
    }

    [Conditional("MJDEB_ON")]
	public static void Log(object str, string col)
	{
	}

	[Conditional("MJDEB_ON")]
	public static void LogWarning(object str)
	{
	}

	[Conditional("MJDEB_ON")]
	public static void LogWarning(object str, string col)
	{
	}

	[Conditional("MJDEB_ON")]
	public static void LogError(object str)
	{
	}

	[Conditional("MJDEB_ON")]
	public static void LogError(object str, string col)
	{
	}
}
