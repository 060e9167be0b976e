/*
 * Checks the static level and chapter tables through their lookup methods alone. It covers
 * description and next-target text, star score thresholds and chapter bounds. No session or engine
 * is involved, so the class does not derive from GameTest.
 */
using Xunit;

namespace Game.Tests
{
	public class LevelDefinitionsTests
	{
		[Fact]
		public void DescriptionsTargetsAndStarScoresOfEachChapter()
		{
			// Level 1 is a score level: from 0 stars the next target names the 1-star score (400),
			// and from 1 star the 2-star score (500).
			Assert.Equal("Kill 4 viruses &\nScore 700 points", LevelDefinitions.GetLevelDescription(1));
			Assert.Equal("400 points = 1 star", LevelDefinitions.GetNextTarget(1, 0));
			Assert.Equal("500 points = 2 stars", LevelDefinitions.GetNextTarget(1, 1));
			Assert.Equal("Kill 48 viruses &\nScore 11,300 points", LevelDefinitions.GetLevelDescription(13));
			Assert.Equal(1400, LevelDefinitions.GetScoreForStars(3, 14));
			Assert.Equal(1150, LevelDefinitions.GetScoreForStars(2, 14));
			Assert.Equal(1500, LevelDefinitions.GetScoreForStars(3, 20));
			// Level 0 is training: every text reads "Training" and every star score is 0.
			Assert.Equal("Training", LevelDefinitions.GetLevelDescription(0));
			Assert.Equal("Training", LevelDefinitions.GetNextTarget(0, 2));
			Assert.Equal(0, LevelDefinitions.GetScoreForStars(3, 0));
		}

		[Fact]
		public void ChapterLookupAtTheEdges()
		{
			// Level 13 closes chapter 2 and level 14 opens chapter 3. Level 33 is both the last
			// level of chapter 5 and LAST_LEVEL. Levels 0 and 34 and chapter 6 lie outside the
			// table and give null.
			Assert.Equal(2, ChapterDefinitions.GetChapterForLevel(13).ChapterNum);
			Assert.Equal(3, ChapterDefinitions.GetChapterForLevel(14).ChapterNum);
			Assert.Equal(5, ChapterDefinitions.GetChapterForLevel(33).ChapterNum);
			Assert.Null(ChapterDefinitions.GetChapterForLevel(0));
			Assert.Null(ChapterDefinitions.GetChapterForLevel(34));
			Assert.Null(ChapterDefinitions.GetChapter(6));
			Assert.Equal(33, LevelDefinitions.LAST_LEVEL);
		}

		[Fact]
		public void PrettyTargetsRoundDownToHundredsAboveFifteenHundred()
		{
			// Level 4 is timed: 12 viruses, 120 s; 1200 + 18 s * 25 = 1650 and 1200 + 42 s * 25 = 2250.
			Assert.Equal(1600, LevelDefinitions.GetScoreForStars(2, 4));
			// The rounding applies only above 1500: level 14's 1150 keeps its fifty, while 1650
			// becomes 1600 and 2250 becomes 2200.
			Assert.Equal(2200, LevelDefinitions.GetScoreForStars(3, 4));
		}

		[Fact]
		public void ComboLevelsTargetCombosAndThreeStarsHaveNoTarget()
		{
			// Combo levels count combos instead of points. Level 5's first target from 0 stars
			// already names 2 stars. At 3 stars there is no next target on either kind of level.
			Assert.Equal("Kill 16 viruses &\nPerform 2 combos", LevelDefinitions.GetLevelDescription(5));
			Assert.Equal("Perform 1 combo for 2 stars", LevelDefinitions.GetNextTarget(5, 0));
			Assert.Equal("Perform 2 combos for 3 stars", LevelDefinitions.GetNextTarget(5, 2));
			Assert.Equal("Kill 24 viruses &\nMax out the combo meter", LevelDefinitions.GetLevelDescription(9));
			Assert.Equal("Perform 2 combos for 2 stars", LevelDefinitions.GetNextTarget(9, 1));
			Assert.Equal("Kill 35 viruses &\nMax out the combo meter", LevelDefinitions.GetLevelDescription(29));
			Assert.Null(LevelDefinitions.GetNextTarget(1, 3));
			Assert.Null(LevelDefinitions.GetNextTarget(9, 3));
		}
	}
}
