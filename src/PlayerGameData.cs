using System;
using MyEnums;

/// <summary>
/// The player's data: the current game's record and the saved level data, trophies and
/// leaderboard entries, each loaded from disk on first use. ClearAll drops the loaded copies.
/// </summary>
public class PlayerGameData {

	private static PlayerGameData _instance;

	public static PlayerGameData instance {
		get {
			if (_instance == null) {
				_instance = new PlayerGameData();
			}
			return _instance;
		}
	}

	// Per run, so ClearAll leaves them alone.
	private static int gameCount;
	private static bool isNagPromptShown;

	private LevelDataObscured currentGame;
	private bool isCurrentGameSaved;

	private LevelDataList levelDataList;
	private TrophyCollection trophyCollection;
	private LeaderboardEntry myLeaderboardEntry;
	private LeaderboardDataList leaderboardData;

	/// <summary>
	/// Games finished since the program started.
	/// </summary>
	public int GameCount {
		get { return gameCount; }
	}

	/// <summary>
	/// Whether a rate-us or follow-us prompt was shown in this run.
	/// </summary>
	public bool IsNagPromptShown {
		get { return isNagPromptShown; }
		set { isNagPromptShown = value; }
	}

	public LevelDataList GetLevelDataList() {
		if (levelDataList == null) {
			levelDataList = LevelDataList.GetFromDisk();
		}
		return levelDataList;
	}

	public TrophyCollection GetTrophyCollection() {
		if (trophyCollection == null) {
			trophyCollection = TrophyCollection.GetFromDisk();
		}
		return trophyCollection;
	}

	/// <summary>
	/// My entry, its Score the sum of my best level scores.
	/// </summary>
	public LeaderboardEntry GetMyLeaderboardEntry() {
		if (myLeaderboardEntry == null) {
			myLeaderboardEntry = LeaderboardEntry.GetFromDisk();
		}
		// A level summary shows a level's score in it; the overall value comes back here.
		myLeaderboardEntry.Score = myLeaderboardEntry.SumOfLevelScores();
		return myLeaderboardEntry;
	}

	/// <summary>
	/// The friends' overall board: null until it is loaded (or, with fromDisk, read from disk).
	/// </summary>
	public LeaderboardDataList GetLeaderboardData(bool fromDisk) {
		if (leaderboardData == null && fromDisk) {
			leaderboardData = LeaderboardDataList.GetFromDisk();
		}
		return leaderboardData;
	}

	public void SetLeaderboardData(LeaderboardDataList list) {
		leaderboardData = list;
		if (list != null) {
			list.SaveToDisk();
		}
	}

	/// <summary>
	/// The record of the game being played or just finished; null when there is none.
	/// </summary>
	public LevelDataObscured GetCurrentLevelData() {
		return currentGame;
	}

	public bool IsGameInProgress() {
		return currentGame != null;
	}

	public void StartNewGame(int level) {
		currentGame = new LevelDataObscured(level);
		isCurrentGameSaved = false;
		LevelData levelData = GetLevelDataList().GetLevelData(level);
		if (levelData != null) {
			currentGame.prevHighScore = levelData.score;
		}
	}

	public void SetLevelCompleted(int stars) {
		currentGame.completed = true;
		currentGame.newStarCount = stars;
	}

	/// <summary>
	/// Saves the current game into the player's data, once per game: the level's best score,
	/// stars, combo and kills (a star unlocks the next level), one more play to upload, my
	/// leaderboard entry; then all of it to disk.
	/// </summary>
	public void SaveFinishedGame() {
		if (isCurrentGameSaved) {
			return;
		}
		isCurrentGameSaved = true;
		gameCount++;

		int level = currentGame.level;
		int score = currentGame.score;
		int comboSize = currentGame.comboSize;
		int killSize = currentGame.killSize;
		int stars = currentGame.completed ? currentGame.newStarCount : 0;

		DebugUtils.Log("PlayerGameData.SaveFinishedGame(): level={0}, score={1}, stars={2}, completed={3}", level, score, stars, currentGame.completed);

		LevelDataList levels = GetLevelDataList();
		LevelData levelData = levels.GetOrAddLevelData(level);
		levelData.score = Math.Max(levelData.score, score);
		levelData.stars = Math.Max(levelData.stars, stars);
		levelData.combo = Math.Max(levelData.combo, comboSize);
		levelData.killSize = Math.Max(levelData.killSize, killSize);
		levelData.killCount += currentGame.killedColors.Count;

		LocalStorage.SaveInt(LocalStorageKey.PlayCountsToUpload, LocalStorage.GetInt(LocalStorageKey.PlayCountsToUpload) + 1);

		LeaderboardEntry entry = GetMyLeaderboardEntry();
		entry.SetLevelScore(level, score);
		if (currentGame.completed) {
			entry.levelCompleted = Math.Max(entry.levelCompleted, level);
		}
		entry.combo = Math.Max(entry.combo, comboSize);
		entry.killSize = Math.Max(entry.killSize, killSize);
		entry.trophyCount = GetTrophyCollection().Count();

		levels.SaveToDisk();
		GetTrophyCollection().SaveToDisk();
		entry.SaveToDisk();
	}

	/// <summary>
	/// Drops the loaded data (read from disk again on next use) and, with currentGameToo, the
	/// current game.
	/// </summary>
	public void ClearAll(bool currentGameToo = false) {
		levelDataList = null;
		trophyCollection = null;
		myLeaderboardEntry = null;
		leaderboardData = null;
		if (currentGameToo) {
			currentGame = null;
			isCurrentGameSaved = false;
		}
	}
}
