/*
 * Exercises the results screens and trophies through the shared game test harness. Each case
 * stages a finished level with Record or Check, drives the game with text commands such as taps
 * and waits, and asserts on the returned screen text, found components, the engine log and the
 * trophy collection read back from disk. Between runs in the first test, Back, Exit and a
 * one-second wait return to the level screen so the next Record starts from there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MyEnums;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ResultsTests : GameTest
	{
		/// <summary>
		/// Play runs first and sets up the level; the combo and kill fields are then overwritten on
		/// the record the player data returns as current. A stars value of -1 is how these tests
		/// stage a failed level.
		/// </summary>
		private static LevelDataObscured Record(int level, int score, int stars, int comboCount, int comboSize, int killSize)
		{
			Play(level, score, stars);
			LevelDataObscured record = PlayerGameData.instance.GetCurrentLevelData();
			record.comboCount = comboCount;
			record.comboSize = comboSize;
			record.killSize = killSize;
			return record;
		}

		/// <summary>
		/// Gathers every trigger fired on the three bug animators, each prefixed by its object
		/// name, so a later call can be compared with an earlier one.
		/// </summary>
		private static List<string> Taunts(GameFailed p)
		{
			return new MonoBehaviour[] { p.bug1, p.bug3, p.bug5 }.SelectMany(b => b.GetComponent<Animator>().Triggers.Select(t => b.name + " " + t)).ToList();
		}

		[Fact]
		public void ResultShowsSuccessOrFailureAndCloseShowsTheSummaryWithAnAd()
		{
			Start();
			StringWriter log = new StringWriter();
			Engine.Log = log;
			// A kill size of 1 must print the singular "1 virus"; the zero case below prints "0
			// viruses".
			Record(2, 12345, 2, 1, 1, 1);
			Assert.Contains("Saving...", Do("tap Start"));
			string result = Do("wait 3");
			Assert.Contains("New High Score!\nLevel 2\n(2 stars)\n12,345\n1\n1x\n1 virus\n[Share]\n[Close]\n", result);
			Assert.Equal(new[] { "Show" }, Find<GameSuccess>().GetComponent<Animator>().Triggers);
			string summary = Do("tap Close");
			Assert.Contains("Level 2\n", summary);
			Assert.Contains("(2 stars)", summary);
			Assert.Contains("ad requested after level 2", log.ToString());

			Do("tap Back", "tap Exit", "wait 1");
			Record(2, 12345, 3, 0, 0, 0);
			// The same score of 12,345 on a replay shows "Level Completed!" rather than "New High
			// Score!", so an equal score is not treated as a new high.
			Assert.Contains("Level Completed!\nLevel 2\n(3 stars)\n12,345\n0\n0x\n0 viruses\n", Do("tap Start", "wait 3"));

			Do("tap Close", "tap Back", "tap Exit", "wait 1");
			Record(3, 50, -1, 2, 3, 0).gameOverReason = "You ran out of pills";
			Assert.Contains("Level 3 Failed: / You ran out of pills\n2\n3x\n0 viruses\n", Do("tap Start", "wait 3"));
			GameFailed failed = Find<GameFailed>();
			// After 30 seconds at least three taunts must have fired, each from the allowed set.
			// After Close and 20 more seconds the list is unchanged, so taunting stops once the
			// panel closes.
			Do("wait 30");
			List<string> taunts = Taunts(failed);
			Assert.True(taunts.Count >= 3);
			Assert.All(taunts, t => Assert.Contains(t, new[] { "Bug1 Taunt", "Bug3 Taunt2", "Bug5 Taunt" }));
			Assert.Contains("Level 3\n", Do("tap Close"));
			Do("wait 20");
			Assert.Equal(taunts, Taunts(failed));

			Do("tap Back", "tap Exit", "wait 1");
			// An empty reason turns the failure title into "Not Completed".
			Record(3, 0, -1, 0, 0, 0).gameOverReason = "";
			Assert.Contains("Level 3: / Not Completed\n", Do("tap Start", "wait 3"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void TrophiesShowForAMomentAndTheCollectionListsThemLockedEarnedOrNew()
		{
			Start();
			TrophyCollection trophies = PlayerGameData.instance.GetTrophyCollection();
			trophies.Award(Trophy.Kill3);
			trophies.MarkAllSeen();
			// Kill3 is already earned and seen, so a kill size of 4 yields exactly one new trophy.
			// Its banner shows at 1.5 seconds and is gone 2 seconds later.
			Record(1, 500, 1, 0, 0, 4);
			string result = Do("tap Start", "wait 1.5");
			Assert.Contains("[Trophies]\n[Share]\n[Close]\nNew Trophy! / Kill 4\n", result);
			Assert.DoesNotContain("New Trophy!", Do("wait 2"));

			string list = Do("tap Trophies");
			TrophyRow[] rows = Find<MyTrophiesPanel>().grid.GetComponentsInChildren<TrophyRow>();
			// Rows are in enum order, so a trophy's row index is its numeric value. Of the 16
			// rows, one is earned, one is new and 14 are locked.
			Assert.Equal(16, rows.Length);
			string[] looks = rows.Select(r => r.icon.sprite2D.name).ToArray();
			Assert.Equal("trophy_earned", looks[(int)Trophy.Kill3]);
			Assert.Equal("trophy_new", looks[(int)Trophy.Kill4]);
			Assert.Equal(14, looks.Count(l => l == "trophy_locked"));
			Assert.Contains("Kill Blue\nKill a blue virus\n", list);
			Assert.Contains("Kill 3\nKill 3 viruses with one pill\nKill 4\nKill 4 viruses with one pill\nNEW!\nKill 5\n", list);
			Assert.Equal(1, Count(list, "NEW!"));
			// Opening the list clears the new flag on disk but keeps the trophy earned.
			Assert.False(TrophyCollection.GetFromDisk().IsNew(Trophy.Kill4));
			Assert.True(TrophyCollection.GetFromDisk().IsEarned(Trophy.Kill4));

			result = Do("tap Back", "wait 0.5");
			Assert.Contains("New High Score!", result);
			Assert.DoesNotContain("[Trophies]", result);

			Do("tap Close", "tap Back");
			list = Do("tap Trophies");
			Assert.Equal(16, Find<MyTrophiesPanel>().grid.GetComponentsInChildren<TrophyRow>().Length);
			Assert.Equal(0, Count(list, "NEW!"));
			Assert.Contains("Chapter 1", Do("tap Back"));
			Assert.Empty(Engine.Errors);
		}

		/// <summary>
		/// Runs the chapter achievement check and saves the finished game, then returns only the
		/// trophies earned in this game.
		/// </summary>
		private static List<Trophy> Check(int level, int stars, int killSize, int comboSize, int comboCount, bool meter, params BlockColor[] colors)
		{
			LevelDataObscured record = Record(level, 100, stars, comboCount, comboSize, killSize);
			record.comboMeterMaxed = meter;
			record.killedColors.AddRange(colors);
			NewAchievements.instance.CheckChapterAchievements();
			PlayerGameData.instance.SaveFinishedGame();
			return NewAchievements.instance.EarnedThisGame;
		}

		[Fact]
		public void AwardsFollowTheRecordAndTheChapterStarsAndNeverRepeat()
		{
			Start();
			ToGrid();
			Assert.Empty(Check(1, 1, 2, 1, 1, false));
			// Duplicate colours count once: Blue, Blue, Green gives one KillBlue and one
			// KillGreen.
			Assert.Equal(new[] { Trophy.KillBlue, Trophy.KillGreen, Trophy.Combo2x, Trophy.RepeatCombo2, Trophy.Kill3 }.OrderBy(t => t),
				Check(1, 1, 3, 2, 2, false, BlockColor.Blue, BlockColor.Blue, BlockColor.Green).OrderBy(t => t));
			// A kill size of 8 awards Kill4 through Kill8 at once, and a combo size of 4 awards
			// Combo3x and Combo4x together.
			Assert.Equal(new[] { Trophy.Combo3x, Trophy.Combo4x, Trophy.RepeatCombo3, Trophy.FillErUp, Trophy.Rainbow, Trophy.Kill4, Trophy.Kill5, Trophy.Kill6, Trophy.Kill7, Trophy.Kill8 }.OrderBy(t => t),
				Check(1, 1, 8, 4, 3, true, BlockColor.Purple, BlockColor.Green, BlockColor.Blue).OrderBy(t => t));
			// Larger numbers with the same colours earn nothing, because trophies already held are
			// not awarded again.
			Assert.Empty(Check(1, 1, 9, 5, 4, true, BlockColor.Purple, BlockColor.Green, BlockColor.Blue));

			// Three stars on levels 1 to 4 do not earn ChapterStars. Neither does 2 stars on level
			// 5, 3 stars on level 6, or a failed level 5. Only 3 stars on level 5 then earn it.
			for (int level = 1; level <= 4; level++) Assert.Empty(Check(level, 3, 0, 0, 0, false));
			Assert.Empty(Check(5, 2, 0, 0, 0, false));
			Assert.Empty(Check(6, 3, 0, 0, 0, false));
			Assert.Empty(Check(5, -1, 0, 0, 0, false));
			Assert.Equal(new[] { Trophy.ChapterStars }, Check(5, 3, 0, 0, 0, false));
			Assert.True(TrophyCollection.GetFromDisk().IsNew(Trophy.ChapterStars));
			// The awards add up to 16: 5 from the second check, 10 from the third and
			// ChapterStars.
			Assert.Equal(16, PlayerGameData.instance.GetTrophyCollection().Count());
		}
	}
}
