using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;

/// <summary>
/// The list of a leaderboard: one row per entry, best score first. A row is a copy of rowPrefab
/// with three UILabels, in hierarchy order: rank, name, score.
/// </summary>
public class Leaderboard : MonoBehaviour {
	public UIGrid grid;
	public GameObject rowPrefab;

	/// <summary>
	/// The server's list holds my own entry when I have a score there: found by my gamer id or the
	/// signed-in user's (myEntry may be older than the sign-in), it shows the better of its score and
	/// myEntry's (the local copy, which has my latest best before the server does). When it is
	/// absent, myEntry is added.
	/// </summary>
	public void SetData(LeaderboardDataList list, LeaderboardEntry myEntry) {
		string myId = ParseUser.CurrentUser != null ? ParseUser.CurrentUser.ObjectId : null;
		List<KeyValuePair<string, int>> rows = new List<KeyValuePair<string, int>>();
		bool isMineListed = false;
		foreach (LeaderboardEntry entry in list) {
			bool isMine = myEntry != null && entry.gamerid != null && (entry.gamerid == myEntry.gamerid || entry.gamerid == myId);
			rows.Add(new KeyValuePair<string, int>(entry.name, isMine ? Math.Max(entry.Score, myEntry.Score) : entry.Score));
			isMineListed |= isMine;
		}
		if (myEntry != null && !isMineListed) {
			rows.Add(new KeyValuePair<string, int>(myEntry.name, myEntry.Score));
		}

		Destroyer.DestroyAllChildren(grid.transform);

		// OrderByDescending is stable: equal scores keep the list's order.
		int rank = 1;
		foreach (KeyValuePair<string, int> entry in rows.OrderByDescending(r => r.Value)) {
			GameObject row = NGUITools.AddChild(grid.gameObject, rowPrefab);
			UILabel[] labels = row.GetComponentsInChildren<UILabel>();
			labels[0].text = rank.ToString();
			labels[1].text = entry.Key;
			labels[2].text = entry.Value.ToString("#,##0");
			rank++;
		}
		grid.Reposition();
	}
}
