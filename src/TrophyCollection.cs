using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using MyEnums;
using Parse;

/// <summary>
/// The trophies the player has earned; each one counts as new until the player has seen it.
/// Saved as JSON under LocalStorageKey.TrophyCollection (trophy name to "is new"); in the cloud
/// as one true field per earned trophy, named after the trophy.
/// </summary>
public class TrophyCollection {

	// earned trophies, each with whether it is still new
	private Dictionary<Trophy, bool> earned = new Dictionary<Trophy, bool>();

	/// <summary>
	/// Earns the trophy as new; false (and nothing changes) when it was already earned.
	/// </summary>
	public bool Award(Trophy trophy) {
		if (earned.ContainsKey(trophy)) {
			return false;
		}
		earned[trophy] = true;
		return true;
	}

	public bool IsEarned(Trophy trophy) {
		return earned.ContainsKey(trophy);
	}

	public bool IsNew(Trophy trophy) {
		bool isNew;
		return earned.TryGetValue(trophy, out isNew) && isNew;
	}

	public bool HaveNewTrophies() {
		foreach (bool isNew in earned.Values) {
			if (isNew) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Every earned trophy counts as seen from now on.
	/// </summary>
	public void MarkAllSeen() {
		foreach (Trophy trophy in new List<Trophy>(earned.Keys)) {
			earned[trophy] = false;
		}
	}

	public int Count() {
		return earned.Count;
	}

	public static TrophyCollection GetFromDisk() {
		TrophyCollection collection = new TrophyCollection();
		string json = LocalStorage.GetString(LocalStorageKey.TrophyCollection);
		if (string.IsNullOrEmpty(json)) {
			return collection;
		}
		Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(json);
		foreach (KeyValuePair<string, object> pair in dict) {
			Trophy trophy = (Trophy)Enum.Parse(typeof(Trophy), pair.Key);
			collection.earned[trophy] = Convert.ToBoolean(pair.Value);
		}
		return collection;
	}

	public void SaveToDisk() {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		foreach (KeyValuePair<Trophy, bool> pair in earned) {
			dict[pair.Key.ToString()] = pair.Value;
		}
		LocalStorage.SaveString(LocalStorageKey.TrophyCollection, Json.Serialize(dict));
	}

	/// <summary>
	/// A trophy earned locally or in the cloud is earned in both; one that only the cloud had
	/// comes in as already seen.
	/// </summary>
	public void MergeWithCloud(ParseObject remote) {
		foreach (Trophy trophy in Enum.GetValues(typeof(Trophy))) {
			string field = trophy.ToString();
			if (!earned.ContainsKey(trophy) && remote.ContainsKey(field) && Convert.ToBoolean(remote[field])) {
				earned[trophy] = false;
			}
			if (earned.ContainsKey(trophy)) {
				remote[field] = true;
			}
		}
	}
}
