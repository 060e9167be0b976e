/*
 * Builds a chapter of levels on the same pattern as LevelsChapter4, with its own numbers. The
 * chapter level is the global level minus 25, there are ten viruses per chapter level less five,
 * and chapter levels 3 and 7 are timed. Every threatened virus fights back here, and the
 * background depends on the constraint type. Chapter level 4 is graded by combos, and chapter
 * levels 1 and 4 show a tutorial dialog whose Start button runs the deferred base AfterFadeIn.
 */
using UnityEngine;
using System;
using MyEnums;
using DarkTonic.MasterAudio;

public class LevelsChapter5 : Limited
{
	public TutorialDialog tutorialDialog;
	
	#region LevelAbstract Variables 
	private static int BASE_SCORE = 100;
	private static int COMBO_BONUS = 50;
	#endregion

	/// <summary>
	/// The combo-graded chapter level and the combo count it needs for 3 stars.
	/// </summary>
	private static int COMBO_TARGET_LEVEL = 4;
	private static int COMBO_TARGET = 5;
	
	private int LevelInChapter
	{
		get
		{
			return GetLevelInChapter(LevelNum);
		}
	}

	/// <summary>
	/// For example, global level 29 is chapter level 4, the combo level.
	/// </summary>
	private static int GetLevelInChapter(int level)
	{
		return level - 25;
	}
	
	public override void BeforeFadeIn()
	{
		// From the combo level on, the meter style uses COMBO_TARGET (5); earlier levels use 4.
		if (LevelInChapter >= COMBO_TARGET_LEVEL)
		{
			ScoreManager.instance.SetMeterStyle(COMBO_TARGET, true);
		}
		else
		{
			ScoreManager.instance.SetMeterStyle(4, true);
		}
		
		SetConstraint(GetConstraintType(levelNum), InitialConstraint(levelNum));
		// Timed levels pass 0.0 to the default background and pill levels pass 1.0.
		if (GetConstraintType(levelNum) == ConstraintType.TimeLimit)
		{
			BackgroundPanel.instance.SetDefaultBackground(0.0f);
		}
		else
		{
			BackgroundPanel.instance.SetDefaultBackground(1.0f);
		}

		if (LevelInChapter == 1 || LevelInChapter == COMBO_TARGET_LEVEL)
		{
			tutorialDialog.Show();
			
			if (LevelInChapter == COMBO_TARGET_LEVEL)
			{
				tutorialDialog.ShowDialogMessage("[282828][2255dd]Max out[-] the combo boost.\n\nHint: [bb3333]Reddie Freddie[-] must be a spore to be in a combo.[-]", "Start", null);
			}
			else
			{
				tutorialDialog.ShowDialogMessage("[282828]All viruses can now survive as spores.\nUse a [2255dd]SECOND DOSE[-] to kill them.[-]", "Start", null);
			}
			
			tutorialDialog.HideButtons();
			
			tutorialDialog.SetButton1Handler(delegate(){
				tutorialDialog.Hide();
				base.AfterFadeIn();
			});
		}
		else
		{
			tutorialDialog.Hide();
		}
		
		base.BeforeFadeIn();
	}
	
	public override void AfterFadeIn()
	{
		if (LevelInChapter == 1 || LevelInChapter == COMBO_TARGET_LEVEL)
		{
			tutorialDialog.ShowButtons();
		}
		else
		{
			base.AfterFadeIn();
		}
	}
	
	public override void AfterGo()
	{
		// playlist
		if (GetConstraintType(levelNum) == ConstraintType.TimeLimit)
		{
			GameSceneDirector.instance.StartPlaylist("Time Is Limited", true, 2.5f);
		}
		else
		{
			GameSceneDirector.instance.StartPlaylist("Main Playlist", false, 0);
		}		

		base.AfterGo();
	}

	// criteria
	protected override void VirusCounterAction(Virus virus, Pill pill)
	{
		// Unlike LevelsChapter4 there is no colour filter. Chapter level 1 passes 4 and later
		// levels pass 5 or 6, since the int Range excludes its maximum.
		if (virus.IsThreatened(pill))
		{
			if (LevelInChapter == 1)
			{
				virus.StartCounterAction(UnityEngine.Random.Range(4, 5));
			}
			else
			{
				virus.StartCounterAction(UnityEngine.Random.Range(5, 7));
			}
		}
	}

	#region LevelAbstract Accessors
	public override int BaseScore
	{
		get
		{
			return BASE_SCORE;
		}
	}
	
	public override int ComboBonusBaseScore
	{
		get
		{
			return COMBO_BONUS;
		}
	}
	#endregion
	
	protected override int BugsToGenerate(int level)
	{
		return BugsToKill(level);
	}
	
	protected override int CalculateStars(int levelNum)
	{
		if (LevelInChapter == COMBO_TARGET_LEVEL)
		{
			int comboCount = (int)PlayerGameData.instance.GetCurrentLevelData().comboCount;
			
			if (comboCount >= COMBO_TARGET)
			{
				return 3;
			}
			else if (comboCount == COMBO_TARGET - 1 || comboCount == COMBO_TARGET - 2)
			{
				return 2;
			}
			else
			{
				return 1;
			}
		}
		
		int score = (int)PlayerGameData.instance.GetCurrentLevelData().score;
		
		if (score >= GetScoreForStars(3, levelNum))
		{
			return 3;
		}
		else if (score >= GetScoreForStars(2, levelNum))
		{
			return 2;
		}
		else if (score >= GetScoreForStars(1, levelNum))
		{
			return 1;
		}
		else
		{
			return 0;
		}
	}
	
