using UnityEngine;

/// <summary>
/// The game's logging, handed on to the engine's console.
/// </summary>
public class DebugUtils {

	public static void Log(string message) {
		Debug.Log(message);
	}

	public static void Log(string format, params object[] args) {
		Debug.Log(string.Format(format, args));
	}

	public static void LogError(string message) {
		Debug.LogError(message);
	}
}
