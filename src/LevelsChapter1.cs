/*
 * Defines the first chapter's levels on one component. Static formulas keyed by the level number
 * give each level's constraint, bug count, star thresholds and texts, and the instance hooks apply
 * them. On levels 1, 2, 4 and 5, BeforeFadeIn fills a tutorial dialog, and play only starts when
 * its first button is pressed. Level 4 is timed and all other levels limit pills. From level 2 on,
 * threatened green viruses start a counter action, and level 5 awards stars by combo count instead
 * of score.
 */
using UnityEngine;

public class LevelsChapter1 : Limited
{
    private static int BASE_SCORE = 100;
    private static int COMBO_BONUS = 50;

    private static int MUTATION_LEVEL = 2;
    private static int TIME_LEVEL = 4;
    private static int COMBO_TARGET_LEVEL = 5;
    private static int COMBO_TARGET = 2;

    public TutorialDialog tutorialDialog;

    public GameObject dialogImageDr;
    public GameObject dialogImage1;
    public GameObject dialogImage2;

    public GameObject trainButton;

    public UITable dialogButtonRow;

    #region LevelAbstract impl

    /// <summary>
    /// Slower than the base curve: 0.60 plus 1/20 per dropped piece, so 8 pieces give 1.0 and the
    /// 4.35 cap is reached at 75 pieces.
    /// </summary>
    public override float VelocityMultiplier { get { return Mathf.Min(4.35f, 0.60f + (this.piecesDroppedThisLevel / 20.0f)); } }

    void Awake()
    {
        BackgroundPanel.instance.SetDefaultBackground(1.0f);
    }

