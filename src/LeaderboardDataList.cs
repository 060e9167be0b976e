using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using MyEnums;

/// <summary>
/// A leaderboard's entries, in the order they came. The friends' overall board is saved as JSON
/// under LocalStorageKey.LeaderboardDataList.
/// </summary>
public class LeaderboardDataList : IEnumerable<LeaderboardEntry> {

	private List<LeaderboardEntry> entries = new List<LeaderboardEntry>();

	public void Add(LeaderboardEntry entry) {
		entries.Add(entry);
	}

	public int Count() {
		return entries.Count;
	}

	public IEnumerator<LeaderboardEntry> GetEnumerator() {
		return entries.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return entries.GetEnumerator();
	}

	/// <summary>
	/// Null when none is saved.
	/// </summary>
	public static LeaderboardDataList GetFromDisk() {
		string json = LocalStorage.GetString(LocalStorageKey.LeaderboardDataList);
		if (string.IsNullOrEmpty(json)) {
			return null;
		}
		LeaderboardDataList list = new LeaderboardDataList();
		foreach (object item in (List<object>)Json.Deserialize(json)) {
			list.Add(LeaderboardEntry.FromDictionary((Dictionary<string, object>)item));
		}
		return list;
	}

	public void SaveToDisk() {
		List<object> items = new List<object>();
		foreach (LeaderboardEntry entry in entries) {
			items.Add(entry.ToDictionary());
		}
		LocalStorage.SaveString(LocalStorageKey.LeaderboardDataList, Json.Serialize(items));
	}
}
