/*
 * Replaces UnityEngine.Debug for code in the global namespace: because this class is declared
 * there, a plain Debug name resolves to it before the imported UnityEngine type. Every method is
 * Conditional on UNITY_EDITOR, so calls are dropped wherever that symbol is not defined; otherwise
 * they forward to UnityEngine.Debug, except WriteLine and the Assert overloads, whose bodies are
 * empty.
 */
using UnityEngine;
using System.Diagnostics;
public static class Debug {
  [Conditional("UNITY_EDITOR")]
  public static void Break()
  {
    // Fully qualified, since a bare Debug here would name this class and call itself.
    UnityEngine.Debug.Break();
  }

  [Conditional("UNITY_EDITOR")]
  public static void DrawLine(Vector3 start, Vector3 end, Color color)
  {
    UnityEngine.Debug.DrawLine(start, end, color);
  }

  [Conditional("UNITY_EDITOR")]
  public static void WriteLine(string message)
  {
  }

  [Conditional("UNITY_EDITOR")]
  public static void Log(object message) 
  {
    // Messages longer than 16 × 1024 = 16384 characters are cut to that length before logging.
    if (message.ToString().Length > 16 * 1024) {
      message = message.ToString().Substring(0, 16 * 1024);
    }
    UnityEngine.Debug.Log(message);
  }

  [Conditional("UNITY_EDITOR")]
  public static void Log(object message, Object context)
  {
    UnityEngine.Debug.Log(message, context);
  }

  [Conditional("UNITY_EDITOR")]
  public static void LogWarning(object message)
  {
    UnityEngine.Debug.LogWarning(message);
  }

  [Conditional("UNITY_EDITOR")]
  public static void LogWarning(object message, Object context)
  {
    UnityEngine.Debug.LogWarning(message, context);
  }

  [Conditional("UNITY_EDITOR")]
  public static void LogException(System.Exception exception, Object context)
  {
    UnityEngine.Debug.LogException(exception, context);
  }

  [Conditional("UNITY_EDITOR")]
  public static void LogException(System.Exception exception)
  {
    UnityEngine.Debug.LogException(exception);
  }

  [Conditional("UNITY_EDITOR")]
  public static void LogError(object message)
  {
    UnityEngine.Debug.LogError(message);
  }

  [Conditional("UNITY_EDITOR")]
  public static void LogError(object message, Object context)
  {
    UnityEngine.Debug.LogError(message, context); 
  }
  
  [Conditional("UNITY_EDITOR")]
  public static void Assert(bool condition)
  {
  }

  [Conditional("UNITY_EDITOR")]
  public static void Assert(bool condition, Object context)
  {
  }

  [Conditional("UNITY_EDITOR")]
  public static void Assert(bool condition, object message) 
  {
  }

  [Conditional("UNITY_EDITOR")]
  public static void Assert(bool condition, object message, Object context)
  {
  }
}
