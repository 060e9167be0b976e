using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using MyEnums;

/// <summary>
/// The record of the game being played, or just finished (PlayerGameData.GetCurrentLevelData).
/// The values the player could tamper with in memory are obscured.
/// </summary>
public class LevelDataObscured {
	public ObscuredInt level;
	public ObscuredInt score;
	/// <summary>Combos made this game.</summary>
	public ObscuredInt comboCount;
	/// <summary>Largest combo this game.</summary>
	public ObscuredInt comboSize;
	/// <summary>Most viruses killed by one pill this game.</summary>
	public ObscuredInt killSize;

	public bool completed;
	public string gameOverReason;
	/// <summary>The level's best score before this game.</summary>
	public int prevHighScore;
	public int newStarCount;

	/// <summary>The colour of every virus killed this game, one entry per virus.</summary>
	public List<BlockColor> killedColors = new List<BlockColor>();
	/// <summary>True once the combo meter was filled this game.</summary>
	public bool comboMeterMaxed;

	public LevelDataObscured(int level) {
		this.level = level;
	}
}
