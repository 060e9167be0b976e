/*
 * Fills an NGUI grid with the levels of one chapter, plus a training entry before level 1, and
 * marks levels above the highest unlocked level as locked. The starting chapter is the one holding
 * the current game's level or else the unlocked level; it is chosen lazily on the first refresh
 * unless ShowChapter set a chapter first. Unlocked items forward clicks to
 * LevelSelectDirector.ShowLevelSummary, and the training entry opens the director's help panel.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Displays a grid of level selects, with the current unlocked level selected.
/// </summary>
public class LevelSelectGrid : MonoBehaviour {

    /// <summary>
    /// Found by type in Awake; used to open summaries and the help panel.
    /// </summary>
    private LevelSelectDirector sceneDirector;
    public UIGrid grid;

    public GameObject prevChapterButton;
    public GameObject nextChapterButton;
    public UILabel chapterTitle;
    public GameObject comingSoon;

	public GameObject levelSelectPrefab;
    public GameObject trainingPrefab;

    /// <summary>
    /// Current chapter, 1-based; Init replaces it on the first refresh unless ShowChapter has
    /// already set isInitialized.
    /// </summary>
    public int chapterNum = 1;

    private bool isInitialized = false;

    void Awake() {
        sceneDirector = FindObjectOfType<LevelSelectDirector>();
        chapterNum = ChapterDefinitions.FIRST_CHAPTER;
        comingSoon.SetActive(false);

        isInitialized = false;
    }

    /// <summary>
    /// A current game's level takes precedence over the highest unlocked level; a level outside
    /// every chapter range, such as 34, falls back to the first chapter.
    /// </summary>
    private void Init() {
        ChapterDefinitions.Chapter chapterForLevel;
        if (PlayerGameData.instance.GetCurrentLevelData() != null) {
            LevelDataObscured currentLevelData = PlayerGameData.instance.GetCurrentLevelData();
            chapterForLevel = ChapterDefinitions.GetChapterForLevel(currentLevelData.level);
        }
        else {
            LevelDataList levelDataList = PlayerGameData.instance.GetLevelDataList();
            int unlockedLevel = levelDataList.GetUnlockedLevel();
            chapterForLevel = ChapterDefinitions.GetChapterForLevel(unlockedLevel);
        }
        if (chapterForLevel != null) {
            chapterNum = chapterForLevel.ChapterNum;
        }
        else {
            chapterNum = ChapterDefinitions.FIRST_CHAPTER;
        }

        isInitialized = true;
    }

	public void ClickLevel(GameObject sender) {
        LevelSelectItem item = sender.GetComponent<LevelSelectItem>();
        sceneDirector.ShowLevelSummary(item.Level);
	}
	
    public void ShowChapter(int chapter) {
        chapterNum = chapter;
        // Marked initialized so that Init does not replace the requested chapter.
        isInitialized = true;
        this.RefreshUI();
    }

    /// <summary>
    /// The bounds checks keep chapterNum within FIRST_CHAPTER..LAST_CHAPTER; at an end the click
    /// does nothing and is not tracked.
    /// </summary>
    public void NextChapter() {
        if (chapterNum < ChapterDefinitions.LAST_CHAPTER) {
            chapterNum++;
            RefreshUI();

            AnalyticsManager.instance.Clicked(MyEnums.Scene.Levels, MyEnums.TrackedButton.NextChapter);
        }
    }

    public void PrevChapter() {
        if (chapterNum > ChapterDefinitions.FIRST_CHAPTER) {
            chapterNum--;
            RefreshUI();
            
            AnalyticsManager.instance.Clicked(MyEnums.Scene.Levels, MyEnums.TrackedButton.PrevChapter);
        }
    }

	public void RefreshUI() {
		// A refresh still waiting its frame is stopped, so only one fills the grid.
		StopCoroutine("RefreshCo");
		// Starting by name is what lets StopCoroutine with the same string find a pending run.
		StartCoroutine("RefreshCo");
    }

	private IEnumerator RefreshCo() {
        // Ensure we've been initialized to choose the right chapter
        if (!isInitialized) {
            this.Init();
        }

        comingSoon.SetActive(false);

		LevelDataList dataList = PlayerGameData.instance.GetLevelDataList();
		int unlockedLevel = dataList.GetUnlockedLevel();

        ChapterDefinitions.Chapter chapter = ChapterDefinitions.GetChapter(chapterNum);

        prevChapterButton.SetActive(chapterNum > ChapterDefinitions.FIRST_CHAPTER);
        nextChapterButton.SetActive(chapterNum < ChapterDefinitions.LAST_CHAPTER);
        chapterTitle.text = chapter.Title;

		// One frame passes between clearing the old items and adding the new ones.
		Destroyer.DestroyAllChildren(grid.transform);
		yield return null;

        int levelNum = chapter.FirstLevel;
        while (levelNum <= chapter.LastLevel) {

            // Example: with unlocked level 7, chapter 2 (levels 6 to 13) shows 6 and 7 open and 8
            // to 13 locked.
            bool isLocked = levelNum > unlockedLevel;
            // The training entry is added just before level 1, so chapter 1 holds six items.
            if (levelNum == 1) {
                this.AddTrainingLevel();
            }

            GameObject levelSelect = NGUITools.AddChild(grid.gameObject, levelSelectPrefab);
			LevelSelectItem levelSelectItem = levelSelect.GetComponent<LevelSelectItem>();

            // Locked items get no level data and no click handler.
            if (isLocked) {
                levelSelectItem.SetLevel(levelNum, null, true);
			}
			else {
				LevelData levelData = dataList.GetLevelData(levelNum);
                levelSelectItem.SetLevel(levelNum, levelData, false);

                UIEventListener.Get(levelSelect).onClick += ClickLevel;
			}

            levelNum++;
        }

        // Training wheels!
        if (chapterNum == 1) {
            grid.maxPerLine = 3;
        }
        else {
            // This is the item count plus one, halved with integer division, which gives two rows:
            // chapter 2 has 8 levels, so (2 + 13 - 6) / 2 = 4 per line, and chapter 3 has 6, so 7
            // / 2 = 3. Chapter 1's fixed 3 covers five levels plus training.
            grid.maxPerLine = Mathf.FloorToInt(2 + chapter.LastLevel - chapter.FirstLevel) / 2;
        }

        grid.Reposition();
	}

    private void AddTrainingLevel() {
        GameObject trainingLevel = NGUITools.AddChild(grid.gameObject, trainingPrefab);
        UIEventListener.Get(trainingLevel).onClick += sceneDirector.ShowTrainingOptions;
    }

    /// <summary>
    /// Alternative fill: eight locked placeholders numbered 0 in rows of four, with the next button
    /// hidden and the coming-soon marker shown.
    /// </summary>
    private IEnumerator ShowComingSoon() {
        prevChapterButton.SetActive(true);
        nextChapterButton.SetActive(false);
        chapterTitle.text = "Chapter " + chapterNum;

        comingSoon.SetActive(true);
        Destroyer.DestroyAllChildren(grid.transform);
        yield return null;

        int counter = 0;
        while (counter < 8) {
            GameObject levelSelect = NGUITools.AddChild(grid.gameObject, levelSelectPrefab);
            LevelSelectItem levelSelectItem = levelSelect.GetComponent<LevelSelectItem>();

            levelSelectItem.SetLevel(0, null, true);
            counter++;
        }

        grid.maxPerLine = 4;
        grid.Reposition();
    }
}
