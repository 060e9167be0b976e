using System.Collections;
using System.Collections.Generic;
using MyEnums;
using UnityEngine;

/// <summary>
/// Awards trophies for the game just finished, into the player's TrophyCollection, and shows the
/// ones this game earned on its label for a moment. One in the Levels scene.
/// </summary>
public class NewAchievements : MonoBehaviour {
	public UILabel label;

	private static NewAchievements _instance;

	public static NewAchievements instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<NewAchievements>();
			}
			return _instance;
		}
	}

	// the game record last checked, and what it earned
	private LevelDataObscured checkedGame;
	private List<Trophy> earnedThisGame = new List<Trophy>();

	public List<Trophy> EarnedThisGame {
		get { return earnedThisGame; }
	}

	/// <summary>
	/// Checks the current game's record (once per game) and the saved level data; a trophy is
	/// never awarded twice.
	/// </summary>
	public void CheckChapterAchievements() {
		LevelDataObscured game = PlayerGameData.instance.GetCurrentLevelData();
		if (game == checkedGame) {
			return;
		}
		checkedGame = game;
		earnedThisGame = new List<Trophy>();

		int killSize = game.killSize;
		if (killSize >= 3) Award(Trophy.Kill3);
		if (killSize >= 4) Award(Trophy.Kill4);
		if (killSize >= 5) Award(Trophy.Kill5);
		if (killSize >= 6) Award(Trophy.Kill6);
		if (killSize >= 7) Award(Trophy.Kill7);
		if (killSize >= 8) Award(Trophy.Kill8);

		int comboSize = game.comboSize;
		if (comboSize >= 2) Award(Trophy.Combo2x);
		if (comboSize >= 3) Award(Trophy.Combo3x);
		if (comboSize >= 4) Award(Trophy.Combo4x);

		int comboCount = game.comboCount;
		if (comboCount >= 2) Award(Trophy.RepeatCombo2);
		if (comboCount >= 3) Award(Trophy.RepeatCombo3);

		if (game.killedColors.Contains(BlockColor.Blue)) Award(Trophy.KillBlue);
		if (game.killedColors.Contains(BlockColor.Green)) Award(Trophy.KillGreen);
		if (new HashSet<BlockColor>(game.killedColors).Count >= 3) Award(Trophy.Rainbow);

		if (game.comboMeterMaxed) Award(Trophy.FillErUp);

		if (IsChapterAllStars(game)) Award(Trophy.ChapterStars);

		if (earnedThisGame.Count > 0) {
			PlayerGameData.instance.GetTrophyCollection().SaveToDisk();
		}
	}

	// every level of the game's chapter at 3 stars, this game's stars counted
	private bool IsChapterAllStars(LevelDataObscured game) {
		ChapterDefinitions.Chapter chapter = ChapterDefinitions.GetChapterForLevel(game.level);
		LevelDataList levels = PlayerGameData.instance.GetLevelDataList();
		for (int level = chapter.FirstLevel; level <= chapter.LastLevel; level++) {
			int stars = 0;
			LevelData levelData = levels.GetLevelData(level);
			if (levelData != null) {
				stars = levelData.stars;
			}
			if (level == game.level && game.completed && game.newStarCount > stars) {
				stars = game.newStarCount;
			}
			if (stars < 3) {
				return false;
			}
		}
		return true;
	}

	private void Award(Trophy trophy) {
		if (PlayerGameData.instance.GetTrophyCollection().Award(trophy)) {
			DebugUtils.Log("NewAchievements: awarded " + trophy);
			earnedThisGame.Add(trophy);
		}
	}

	/// <summary>
	/// Shows the trophies this game earned for a moment (2 s of game time); hidden by this object,
	/// so closing the result panel does not leave them on screen.
	/// </summary>
	public IEnumerator ShowChapterAchievementsCo() {
		if (earnedThisGame.Count == 0) {
			yield break;
		}
		string text = "New Trophy!";
		foreach (Trophy trophy in earnedThisGame) {
			text += "\n" + MyTrophiesPanel.GetTitle(trophy);
		}
		label.text = text;
		CancelInvoke("Hide");
		Invoke("Hide", 2f);
	}

	private void Hide() {
		label.text = "";
	}
}