	#region Level-specific Calculation
	public static ConstraintType GetConstraintType(int level)
	{
		int levelInChapter = GetLevelInChapter(level);
		
		if (levelInChapter == 3 || 
		    levelInChapter == 7)
		{
			return ConstraintType.TimeLimit;
		}
		else
		{
			return ConstraintType.PillLimit;
		}	
	}
	
	public static int BugsToKill(int level)
	{
		// For example, 5 viruses on chapter level 1, 35 on level 4 and 65 on level 7.
		return GetLevelInChapter(level) * 10 - 5;
	}
	
	public static int InitialConstraint(int level)
	{
		if (GetConstraintType(level) == ConstraintType.TimeLimit)
		{
			// The time is the virus count over 2.75, rounded up, times 30 seconds. Level 3's 25
			// viruses give 9.09, so 10 × 30 = 300 seconds, and level 7's 65 viruses give 24 × 30 =
			// 720.
			return Mathf.CeilToInt(1.0f * BugsToKill(level) / 2.75f) * 30;
		}
		else
		{
			int levelInChapter = GetLevelInChapter(level);
			
			int res = 0;
			
			// Levels 1 to 3 get five pills per virus and later levels get four, for example 25
			// pills on level 1 and 140 on level 4. Virus counts are multiples of 5, so the
			// rounding below changes nothing.
			if (levelInChapter >= 4)
			{
				res = Mathf.CeilToInt(1.0f * 4 * BugsToKill(level));
			}
			else
			{
				res = Mathf.CeilToInt(1.0f * 5 * BugsToKill(level));
			}

			return res - (res % 5);	
		}
	}
	#endregion
	
	#region Display
	public static string GetNextTarget(int levelNum, int currentStars)
	{
		if (currentStars >= 3)
		{
			return null;
		}
		
		int levelInChapter = GetLevelInChapter(levelNum);
		
		if (levelInChapter == COMBO_TARGET_LEVEL)
		{
			if (currentStars <= 1)
			{
				// This matches CalculateStars: 3 combos (COMBO_TARGET - 2) is the lowest count
				// that earns 2 stars.
				return string.Format("Perform {0} combos for 2 stars", COMBO_TARGET - 2);
			}
			else
			{
				return string.Format("Perform {0} combos for 3 stars", COMBO_TARGET);
			}
		}
		
		
		int star = currentStars + 1;
		int score = GetScoreForStars(star, levelNum);
		
		string starGrammar = "star";
		
		if (star > 1)
		{
			starGrammar = "stars";
		}
		
		return string.Format("{0:#,##0} points = {1} {2}", score, star, starGrammar);
	}
	
	public static string GetDescription(int levelNum)
	{
		int levelInChapter = GetLevelInChapter(levelNum);
		
		if (levelInChapter == COMBO_TARGET_LEVEL)
		{
			return string.Format("Kill {0} viruses &\nMax out the combo meter", BugsToKill(levelNum));
		}
		
		int score = GetScoreForStars(3, levelNum);
		
		return string.Format("Kill {0} viruses &\nScore {1:#,##0} points", BugsToKill(levelNum), score);
	}
	
	public static int GetScoreForStars(int stars, int levelNum)
	{
		int levelInChapter = GetLevelInChapter(levelNum);
		int initialConstraint = InitialConstraint(levelNum);
		int bugsToKill = BugsToKill(levelNum);
		
		int base3StarScore = bugsToKill * BASE_SCORE;
		
		int extraBonus = 0;
		
		if (GetConstraintType(levelNum) == ConstraintType.TimeLimit)
		{
			extraBonus = EXTRA_SECONDS_BONUS;
		}
		else
		{
			extraBonus = EXTRA_PILL_BONUS;
		}
		
		int result = base3StarScore;
		
		if (stars == 2)
		{
			// Two stars add 0.65 of the viruses again plus a tenth of the budget. Chapter level 1
			// (5 viruses, 25 pills) needs 500 + 3 × 100 + 2 × 50 = 900 before PrettyTargetScore,
			// while 1 star is just the 500 base.
			result += Mathf.FloorToInt(0.65f * bugsToKill) * BASE_SCORE
				+ Mathf.FloorToInt(0.1f * initialConstraint) * extraBonus;
		}
		else if (stars == 3 && levelInChapter > 4)
		{
			result += Mathf.FloorToInt(1.75f * bugsToKill) * BASE_SCORE
				+ Mathf.FloorToInt(0.15f * initialConstraint) * extraBonus;
		}
		else if (stars == 3)
		{
			// Up to the combo level, 3 stars add 1.15 times the viruses, so chapter level 1 needs
			// 500 + 5 × 100 + 3 × 50 = 1150; levels after it use 1.75 instead.
			result += Mathf.FloorToInt(1.15f * bugsToKill) * BASE_SCORE
				+ Mathf.FloorToInt(0.15f * initialConstraint) * extraBonus;
		}
		
		return PrettyTargetScore(result);
	}
	#endregion
}
