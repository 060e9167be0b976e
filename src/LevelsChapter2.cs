/*
 * Defines the second chapter's levels, counted by LevelInChapter as the level number minus 5, so
 * level 6 is the chapter's first. Static formulas give each level's constraint, bug count, star
 * thresholds and texts, and the instance hooks apply them. Levels 10 and 12 are timed, and the
 * chapter's fourth level awards stars by combo count. The first level shows a tutorial dialog
 * whose button starts play. On every level, threatened green viruses start a counter action.
 */
using UnityEngine;

public class LevelsChapter2 : Limited
{
    private static int BASE_SCORE = 100;
    private static int COMBO_BONUS = 50;
    private static int COMBO_TARGET_LEVEL = 4;
    private static int COMBO_TARGET = 3;
    
    /// <summary>
    /// Reads the instance's LevelNum, so it is correct only after CreateInstance has set the level.
    /// </summary>
    private int LevelInChapter { get { return GetLevelInChapter(LevelNum); } }

    public TutorialDialog tutorialDialog;

    #region LevelAbstract impl

    private static int GetLevelInChapter(int level)
    {
        return level - 5;
    }
	
    public override void BeforeFadeIn()
    {
        // From the combo level on, the meter style is COMBO_TARGET (3); earlier levels use 2.
        if (LevelInChapter >= COMBO_TARGET_LEVEL)
        {
            ScoreManager.instance.SetMeterStyle(COMBO_TARGET, true);
        }
        else
        {
            ScoreManager.instance.SetMeterStyle(2, true);
        }        

        SetConstraint(GetConstraintType(levelNum), InitialConstraint(levelNum));

        // Timed levels get background value 0.0 and pill levels 1.0.
        if (GetConstraintType(levelNum) == ConstraintType.TimeLimit)
        {
            BackgroundPanel.instance.SetDefaultBackground(0.0f);
        }
        else
        {
            BackgroundPanel.instance.SetDefaultBackground(1.0f);
        }

        // Only the chapter's first level holds the start: its buttons stay hidden until
        // AfterFadeIn shows them, and the first button calls LevelAbstract.AfterFadeIn directly to
        // generate bugs and trigger Go.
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
            GameSceneDirector.instance.StartPlaylist("Time Is Limited", true, 2.5f);
        }
        else
        {
            GameSceneDirector.instance.StartPlaylist("Chapter 2", false, 0f);
        }

        base.AfterGo();
    }
    
    protected override void VirusCounterAction(Virus virus, Pill pill)
    {
        if (virus.color == MyEnums.BlockColor.Green && virus.IsThreatened(pill))
        {
            // Random.Range with ints excludes the upper bound, so the counter action starts with 5
            // or 6.
            virus.StartCounterAction(Random.Range(5, 7));
        }
    }

    public override float VelocityMultiplier 
    { 
        get
        {
            // 0.75 plus 1/25 per dropped piece, capped at 4.75, which is reached at 100 pieces.
            return Mathf.Min(4.75f, 0.75f + (this.piecesDroppedThisLevel / 25.0f));
        }
    }

    public override int BaseScore
    {
        get { return LevelsChapter2.BASE_SCORE; }
    }

    public override int ComboBonusBaseScore
    {
        get { return LevelsChapter2.COMBO_BONUS; }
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
            // Combo level (level 9): 3 or more combos give 3 stars, exactly 2 give 2, and fewer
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
        // These are absolute level numbers, the chapter's fifth and seventh levels.
        if (level == 10 || level == 12)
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
        // 6 bugs per level in the chapter: level 6 needs 6 and level 10 needs 30.
        return (GetLevelInChapter(level)) * 6;
    }

    public static int InitialConstraint(int level)
    {
        if (GetConstraintType(level) == ConstraintType.TimeLimit)
        {
            // Time is 30 for each started group of 3.5 bugs: level 10 has 30 bugs, 30 / 3.5 rounds
            // up to 9, giving 270.
            return Mathf.CeilToInt(BugsToKill(level) / 3.5f) * 30;
        }

        int pillsRequired = 0;

        // From the chapter's sixth level on there are 3 pills per bug, before that 4.5; the result
        // is rounded down to a multiple of 5, so level 7 (12 bugs) gets 54, then 50, and level 11
        // (36 bugs) gets 108, then 105.
        if (GetLevelInChapter(level) >= 6)
        {
            pillsRequired = Mathf.CeilToInt(3.0f * BugsToKill(level));
        }
        else
        {
            pillsRequired = Mathf.CeilToInt(4.5f * BugsToKill(level));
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

        
        // Below 2 stars the hint asks for COMBO_TARGET - 1, which is 2 combos.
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

        if (GetConstraintType(levelNum) == ConstraintType.TimeLimit)
        {
            unitBonus = EXTRA_SECONDS_BONUS;
        }
        else
        {
            unitBonus = EXTRA_PILL_BONUS;
        }

        int points = perStar;
        // The first level adds only constraint bonuses, for 15% or 30% of the constraint. Later
        // levels also add 100 per bug for a quarter of the bugs at 2 stars, and for three quarters
        // at 3 stars, or for all of them from the sixth level on. Level 7 (12 bugs, 50 pills)
        // needs 1200 + 300 + 7 pill bonuses for 2 stars, or 1200 + 900 + 12 for 3 stars, before
        // rounding.
        if (stars == 2 && levelInChapter == 1)
        {
            points += Mathf.FloorToInt(0.15f * pills) * unitBonus;
        }
        else if (stars == 3 && levelInChapter == 1)
        {
            points += Mathf.FloorToInt(0.30f * pills) * unitBonus;
        }
        else if (stars == 2)
        {
            points += Mathf.FloorToInt(0.25f * bugs) * BASE_SCORE + Mathf.FloorToInt(0.15f * pills) * unitBonus;
        }
        else if (stars == 3 && levelInChapter >= 6)
        {
            points += Mathf.FloorToInt(1.0f * bugs) * BASE_SCORE + Mathf.FloorToInt(0.25f * pills) * unitBonus;
        }
        else if (stars == 3)
        {
            points += Mathf.FloorToInt(0.75f * bugs) * BASE_SCORE + Mathf.FloorToInt(0.25f * pills) * unitBonus;
        }

        return PrettyTargetScore(points);
    }
}
