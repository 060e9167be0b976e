using System;
using System.Collections.Generic;

/// <summary>
/// The player's best results on one level (saved inside LevelDataList). combo, killSize and
/// killCount are the fields that MyEnums.LevelData names besides Score.
/// </summary>
public class LevelData {
	public int level;
	public int stars;
	public int score;
	/// <summary>Largest combo made in one game.</summary>
	public int combo;
	/// <summary>Most viruses killed by one pill.</summary>
	public int killSize;
	/// <summary>Viruses killed on this level, all games together.</summary>
	public int killCount;

	public LevelData(int level) {
		this.level = level;
	}

	public Dictionary<string, object> ToDictionary() {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["level"] = level;
		dict["stars"] = stars;
		dict["score"] = score;
		dict["combo"] = combo;
		dict["killSize"] = killSize;
		dict["killCount"] = killCount;
		return dict;
	}

	public static LevelData FromDictionary(Dictionary<string, object> dict) {
		LevelData levelData = new LevelData(Convert.ToInt32(dict["level"]));
		levelData.stars = Convert.ToInt32(dict["stars"]);
		levelData.score = Convert.ToInt32(dict["score"]);
		levelData.combo = Convert.ToInt32(dict["combo"]);
		levelData.killSize = Convert.ToInt32(dict["killSize"]);
		levelData.killCount = Convert.ToInt32(dict["killCount"]);
		return levelData;
	}
}
