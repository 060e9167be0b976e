/*
 * Maps five fixed chapters onto contiguous level ranges and answers lookups by chapter number or
 * by level. The table is built lazily by InitChapters on the first lookup. Each Chapter
 * constructor raises the shared finalGameLevel to the highest last level seen, so after the build
 * it holds 33.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChapterDefinitions {

    /// <summary>
    /// Holds one chapter's inclusive level range, so chapter 2 covers levels 6 through 13 with both
    /// ends included.
    /// </summary>
    public class Chapter {
        private int chapterNum;
        private int firstLevel;
        private int lastLevel;

        public Chapter(int chapterNum, int firstLevel, int lastLevel) {
            this.chapterNum = chapterNum;
            this.firstLevel = firstLevel;
            this.lastLevel = lastLevel;

            // Each construction widens the outer class's finalGameLevel; with the table in
            // InitChapters it ends at 33, from chapter 5.
            if (lastLevel > finalGameLevel) {
                finalGameLevel = lastLevel;
            }
        }

        public int ChapterNum {
            get { return chapterNum; }
        }

        public int FirstLevel {
            get { return firstLevel; }
        }

        public int LastLevel {
            get { return lastLevel; }
        }

        public string Title {
            get { return "Chapter " + chapterNum; }
        }
    }

    public static int FIRST_CHAPTER = 1;

    public static int LAST_CHAPTER = 5;

	private static Dictionary<int, Chapter> chapters;
    private static int finalGameLevel;

	/// <summary>
	/// Builds the table once. Every lookup calls it first, and later calls return at the null
	/// check. Keys match chapter numbers, so GetChapter can index directly.
	/// </summary>
	private static void InitChapters() {
		if (chapters != null) {
			return;
		}

        chapters = new Dictionary<int, Chapter>();
        chapters[1] = new Chapter(1, 1, 5);
        chapters[2] = new Chapter(2, 6, 13);
        chapters[3] = new Chapter(3, 14, 19);
        chapters[4] = new Chapter(4, 20, 25);
        chapters[5] = new Chapter(5, 26, 33);
    }

    // 1-indexed
    public static Chapter GetChapter(int chapterNum) {
        InitChapters();
        // Numbers outside FIRST_CHAPTER..LAST_CHAPTER return null instead of reaching the
        // dictionary indexer, which throws for a missing key.
        if (chapterNum < FIRST_CHAPTER || chapterNum > LAST_CHAPTER) {
            return null;
        }
        return chapters[chapterNum];
    }

    public static Chapter GetChapterForLevel(int level) {
        InitChapters();

        // The ranges do not overlap, so at most one chapter matches and enumeration order cannot
        // change the result; level 0 or 34 matches none and yields null.
        foreach (Chapter chapter in chapters.Values) {
            if (level >= chapter.FirstLevel && level <= chapter.LastLevel) {
                return chapter;
            }
        }

        return null;
    }
}
