/*
 * Defines a chapter of limited levels: the global level number minus 19 gives the chapter level.
 * From that, static helpers derive the pill or time constraint, the virus count, the starting
 * budget and the star score targets. The instance overrides load these into Limited before fade-in
 * and reuse them to grade stars, and the display helpers build target and description strings from
 * the same values. Chapter levels 1 and 2 show a tutorial dialog and defer base.AfterFadeIn until
 * its Start button is pressed.
 */
using UnityEngine;
using System;
using MyEnums;
using DarkTonic.MasterAudio;

public class LevelsChapter4 : Limited
{
	public TutorialDialog tutorialDialog;

	#region LevelAbstract Variables 
	private static int BASE_SCORE = 100;
	private static int COMBO_BONUS = 50;
	#endregion

	/// <summary>
	/// The chapter level graded by combo count instead of score, and the combos it needs for 3
	/// stars; one fewer earns 2.
	/// </summary>
	private static int COMBO_TARGET_LEVEL = 2;
	private static int COMBO_TARGET = 3;

	void Awake()
	{
		BackgroundPanel.instance.SetAltBackground();
	}

	private int LevelInChapter
	{
		get
		{
			return GetLevelInChapter(LevelNum);
		}
	}
	
	/// <summary>
	/// For example, global level 22 is chapter level 3; every static calculator below starts from
	/// this value.
	/// </summary>
	private static int GetLevelInChapter(int level)
	{
		return level - 19;
	}

	public override void BeforeFadeIn()
	{
		if (LevelInChapter <= 3)
		{
			ScoreManager.instance.SetMeterStyle(COMBO_TARGET, true);
		}
		else
		{
			ScoreManager.instance.SetMeterStyle(4, true);
		}

		SetConstraint(GetConstraintType(levelNum), InitialConstraint(levelNum));

		if (LevelInChapter == 1 || LevelInChapter == COMBO_TARGET_LEVEL)
		{
			tutorialDialog.Show();

			if (LevelInChapter == COMBO_TARGET_LEVEL)
			{
				tutorialDialog.ShowDialogMessage("[282828][2255dd]Max out[-] the combo boost.\n\nHint: [bb3333]Reddie Freddie[-] must be a spore to be in a combo.[-]", "Start", null);
			}
			else
			{
				tutorialDialog.ShowDialogMessage("[282828][bb3333]Reddie Freddie[-] can survive your pills by turning into a spore. Use a [2255dd]SECOND DOSE[-] to kill the spores.[-]", "Start", null);
			}
			
			// The buttons stay hidden until AfterFadeIn shows them, so Start can't be pressed
			// mid-fade. The handler then hides the dialog and runs the base AfterFadeIn that this
			// class deferred.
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
		// Tutorial levels only reveal the Start button here, because the base step runs from that
		// button's handler; calling it here as well would run it twice.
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
		if (virus.color == BlockColor.Purple || virus.color == BlockColor.Green)
		{
			if (virus.IsThreatened(pill))
			{
				// Random.Range with int arguments excludes the maximum, so chapter level 1 always
				// passes 4 and later levels pass 5 or 6.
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
		// Three or more combos give 3 stars and exactly 2 give 2. Anything less, even zero, gives
		// 1, so this level never returns 0 stars.
		if (LevelInChapter == COMBO_TARGET_LEVEL)
		{
			int comboCount = (int)PlayerGameData.instance.GetCurrentLevelData().comboCount;
			
			if (comboCount >= COMBO_TARGET)
			{
				return 3;
			}
			else if (comboCount == COMBO_TARGET - 1)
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
		    levelInChapter == 5)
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
		return GetLevelInChapter(level) * 10;
	}

	public static int InitialConstraint(int level)
	{
		if (GetConstraintType(level) == ConstraintType.TimeLimit)
		{
			// The time is the virus count divided by 3.2, rounded up, times 30 seconds. Chapter
			// level 3 has 30 viruses, and 30 / 3.2 = 9.375 rounds up to 10, giving 300 seconds;
			// level 5 gets 16 × 30 = 480.
			return Mathf.CeilToInt(1.0f * BugsToKill(level) / (2.0f + 1.2f)) * 30;
		}
		else
		{
			int levelInChapter = GetLevelInChapter(level);
			
			int res = 0;
			
			// Both branches give four pills per virus, for example 40 pills on chapter level 1.
			// Since 4 × 10 × level is always a multiple of 5, the rounding below leaves the value
			// unchanged.
			if (levelInChapter >= 4)
			{
				res = Mathf.CeilToInt(1.0f * 4 * BugsToKill(level));
			}
			else
			{
				res = Mathf.CeilToInt(1.0f * 4 * BugsToKill(level));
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
				return string.Format("Perform {0} combos for 2 stars", COMBO_TARGET - 1);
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
		
		// This base is also the whole 1-star target, since no branch below handles stars == 1.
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

		// Chapter level 1 adds only a share of its 40 pills: 2 stars need 1000 + 4 × 50 = 1200 and
		// 3 stars need 1000 + 10 × 50 = 1500, before PrettyTargetScore.
		if (stars == 2 && levelInChapter == 1)
		{
			result += Mathf.FloorToInt(0.1f * initialConstraint) * extraBonus;
		}
		else if (stars == 3 && levelInChapter == 1)
		{
			result += Mathf.FloorToInt(0.25f * initialConstraint) * extraBonus;
		}
		else if (stars == 2)
		{
			// On other levels, 2 stars add half the viruses again plus a tenth of the budget.
			// Chapter level 4 (40 viruses, 160 pills) needs 4000 + 20 × 100 + 16 × 50 = 6800
			// before PrettyTargetScore.
			result += Mathf.FloorToInt(0.5f * bugsToKill) * BASE_SCORE
				+ Mathf.FloorToInt(0.1f * initialConstraint) * extraBonus;
		}
		else if (stars == 3 && levelInChapter == 6)
		{
			result += Mathf.FloorToInt(1.5f * bugsToKill) * BASE_SCORE
				+ Mathf.FloorToInt(0.15f * initialConstraint) * extraBonus;
		}
		else if (stars == 3)
		{
			// Chapter level 4 needs 4000 + 40 × 100 + 24 × 50 = 9200 for 3 stars; chapter level 6
			// uses 1.5 times the viruses in the branch above.
			result += Mathf.FloorToInt(1.0f * bugsToKill) * BASE_SCORE
				+ Mathf.FloorToInt(0.15f * initialConstraint) * extraBonus;
		}
		
		return PrettyTargetScore(result);
	}
	#endregion
}