    public override void BeforeFadeIn()
    {
        ScoreManager.instance.SetMeterStyle(2, true);

        // Constraint type and amount come from the same static formulas GetScoreForStars uses, so
        // star targets match the pills or time given.
        SetConstraint(GetConstraintType(levelNum), InitialConstraint(levelNum));

        // Each tutorial level shows its own message and image, and only level 5 shows the training
        // button; the button row stays hidden until AfterFadeIn reveals it.
        if (levelNum == 1 || levelNum == MUTATION_LEVEL || levelNum == COMBO_TARGET_LEVEL || levelNum == TIME_LEVEL)
        {            
            tutorialDialog.Show();
            string title = "Level " + levelNum;

            if (levelNum == 1)
            {
                tutorialDialog.ShowDialogMessage("[282828]Eradicate [2255dd]Blooey Dude[-] and [007700]Freenie Greenie[-]. Pills are limited, but you will get a bonus for remaining pills.[-]", "Start", title);
                dialogImageDr.SetActive(false);
                dialogImage1.SetActive(true);
                dialogImage2.SetActive(false);
                trainButton.SetActive(false);
            }
            else if (levelNum == MUTATION_LEVEL)
            {
                tutorialDialog.ShowDialogMessage("[282828][007700]Freenie Greenie[-] has mutated! Kill the spores before they [990000]MOVE[-].[-]", "Start", title);
                dialogImageDr.SetActive(false);
                dialogImage1.SetActive(false);
                dialogImage2.SetActive(true);
                trainButton.SetActive(false);
            }
            else if (levelNum == COMBO_TARGET_LEVEL)
            {
                tutorialDialog.ShowDialogMessage("[282828][990000]Max out[-] the combo meter for [ff7700]3 stars[-] or select [2255dd]Training[-] for a review.[-]", "Start", title);
                dialogImageDr.SetActive(true);
                dialogImage1.SetActive(false);
                dialogImage2.SetActive(false);
                trainButton.SetActive(true);
            }
            else if (levelNum == TIME_LEVEL)
            {
                tutorialDialog.ShowDialogMessage("[282828][990000]Time is limited.[-] Press the [ff7700]DOWN ARROW[-] to make the pill fall faster and save time.[-]", "Start", title);
                dialogImageDr.SetActive(true);
                dialogImage1.SetActive(false);
                dialogImage2.SetActive(false);
                trainButton.SetActive(false);
            }
            dialogButtonRow.gameObject.SetActive(false);

            // The handler calls the base AfterFadeIn directly, skipping this class's override,
            // which would only show the button row again; the base call generates bugs and then
            // triggers Go.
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
        // On tutorial levels the fade-in only reveals the buttons; bug generation waits for the
        // handler set in BeforeFadeIn.
        if (levelNum == 1 || levelNum == MUTATION_LEVEL || levelNum == COMBO_TARGET_LEVEL || levelNum == TIME_LEVEL)
        {
            dialogButtonRow.gameObject.SetActive(true);
            dialogButtonRow.repositionNow = true;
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
            GameSceneDirector.instance.StartPlaylist("Chapter 1", false, 0f);
        }

        base.AfterGo();
    }

    protected override void VirusCounterAction(Virus virus, Pill pill)
    {
        // Only green viruses counteract, and only from MUTATION_LEVEL (level 2) on, so level 1 has
        // no counter actions.
        if (virus.color == MyEnums.BlockColor.Green &&
            virus.IsThreatened(pill) && this.levelNum >= MUTATION_LEVEL)
        {
            virus.StartCounterAction(Random.Range(5, 6));
        }
    }

    public override int BaseScore
    {
        get { return LevelsChapter1.BASE_SCORE; }
    }

    public override int ComboBonusBaseScore
    {
        get { return LevelsChapter1.COMBO_BONUS; }
    }

    protected override int BugsToGenerate(int level)
    {
        return BugsToKill(level);
    }

    protected override int CalculateStars(int levelNum)
    {
        // special case for the tutorial level 5  
        if (levelNum == COMBO_TARGET_LEVEL)
        {
            // Combo level: 2 or more combos give 3 stars, exactly 1 gives 2, and none still gives
            // 1, whatever the score.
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

        // Thresholds are checked from 3 stars down; a score below the 1-star target gives 0.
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
        if (level == TIME_LEVEL)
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
        // Keeps levels 1 and 2 at 4 bugs, since the general formula would give 0 for level 1;
        // after that each level adds 4, so level 3 needs 8 and level 5 needs 16.
        if (level == 1 || level == 2)
        {
            return 4;
        }

        return 4 + ((level - 2) * 4);
    }

    public static int InitialConstraint(int level)
    {
        if (GetConstraintType(level) == ConstraintType.TimeLimit)
        {
            // The timed level gets 10 per bug: level 4 has 12 bugs, so 120.
            return BugsToKill(level) * 10;
        }

        int pillsRequired = 0;

        // Levels up to 3 allow 4.5 pills per bug and later ones 4.0, so level 3 gets 36 and level
        // 5 gets 64.
        if (level <= 3)
        {
            pillsRequired = Mathf.CeilToInt(4.5f * BugsToKill(level));
        }        
        else
        {
            pillsRequired = Mathf.CeilToInt(4.0f * BugsToKill(level));
        }

        // Rounds down to an even count, e.g. 19 becomes 18.
        return pillsRequired - (pillsRequired % 2);
    }

    public static string GetNextTarget(int levelNum, int currentStars)
    {
        // can't get more than 3 stars
        if (currentStars >= 3)
        {
            return null;
        }


        // The combo level's hint counts combos: at 0 or 1 star it asks for 1 combo, at 2 stars for
        // 2.
        if (levelNum == COMBO_TARGET_LEVEL)
        {
            if (currentStars <= 1)
            {
                return string.Format("Perform {0} combo for 2 stars", (COMBO_TARGET - 1));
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

        // The #,##0 pattern groups thousands and shows no decimals; a 1-star target uses the
        // singular word.
        return string.Format("{0:#,##0} points = {1} {2}", points, nextStars, starWord);

    }

    public static string GetDescription(int levelNum)
    {
        if (levelNum == COMBO_TARGET_LEVEL)
        {
            return string.Format("Kill {0} viruses &\nPerform {1} combos", BugsToKill(levelNum), COMBO_TARGET);
        }

        int points = GetScoreForStars(3, levelNum);
        return string.Format("Kill {0} viruses &\nScore {1:#,##0} points", BugsToKill(levelNum), points);
    }

    /// <summary>
    /// One star needs only the kill score, 100 per bug; 2 and 3 stars add bonus units for 15% and
    /// 35% of the constraint, floored. Level 3 (8 bugs, 36 pills) needs 800 plus 5 pill bonuses for
    /// 2 stars, or plus 12 for 3 stars, before PrettyTargetScore rounds. Any other star value gets
    /// the 1-star score.
    /// </summary>
    public static int GetScoreForStars(int stars, int levelNum)
    {
        int pills = InitialConstraint(levelNum);
        int bugs = BugsToKill(levelNum);

        int perStar = bugs * BASE_SCORE;
        int unitBonus = 0;

        // Level 4's constraint is time, so its bonus unit is the seconds bonus.
        if (levelNum == TIME_LEVEL)
        {
            unitBonus = Limited.EXTRA_SECONDS_BONUS;
        }
        else
        {
            unitBonus = Limited.EXTRA_PILL_BONUS;
        }

        int points = perStar;
        if (stars == 2)
        {
            points += (Mathf.FloorToInt(0.15f * pills) * unitBonus);
        }
        else if (stars == 3)
        {
            points += (Mathf.FloorToInt(0.35f * pills) * unitBonus);
        }
        return PrettyTargetScore(points);
    }

    /// <summary>
    /// Sets the static LevelNum to -1 and TrainingLevel to "B" before loading the "Game Play"
    /// scene.
    /// </summary>
    public void StartTrainingLevel()
    {
        GameSceneDirector.LevelNum = -1;
        GameSceneDirector.TrainingLevel = "B";
        Application.LoadLevel("Game Play");
    }
}
