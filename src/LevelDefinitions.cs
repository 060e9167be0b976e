/*
 * Maps a level number or a training letter to its level component, and routes per-level queries to
 * the chapter class that owns the level. CreateInstance instantiates a prefab loaded from
 * Resources by name ("TrainingLevel" plus the letter, or "Chapter" plus the chapter number) and
 * returns the matching component. The static lookups for the next target, the description and the
 * star score find the chapter through ChapterDefinitions.GetChapterForLevel and forward to the
 * static methods of LevelsChapter1 to LevelsChapter5. Level 0 is answered as training without
 * consulting any chapter.
 */
using UnityEngine;

public class LevelDefinitions
{
    public static int FIRST_LEVEL = 1;
    /// <summary>
    /// Recomputed on each read from the last chapter's LastLevel, so it follows whatever
    /// ChapterDefinitions reports.
    /// </summary>
    public static int LAST_LEVEL
    {
        get { return ChapterDefinitions.GetChapter(ChapterDefinitions.LAST_CHAPTER).LastLevel; }
    }
	
    public static ILevelDefinition CreateInstance(string trainingLevel, int level)
    {
        // A non-null training letter is tried before the level number; a letter other than A, B or
        // C still instantiates its prefab, then falls through to the chapter path below.
        if (trainingLevel != null)
        {
            // Instantiate returns an Object, so the clone is cast to GameObject before
            // GetComponent is called on it.
            var levelInstance = (GameObject)GameObject.Instantiate(Resources.Load("TrainingLevel" + trainingLevel));

            if ("A".Equals(trainingLevel))
            {
                return levelInstance.GetComponent<TrainingLevelA>();
            }
            
            if ("B".Equals(trainingLevel))
            {
                return levelInstance.GetComponent<TrainingLevelB>();
            }
       
            if ("C".Equals(trainingLevel))
            {
                return levelInstance.GetComponent<TrainingLevelC>();
            }
        }

        ILevelDefinition definition = null;

        ChapterDefinitions.Chapter chapter = ChapterDefinitions.GetChapterForLevel(level);
        
        // One prefab per chapter holds the component used for every level of that chapter.
        var chapterInstance = (GameObject)GameObject.Instantiate(Resources.Load("Chapter" + chapter.ChapterNum));

        if (chapter.ChapterNum == 1)
        {
            definition = chapterInstance.GetComponent<LevelsChapter1>();
        }
        else if (chapter.ChapterNum == 2)
        {
            definition = chapterInstance.GetComponent<LevelsChapter2>();
        }
        else if (chapter.ChapterNum == 3)
        {
            definition = chapterInstance.GetComponent<LevelsChapter3>();
        }
        else if (chapter.ChapterNum == 4)
        {
            definition = chapterInstance.GetComponent<LevelsChapter4>();
        }
        else if (chapter.ChapterNum == 5)
        {
            definition = chapterInstance.GetComponent<LevelsChapter5>();
        }
        
        // The shared chapter component learns here which level it plays; its BeforeFadeIn, star
        // rules and constraint formulas all read this number.
        definition.LevelNum = level;

        return definition;
    }

    public static string GetNextTarget(int level, int currentStars)
    {
        // Level 0 is the training entry and is not looked up in any chapter.
        if (level == 0)
        {
            return "Training";
        }

        ChapterDefinitions.Chapter chapter = ChapterDefinitions.GetChapterForLevel(level);

        if (chapter.ChapterNum == 1)
        {
            return LevelsChapter1.GetNextTarget(level, currentStars);
        }
        else if (chapter.ChapterNum == 2)
        {
            return LevelsChapter2.GetNextTarget(level, currentStars);
        }
        else if (chapter.ChapterNum == 3)
        {
            return LevelsChapter3.GetNextTarget(level, currentStars);
        }
        else if (chapter.ChapterNum == 4)
        {
            return LevelsChapter4.GetNextTarget(level, currentStars);
        }
        else if (chapter.ChapterNum == 5)
        {
            return LevelsChapter5.GetNextTarget(level, currentStars);
        }

        // Reached when the chapter number is outside 1 to 5.
        return "Unknown";
    }

    public static string GetLevelDescription(int level)
    {
        if (level == 0)
        {
            return "Training";
        }

        ChapterDefinitions.Chapter chapter = ChapterDefinitions.GetChapterForLevel(level);

        if (chapter.ChapterNum == 1)
        {
            return LevelsChapter1.GetDescription(level);
        }
        else if (chapter.ChapterNum == 2)
        {
            return LevelsChapter2.GetDescription(level);
        }
        else if (chapter.ChapterNum == 3)
        {
            return LevelsChapter3.GetDescription(level);
        }
        else if (chapter.ChapterNum == 4)
        {
            return LevelsChapter4.GetDescription(level);
        }
        else if (chapter.ChapterNum == 5)
        {
            return LevelsChapter5.GetDescription(level);
        }

        return "Unknown";
    }

    public static int GetScoreForStars(int stars, int level)
    {
        // Level 0 has no star threshold; a chapter outside 1 to 5 also yields 0 at the end.
        if (level == 0)
        {
            return 0;
        }

        ChapterDefinitions.Chapter chapter = ChapterDefinitions.GetChapterForLevel(level);

        if (chapter.ChapterNum == 1)
        {
            return LevelsChapter1.GetScoreForStars(stars, level);
        }
        else if (chapter.ChapterNum == 2)
        {
            return LevelsChapter2.GetScoreForStars(stars, level);
        }
        else if (chapter.ChapterNum == 3)
        {
            return LevelsChapter3.GetScoreForStars(stars, level);
        }
        else if (chapter.ChapterNum == 4)
        {
            return LevelsChapter4.GetScoreForStars(stars, level);
        }
        else if (chapter.ChapterNum == 5)
        {
            return LevelsChapter5.GetScoreForStars(stars, level);
        }

        return 0;
    }
}
