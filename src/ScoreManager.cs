using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MyEnums;

/// <summary>
/// The score, the combo meter and the bonus line. Each killed virus scores the level's
/// BaseScore; a pill clearing two or more runs is a combo of that size, and each virus it killed
/// scores (size - 1) x ComboBonusBaseScore more. The game's record takes the score, combos, kills
/// and colours killed, except in training.
/// </summary>
public class ScoreManager : MonoBehaviour
{
	public static ScoreManager instance;

	public UILabel scoreLabel;
	public UILabel meterLabel;
	public UILabel bonusLabel;

	private static float BONUS_LINE_TIME = 2.0f;

	private int score;
	private int meterSize;
	private int meterFill;

	void Awake()
	{
		instance = this;
		ShowScore();
	}

	/// <summary>
	/// A combo meter of the given number of steps, empty.
	/// </summary>
	public void SetMeterStyle(int size, bool visible)
	{
		meterSize = size;
		meterFill = 0;
		meterLabel.gameObject.SetActive(visible);
		ShowMeter();
	}

	public void StartScoreSequence()
	{
		bonusLabel.text = "";
		bonusLabel.gameObject.SetActive(true);
	}

	public void ShowBonusPoints(string text)
	{
		bonusLabel.text = text;
	}

	public void AddBonusPoints(string text, int points, float ratio)
	{
		bonusLabel.text = text;
		AddScore(points);
	}

	public IEnumerator FinishScoreSequence()
	{
		yield return new WaitForSeconds(BONUS_LINE_TIME);
		bonusLabel.gameObject.SetActive(false);
	}

	/// <summary>
	/// The viruses one clear killed: BaseScore each.
	/// </summary>
	public void ScoreKills(List<Virus> killed)
	{
		foreach (Virus virus in killed)
		{
			AddScore(GameSceneDirector.instance.Level.BaseScore);

			if (!GameSceneDirector.IsTraining)
			{
				PlayerGameData.instance.GetCurrentLevelData().killedColors.Add(virus.color);
			}
		}
	}

	/// <summary>
	/// A pill's resolution: the runs it cleared (all chain steps) and the viruses it killed.
	/// </summary>
	public void ScorePill(int runs, int kills)
	{
		LevelDataObscured record = GameSceneDirector.IsTraining ? null : PlayerGameData.instance.GetCurrentLevelData();

		if (record != null && kills > record.killSize)
		{
			record.killSize = kills;
		}

		if (runs < 2)
		{
			return;
		}

		DebugUtils.Log("Combo of {0}, {1} viruses", runs, kills);

		AddScore(kills * (runs - 1) * GameSceneDirector.instance.Level.ComboBonusBaseScore);

		if (record != null)
		{
			record.comboCount++;
			if (runs > record.comboSize)
			{
				record.comboSize = runs;
			}
		}

		meterFill++;
		if (meterFill >= meterSize)
		{
			if (record != null)
			{
				LocalStorage.SaveInt(LocalStorageKey.NewComboMeterMaxCount, LocalStorage.GetInt(LocalStorageKey.NewComboMeterMaxCount) + 1);
				record.comboMeterMaxed = true;
			}
			meterFill = 0;
		}
		ShowMeter();
	}

	private void AddScore(int points)
	{
		score += points;

		if (!GameSceneDirector.IsTraining)
		{
			LevelDataObscured record = PlayerGameData.instance.GetCurrentLevelData();
			record.score = record.score + points;
		}

		ShowScore();
	}

	private void ShowScore()
	{
		scoreLabel.text = "Score " + score.ToString("#,##0");
	}

	private void ShowMeter()
	{
		meterLabel.text = "Combo " + meterFill + "/" + meterSize;
	}
}
