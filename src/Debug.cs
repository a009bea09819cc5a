/*
 * Replaces Unity's logging calls with methods that do nothing. This Debug class sits in the global
 * namespace, so unqualified Debug calls in global-namespace code bind to it ahead of
 * UnityEngine.Debug, and their messages never reach Unity's log or Application.logMessageReceived.
 */
using System;
using System.Diagnostics;
using UnityEngine;

// ダミー Debug クラス
public static class Debug
{
    /// <summary>
    /// Callers still evaluate their arguments before the call, so string building in a call such as
    /// Debug.Log(a + b) still runs.
    /// </summary>
    public static void Log(object message, object context) { }
    public static void Log(object message) { }
    public static void LogError(object message, object context) { }
    public static void LogError(object message) { }
    public static void LogErrorFormat(object context, string format, params object[] args) { }
    public static void LogErrorFormat(string format, params object[] args) { }
    public static void LogException(Exception exception) { }
    public static void LogException(Exception exception, object context) { }
    public static void LogFormat(object context, string format, params object[] args) { }
    public static void LogFormat(string format, params object[] args) { }
    public static void LogWarning(object message, object context) { }
    public static void LogWarning(object message) { }
    public static void LogWarningFormat(object context, string format, params object[] args) { }
    public static void LogWarningFormat(string format, params object[] args) { }
}
