using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The list of a leaderboard: one row per entry, best score first. A row is a copy of rowPrefab
/// with three UILabels, in hierarchy order: rank, name, score.
/// </summary>
public class Leaderboard : MonoBehaviour {
	public UIGrid grid;
	public GameObject rowPrefab;

	/// <summary>
	/// The server's list holds my own entry: found by gamer id, it is shown as myEntry (the local
	/// copy, which has my latest best before the server does). When it is absent (no score there
	/// yet), myEntry is added.
	/// </summary>
	public void SetData(LeaderboardDataList list, LeaderboardEntry myEntry) {
		List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
		bool isMineListed = false;
		foreach (LeaderboardEntry entry in list) {
			if (myEntry != null && myEntry.gamerid != null && entry.gamerid == myEntry.gamerid) {
				entries.Add(myEntry);
				isMineListed = true;
			}
			else {
				entries.Add(entry);
			}
		}
		if (myEntry != null && !isMineListed) {
			entries.Add(myEntry);
		}

		Destroyer.DestroyAllChildren(grid.transform);

		// OrderByDescending is stable: equal scores keep the list's order.
		int rank = 1;
		foreach (LeaderboardEntry entry in entries.OrderByDescending(e => e.Score)) {
			GameObject row = NGUITools.AddChild(grid.gameObject, rowPrefab);
			UILabel[] labels = row.GetComponentsInChildren<UILabel>();
			labels[0].text = rank.ToString();
			labels[1].text = entry.name;
			labels[2].text = entry.Score.ToString("#,##0");
			rank++;
		}
		grid.Reposition();
	}
}
