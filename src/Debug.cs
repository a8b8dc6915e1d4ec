/*
 * Routes logging to UnityEngine.Debug. Calls to LogInfo and Log are compiled out unless the
 * VERBOSE_EXTRA or VERBOSE symbol is defined, while warnings and errors always go through.
 */
using UnityEngine;
using System;
using System.Diagnostics;

public static class Debug {
    [Conditional("VERBOSE_EXTRA")]
	public static void LogInfo(string message, UnityEngine.Object obj = null) {
		UnityEngine.Debug.Log(message, obj);
	}

    [Conditional("VERBOSE")]
    public static void Log(string message, UnityEngine.Object obj = null) {
        UnityEngine.Debug.Log(message, obj);
    }

    public static void LogWarning(string message, UnityEngine.Object obj = null) {
		UnityEngine.Debug.LogWarning(message, obj);
	}
	
    public static void LogError(string message, UnityEngine.Object obj = null) {
        UnityEngine.Debug.LogError(message, obj);
    }

	public static void LogException(Exception e) {
		// Logs only the message, without the stack trace.
		UnityEngine.Debug.LogError(e.Message);
	}


}
