/*
 * Implements the ILevelDefinition hooks shared by level components. Before the fade-in it updates
 * portraits, the preview pill and the level text. After the fade-in it generates bugs and only
 * then triggers the Go sequence. After each pill it lets surviving viruses advance or start a
 * counter action, and after each board change it chooses between level completion, game over and
 * spawning the next piece. After completion it records the star count. Subclasses supply the bug
 * count, star rules, counter-action rule, score constants and the completion coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using MyEnums;

public abstract class LevelAbstract : MonoBehaviour, ILevelDefinition
{
    /// <summary>
    /// Range only limits the value set in the inspector; the LevelNum setter writes this field with
    /// no bound.
    /// </summary>
    [Range(0, 40)]
    public int levelNum;
    public BlockColor[] colors;

    /// <summary>
    /// Raised only when AfterGameboardChanged lets play continue, and read by VelocityMultiplier to
    /// speed up the level.
    /// </summary>
    protected int piecesDroppedThisLevel = 0;

    #region ILevelDefinition impl

    public int LevelNum { get { return levelNum; } set { levelNum = value; } }

    public BlockColor[] Colors { get { return colors; } }

    /// <summary>
    /// Float division adds 1/16 per dropped piece: 16 pieces give 2.0, and from 54 pieces on the
    /// 4.35 cap holds.
    /// </summary>
    public virtual float VelocityMultiplier { get { return Mathf.Min(4.35f, 1.0f + (this.piecesDroppedThisLevel / 16.0f)); } }

    public virtual void BeforeFadeIn()
    {
        VirusManager.instance.UpdatePortraits(true);
        Spawner.instance.GeneratePreviewPill();
        GameSceneDirector.instance.SetLevelText(this.levelNum);
    }

    public virtual void AfterFadeIn()
    {
        StartCoroutine(StartCo());
    }

    private IEnumerator StartCo()
    {
        // Waits until bug generation has finished, so the Go sequence does not start on a board
        // that is still being filled.
        yield return StartCoroutine(InitBugsCo());
        GameSceneDirector.instance.TriggerGoSequence();
    }

    public virtual void AfterGo()
    {
    }

    public virtual void AfterPillAdded(Pill pill)
    {
        Gameboard.instance.TriggerAnalyze();

        Virus[] viruses = Gameboard.instance.GetAllVirus();
        foreach (Virus virus in viruses)
        {
            if (virus.IsKilled())
            {
                continue;
            }

            // A virus whose counter action has started only advances; one that hasn't gets a
            // chance to start through the subclass rule.
            if (virus.CounterActionStarted())
            {
                virus.IncreaseCounterAction();
            }
            else
            {
                VirusCounterAction(virus, pill);
            }
        }
    }

    public virtual void AfterGameboardChanged()
    {
        int bugCount = VirusManager.instance.GetBugCount();
        // Clearing the last bug is checked first, so a board with no bugs left completes the level
        // even if it also overflows.
        if (bugCount == 0)
        {
            GameSceneDirector.instance.TriggerLevelCompleted();
        }
        else if (Gameboard.instance.CheckOverflow())
        {
            GameSceneDirector.instance.TriggerGameOver("Gameboard Overflowed");
        }
        else
        {
            this.piecesDroppedThisLevel++;
            GameSceneDirector.instance.TriggerSpawn();
        }
    }

    public virtual void AfterGameboardCompletionSequence()
    {
    }

    public IEnumerator AfterLevelCompletionSequence()
    {
        DebugUtils.Log("AfterLevelCompletionSequence, starting AfterLevelCompletionCo");
        yield return StartCoroutine(AfterLevelCompletionCo());
        DebugUtils.Log("AfterLevelCompletionSequence, finished AfterLevelCompletionCo");

        // Stars are computed only after the completion coroutine ends, so they read the level data
        // as it stands at that point.
        int stars = CalculateStars(this.levelNum);
        PlayerGameData.instance.SetLevelCompleted(stars);
    }

    #endregion

    protected abstract int BugsToGenerate(int level);
    protected abstract int CalculateStars(int levelNum);

    public IEnumerator InitBugsCo()
    {
        // how many bugs to kill this level
        int bugsToGenerate = BugsToGenerate(this.LevelNum);
        // how many rows to fill to generate given number of viruses
        int rowsToFill = 10;
        // Fewer bugs fill fewer rows: 12 bugs fall in the 11 to 14 band and fill 8 rows, and more
        // than 18 keep the default of 10.
        if (bugsToGenerate <= 6) rowsToFill = 6;
        else if (bugsToGenerate <= 10) rowsToFill = 7;
        else if (bugsToGenerate <= 14) rowsToFill = 8;
        else if (bugsToGenerate <= 18) rowsToFill = 9;

        yield return StartCoroutine(VirusManager.instance.GenerateBugsCo(bugsToGenerate, rowsToFill));
    }

    public abstract IEnumerator AfterLevelCompletionCo();
    protected abstract void VirusCounterAction(Virus virus, Pill pill);

    #region Scoring
    public abstract int BaseScore { get; }
    public abstract int ComboBonusBaseScore { get; }

    /// <summary>
    /// Rounds a target score down: above 1500 to a multiple of 100 (1730 becomes 1700), from 501 to
    /// 1500 to a multiple of 50 (780 becomes 750), and 500 or less stays as it is.
    /// </summary>
    protected static int PrettyTargetScore(int input)
    {
        if (input > 1500 && input % 100 != 0)
        {
            return input - (input % 100);
        }
        else if (input > 500 && input % 50 != 0)
        {
            return input - (input % 50);
        }

        return input;
    }
    #endregion
}
