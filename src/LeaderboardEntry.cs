using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using MyEnums;
using Parse;

/// <summary>
/// A player's line on the leaderboards: name, gamer id (the server's user id), the values that
/// MyEnums.LeaderboardData names and a best score per level. Mine is saved as JSON under
/// LocalStorageKey.MyLeaderboardEntry; in the cloud each value is a field named after its enum
/// value, the level scores Level{N}_score, and the name and id FB_name and userid.
/// </summary>
public class LeaderboardEntry {
	public string name;
	public string gamerid;

	/// <summary>Highest level completed.</summary>
	public int levelCompleted;
	/// <summary>Largest combo made.</summary>
	public int combo;
	/// <summary>Most viruses killed by one pill.</summary>
	public int killSize;
	public int trophyCount;

	/// <summary>
	/// For my entry, the sum of my best level scores; a level board shows a level's score here.
	/// </summary>
	public int Score { get; set; }

	private Dictionary<int, int> levelScores = new Dictionary<int, int>();

	public LeaderboardEntry() {
	}

	/// <summary>
	/// Reads a cloud record.
	/// </summary>
	public LeaderboardEntry(string name, string gamerid, ParseObject entry) {
		this.name = name;
		this.gamerid = gamerid;
		levelCompleted = ReadInt(entry, LeaderboardData.LevelCompleted.ToString());
		combo = ReadInt(entry, LeaderboardData.Combo.ToString());
		killSize = ReadInt(entry, LeaderboardData.KillSize.ToString());
		trophyCount = ReadInt(entry, LeaderboardData.TrophyCount.ToString());
		Score = ReadInt(entry, LeaderboardData.Score.ToString());
		for (int level = LevelDefinitions.FIRST_LEVEL; level <= LevelDefinitions.LAST_LEVEL; level++) {
			string field = LevelScoreField(level);
			if (entry.ContainsKey(field)) {
				levelScores[level] = ReadInt(entry, field);
			}
		}
	}

	public int GetLevelScore(int level) {
		int score;
		levelScores.TryGetValue(level, out score);
		return score;
	}

	/// <summary>
	/// Keeps the better of the level's score so far and this one, and makes Score their sum.
	/// </summary>
	public void SetLevelScore(int level, int score) {
		levelScores[level] = Math.Max(GetLevelScore(level), score);
		Score = SumOfLevelScores();
	}

	public int SumOfLevelScores() {
		int sum = 0;
		foreach (int score in levelScores.Values) {
			sum += score;
		}
		return sum;
	}

	public static string LevelScoreField(int level) {
		return "Level" + level + "_score";
	}

	public Dictionary<string, object> ToDictionary() {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["name"] = name;
		dict["gamerid"] = gamerid;
		dict[LeaderboardData.LevelCompleted.ToString()] = levelCompleted;
		dict[LeaderboardData.Combo.ToString()] = combo;
		dict[LeaderboardData.KillSize.ToString()] = killSize;
		dict[LeaderboardData.TrophyCount.ToString()] = trophyCount;
		dict[LeaderboardData.Score.ToString()] = Score;
		Dictionary<string, object> scores = new Dictionary<string, object>();
		foreach (KeyValuePair<int, int> pair in levelScores) {
			scores[pair.Key.ToString()] = pair.Value;
		}
		dict["levelScores"] = scores;
		return dict;
	}

	public static LeaderboardEntry FromDictionary(Dictionary<string, object> dict) {
		LeaderboardEntry entry = new LeaderboardEntry();
		entry.name = dict["name"] as string;
		entry.gamerid = dict["gamerid"] as string;
		entry.levelCompleted = Convert.ToInt32(dict[LeaderboardData.LevelCompleted.ToString()]);
		entry.combo = Convert.ToInt32(dict[LeaderboardData.Combo.ToString()]);
		entry.killSize = Convert.ToInt32(dict[LeaderboardData.KillSize.ToString()]);
		entry.trophyCount = Convert.ToInt32(dict[LeaderboardData.TrophyCount.ToString()]);
		entry.Score = Convert.ToInt32(dict[LeaderboardData.Score.ToString()]);
		foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)dict["levelScores"]) {
			entry.levelScores[int.Parse(pair.Key)] = Convert.ToInt32(pair.Value);
		}
		return entry;
	}

	/// <summary>
	/// My entry; an empty one when none is saved.
	/// </summary>
	public static LeaderboardEntry GetFromDisk() {
		string json = LocalStorage.GetString(LocalStorageKey.MyLeaderboardEntry);
		if (string.IsNullOrEmpty(json)) {
			return new LeaderboardEntry();
		}
		return FromDictionary((Dictionary<string, object>)Json.Deserialize(json));
	}

	public void SaveToDisk() {
		LocalStorage.SaveString(LocalStorageKey.MyLeaderboardEntry, Json.Serialize(ToDictionary()));
	}

	/// <summary>
	/// Keeps the better of the local and the cloud value for every level score and every other
	/// value (Score is then the sum of the merged level scores, when that is more); the result
	/// goes into both. Name and gamer id come from the cloud record.
	/// </summary>
	public void MergeWithCloud(ParseObject remote) {
		if (remote.ContainsKey("FB_name")) {
			name = remote["FB_name"] as string;
		}
		if (remote.ContainsKey("userid")) {
			gamerid = remote["userid"] as string;
		}

		for (int level = LevelDefinitions.FIRST_LEVEL; level <= LevelDefinitions.LAST_LEVEL; level++) {
			string field = LevelScoreField(level);
			if (!levelScores.ContainsKey(level) && !remote.ContainsKey(field)) {
				continue;
			}
			levelScores[level] = Math.Max(GetLevelScore(level), ReadInt(remote, field));
			remote[field] = levelScores[level];
		}

		levelCompleted = Math.Max(levelCompleted, ReadInt(remote, LeaderboardData.LevelCompleted.ToString()));
		combo = Math.Max(combo, ReadInt(remote, LeaderboardData.Combo.ToString()));
		killSize = Math.Max(killSize, ReadInt(remote, LeaderboardData.KillSize.ToString()));
		trophyCount = Math.Max(trophyCount, ReadInt(remote, LeaderboardData.TrophyCount.ToString()));
		Score = Math.Max(Math.Max(Score, ReadInt(remote, LeaderboardData.Score.ToString())), SumOfLevelScores());

		remote[LeaderboardData.LevelCompleted.ToString()] = levelCompleted;
		remote[LeaderboardData.Combo.ToString()] = combo;
		remote[LeaderboardData.KillSize.ToString()] = killSize;
		remote[LeaderboardData.TrophyCount.ToString()] = trophyCount;
		remote[LeaderboardData.Score.ToString()] = Score;
	}

	/// <summary>
	/// A cloud record's number, 0 when the record has none.
	/// </summary>
	public static int ReadInt(ParseObject remote, string key) {
		if (!remote.ContainsKey(key)) {
			return 0;
		}
		return Convert.ToInt32(remote[key]);
	}
}
