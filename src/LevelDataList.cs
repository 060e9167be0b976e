using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using MyEnums;
using Parse;

/// <summary>
/// The player's best results on every level played, and whether training is done. Saved as JSON
/// under LocalStorageKey.LevelData; in the cloud as Level{N}_score, Level{N}_stars,
/// Level{N}_Combo, Level{N}_KillSize, Level{N}_KillCount and isTrainingCompleted.
/// </summary>
public class LevelDataList {

	public const string TrainingCompletedField = "isTrainingCompleted";

	private Dictionary<int, LevelData> levels = new Dictionary<int, LevelData>();
	private bool trainingCompleted;

	/// <summary>
	/// Setting it saves the list, so the finished training outlives the run (the training scene
	/// saves nothing else).
	/// </summary>
	public bool isTrainingCompleted {
		get { return trainingCompleted; }
		set {
			trainingCompleted = value;
			SaveToDisk();
		}
	}

	/// <summary>
	/// Null when the level was never played.
	/// </summary>
	public LevelData GetLevelData(int level) {
		LevelData levelData;
		levels.TryGetValue(level, out levelData);
		return levelData;
	}

	/// <summary>
	/// The level's data, made when the level was never played.
	/// </summary>
	public LevelData GetOrAddLevelData(int level) {
		LevelData levelData = GetLevelData(level);
		if (levelData == null) {
			levelData = new LevelData(level);
			levels[level] = levelData;
		}
		return levelData;
	}

	/// <summary>
	/// One past the highest level with a star, at least the first level and at most the last.
	/// </summary>
	public int GetUnlockedLevel() {
		int highestWithStar = 0;
		foreach (LevelData levelData in levels.Values) {
			if (levelData.stars > 0 && levelData.level > highestWithStar) {
				highestWithStar = levelData.level;
			}
		}
		int unlockedLevel = highestWithStar + 1;
		if (unlockedLevel < LevelDefinitions.FIRST_LEVEL) {
			unlockedLevel = LevelDefinitions.FIRST_LEVEL;
		}
		if (unlockedLevel > LevelDefinitions.LAST_LEVEL) {
			unlockedLevel = LevelDefinitions.LAST_LEVEL;
		}
		return unlockedLevel;
	}

	public static LevelDataList GetFromDisk() {
		LevelDataList list = new LevelDataList();
		string json = LocalStorage.GetString(LocalStorageKey.LevelData);
		if (string.IsNullOrEmpty(json)) {
			return list;
		}
		Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(json);
		list.trainingCompleted = Convert.ToBoolean(dict[TrainingCompletedField]);
		foreach (object item in (List<object>)dict["levels"]) {
			LevelData levelData = LevelData.FromDictionary((Dictionary<string, object>)item);
			list.levels[levelData.level] = levelData;
		}
		return list;
	}

	public void SaveToDisk() {
		List<object> levelList = new List<object>();
		foreach (LevelData levelData in levels.Values) {
			levelList.Add(levelData.ToDictionary());
		}
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict[TrainingCompletedField] = trainingCompleted;
		dict["levels"] = levelList;
		LocalStorage.SaveString(LocalStorageKey.LevelData, Json.Serialize(dict));
	}

	/// <summary>
	/// Keeps the better of the local and the cloud value for every level (best score, most stars,
	/// largest combo and kill, most kills) and training done by either; the result goes into both.
	/// </summary>
	public void MergeWithCloud(ParseObject remote) {
		for (int level = LevelDefinitions.FIRST_LEVEL; level <= LevelDefinitions.LAST_LEVEL; level++) {
			string prefix = "Level" + level + "_";
			string scoreField = LeaderboardEntry.LevelScoreField(level);
			string starsField = prefix + "stars";
			string comboField = prefix + MyEnums.LevelData.Combo;
			string killSizeField = prefix + MyEnums.LevelData.KillSize;
			string killCountField = prefix + MyEnums.LevelData.KillCount;

			if (GetLevelData(level) == null && !remote.ContainsKey(scoreField) && !remote.ContainsKey(starsField)) {
				continue;
			}
			LevelData levelData = GetOrAddLevelData(level);
			levelData.score = Math.Max(levelData.score, LeaderboardEntry.ReadInt(remote, scoreField));
			levelData.stars = Math.Max(levelData.stars, LeaderboardEntry.ReadInt(remote, starsField));
			levelData.combo = Math.Max(levelData.combo, LeaderboardEntry.ReadInt(remote, comboField));
			levelData.killSize = Math.Max(levelData.killSize, LeaderboardEntry.ReadInt(remote, killSizeField));
			levelData.killCount = Math.Max(levelData.killCount, LeaderboardEntry.ReadInt(remote, killCountField));

			remote[scoreField] = levelData.score;
			remote[starsField] = levelData.stars;
			remote[comboField] = levelData.combo;
			remote[killSizeField] = levelData.killSize;
			remote[killCountField] = levelData.killCount;
		}

		if (remote.ContainsKey(TrainingCompletedField) && Convert.ToBoolean(remote[TrainingCompletedField])) {
			trainingCompleted = true;
		}
		remote[TrainingCompletedField] = trainingCompleted;
	}
}
