using UnityEngine;
using MyEnums;

/// <summary>
/// The player's values kept in PlayerPrefs, one per LocalStorageKey. Unset values read as 0 (or
/// the given default); a long is kept as a string, since PlayerPrefs holds no long.
/// </summary>
public class LocalStorage {

	public static int GetInt(LocalStorageKey key) {
		return PlayerPrefs.GetInt(key.ToString());
	}

	public static void SaveInt(LocalStorageKey key, int value) {
		PlayerPrefs.SetInt(key.ToString(), value);
		PlayerPrefs.Save();
	}

	public static long GetLong(LocalStorageKey key) {
		string value = PlayerPrefs.GetString(key.ToString());
		if (string.IsNullOrEmpty(value)) {
			return 0;
		}
		return long.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
	}

	public static void SaveLong(LocalStorageKey key, long value) {
		PlayerPrefs.SetString(key.ToString(), value.ToString(System.Globalization.CultureInfo.InvariantCulture));
		PlayerPrefs.Save();
	}

	public static float GetFloat(LocalStorageKey key, float defaultValue) {
		if (!PlayerPrefs.HasKey(key.ToString())) {
			return defaultValue;
		}
		return PlayerPrefs.GetFloat(key.ToString());
	}

	/// <summary>
	/// Null when unset.
	/// </summary>
	public static string GetString(LocalStorageKey key) {
		if (!PlayerPrefs.HasKey(key.ToString())) {
			return null;
		}
		return PlayerPrefs.GetString(key.ToString());
	}

	public static void SaveString(LocalStorageKey key, string value) {
		PlayerPrefs.SetString(key.ToString(), value);
		PlayerPrefs.Save();
	}
}
