/*
 * Defines the third chapter's levels, counted by LevelInChapter as the level number minus 13, so
 * level 14 is the chapter's first. Static formulas give each level's constraint, bug count, star
 * thresholds and texts, and the instance hooks apply them. The chapter's third and fifth levels
 * are timed, and its second level awards stars by combo count. Its first level waits on a tutorial
 * dialog. Here the viruses that counteract are purple.
 */
using UnityEngine;

public class LevelsChapter3 : Limited
{
    private static int BASE_SCORE = 100;
    private static int COMBO_BONUS = 50;
    
    private static int COMBO_TARGET_LEVEL = 2;
    private static int COMBO_TARGET = 3;

    private int LevelInChapter { get { return GetLevelInChapter(LevelNum); } }

    public TutorialDialog tutorialDialog;

    #region LevelAbstract impl

    private static int GetLevelInChapter(int level)
    {
        return level - 13;
    }
	
    public override void BeforeFadeIn()
    {
        // The meter style is 3 for the chapter's first three levels and 4 after them.
        if (LevelInChapter <= 3)
        {
            ScoreManager.instance.SetMeterStyle(3, true);
        }
        else
        {
            ScoreManager.instance.SetMeterStyle(4, true);
        }        

        SetConstraint(GetConstraintType(levelNum), InitialConstraint(levelNum));

        if (GetConstraintType(levelNum) == ConstraintType.TimeLimit)
        {
            BackgroundPanel.instance.SetDefaultBackground(0.0f);
        }
        else
        {
            BackgroundPanel.instance.SetDefaultBackground(1.0f);
        }

        // The first level waits for the dialog's first button, which calls
        // LevelAbstract.AfterFadeIn to generate bugs and trigger Go.
        if (LevelInChapter == 1)
        {
            tutorialDialog.Show();
            tutorialDialog.HideButtons();

            tutorialDialog.SetButton1Handler(delegate
            {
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
        if (LevelInChapter == 1)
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
        if (GetConstraintType(levelNum) == ConstraintType.TimeLimit)
        {
            GameSceneDirector.instance.StartPlaylist("Time Is Limited", false, 2.5f);
        }
        else
        {
            GameSceneDirector.instance.StartPlaylist("Main Playlist", false, 0f);
        }

        base.AfterGo();
    }

    protected override void VirusCounterAction(Virus virus, Pill pill)
    {
        // Only purple viruses threatened by the pill counteract; levels after the first pass 5 or
        // 6, since the integer upper bound is excluded.
        if (virus.color == MyEnums.BlockColor.Purple && virus.IsThreatened(pill))
        {
            if (LevelInChapter == 1)
            {
                virus.StartCounterAction(Random.Range(4, 5));
            }
            else
            {
                virus.StartCounterAction(Random.Range(5, 7));
            }
        }
    }

    public override float VelocityMultiplier 
    { 
        // 0.9 plus 1/25 per dropped piece, capped at 4.75 from 97 pieces on.
        get { return Mathf.Min(4.75f, 0.9f + (this.piecesDroppedThisLevel / 25.0f)); } 
    }

    public override int BaseScore
    {
        get { return LevelsChapter3.BASE_SCORE; }
    }

    public override int ComboBonusBaseScore
    {
        get { return LevelsChapter3.COMBO_BONUS; }
    }

    protected override int BugsToGenerate(int level)
    {
        return BugsToKill(level);
    }

    protected override int CalculateStars(int levelNum)
    {
        // special case for the combo level
        if (LevelInChapter == COMBO_TARGET_LEVEL)
        {
            // Combo level (level 15): 3 or more combos give 3 stars, exactly 2 give 2, and fewer
            // still give 1.
            int iComboCount = (int)PlayerGameData.instance.GetCurrentLevelData().comboCount;

            if (iComboCount >= COMBO_TARGET)
            {
                return 3;
            }
            else if (iComboCount == COMBO_TARGET - 1)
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

        return 0;
    }

    #endregion

    public static ConstraintType GetConstraintType(int level)
    {
        int levelInChapter = GetLevelInChapter(level);

        // The third and fifth levels of the chapter are levels 16 and 18.
        if (levelInChapter == 3 || levelInChapter == 5)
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
        // 10 bugs per level in the chapter: level 14 needs 10 and level 19 needs 60.
        return (GetLevelInChapter(level)) * 10;
    }

    public static int InitialConstraint(int level)
    {
        if (GetConstraintType(level) == ConstraintType.TimeLimit)
        {
            // Time is 30 for each started group of 4 bugs: level 16 has 30 bugs, 7.5 rounds up to
            // 8, giving 240.
            return Mathf.CeilToInt(BugsToKill(level) / 4.0f) * 30;
        }

        int pillsRequired = 0;

        // The first three levels get 3.5 pills per bug and later levels 3.0, rounded down to a
        // multiple of 5: level 14 gets 35 and level 17 (40 bugs) gets 120.
        if (GetLevelInChapter(level) >= 4)
        {
            pillsRequired = Mathf.CeilToInt(3.0f * BugsToKill(level));
        }
        else 
        {
            pillsRequired = Mathf.CeilToInt(3.5f * BugsToKill(level));
        }

        return pillsRequired - (pillsRequired % 5);
    }

    public static string GetNextTarget(int levelNum, int currentStars)
    {
        int levelInChapter = GetLevelInChapter(levelNum);

        // can't get more than 3 stars
        if (currentStars >= 3)
        {
            return null;
        }

        
        if (levelInChapter == COMBO_TARGET_LEVEL)
        {
            if (currentStars <= 1)
            {
                return string.Format("Perform {0} combos for 2 stars", (COMBO_TARGET - 1));
            }

            return string.Format("Perform {0} combos for 3 stars", COMBO_TARGET);
        }

        int nextStars = currentStars + 1;
        int points = GetScoreForStars(nextStars, levelNum);
        string starWord = "star";
        if (nextStars > 1)
        {            
            starWord = "stars";
        }

        return string.Format("{0:#,##0} points = {1} {2}", points, nextStars, starWord);
    }

    public static string GetDescription(int levelNum)
    {
        int levelInChapter = GetLevelInChapter(levelNum);

        if (levelInChapter == COMBO_TARGET_LEVEL)
        {
            return string.Format("Kill {0} viruses &\nMax out the combo meter", BugsToKill(levelNum));
        }

        int points = GetScoreForStars(3, levelNum);
        return string.Format("Kill {0} viruses &\nScore {1:#,##0} points", BugsToKill(levelNum), points);
    }

    public static int GetScoreForStars(int stars, int levelNum)
    {
        int levelInChapter = GetLevelInChapter(levelNum);

        // has to match formula for InitialConstraint()
        int pills = InitialConstraint(levelNum);
        int bugs = BugsToKill(levelNum);

        int perStar = bugs * BASE_SCORE;

        int unitBonus = 0;

        // Timed levels earn the seconds bonus per unit and pill levels the pill bonus.
        if (GetConstraintType(levelNum) == ConstraintType.TimeLimit)
        {
            unitBonus = EXTRA_SECONDS_BONUS;
        }
        else
        {
            unitBonus = EXTRA_PILL_BONUS;
        }

        int points = perStar;
        // Level 14 (10 bugs, 35 pills) needs 1000 plus 3 pill bonuses for 2 stars, or plus 8 for 3
        // stars. Later levels also add 100 per bug for a quarter of the bugs at 2 stars, and at 3
        // stars for 1.5 times the bugs on the sixth level or three quarters elsewhere, plus 10% of
        // the constraint in units. Level 16 (30 bugs, 240 time) needs 3000 + 700 + 24 bonuses for
        // 2 stars, or 3000 + 2200 + 24 for 3 stars.
        if (stars == 2 && levelInChapter == 1)
        {
            points += Mathf.FloorToInt(0.1f * pills) * unitBonus;
        }
        else if (stars == 3 && levelInChapter == 1)
        {
            points += Mathf.FloorToInt(0.25f * pills) * unitBonus;
        }
        else if (stars == 2)
        {
            points += Mathf.FloorToInt(0.25f * bugs) * BASE_SCORE + Mathf.FloorToInt(0.1f * pills) * unitBonus;
        }
        else if (stars == 3 && levelInChapter == 6)
        {
            points += Mathf.FloorToInt(1.5f * bugs) * BASE_SCORE + Mathf.FloorToInt(0.1f * pills) * unitBonus;
        }
        else if (stars == 3)
        {
            points += Mathf.FloorToInt(0.75f * bugs) * BASE_SCORE + Mathf.FloorToInt(0.1f * pills) * unitBonus;
        }

        return PrettyTargetScore(points);
    }
}
