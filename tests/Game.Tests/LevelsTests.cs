/*
 * Drives the Levels scene through text commands and its screens, and checks the saved progress
 * behind it. Most tests seed records with Play and Saved before navigating. Others call
 * PlayerGameData, LocalStorage and the rate dialog directly. They cover the grid, summaries,
 * prompt schedules, persistence through a prefs file, and merges with cloud objects.
 */
using System;
using System.IO;
using MyEnums;
using Parse;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LevelsTests : GameTest
	{
		[Fact]
		public void GridShowsTrainingLevelsStarsAndLocksAndPagesThroughChapters()
		{
			Start();
			// Saved runs before the title is tapped, so the grid already shows level 1 with 2
			// stars and level 2 unlocked.
			Saved(1, 500, 2);
			Assert.Contains("Loading...", Do("tap Start"));
			string grid = Do("wait 1", "tap Not Now");
			Assert.Contains("Chapter 1\n[Next]\n", grid);
			// Chapter 1 holds levels 1 to 5, so levels 3 to 5 are the three disabled ones. Its
			// grid has 3 per line, and chapter 2's grid has 4.
			Assert.Contains("[Training]\n[Level]\n1\n(2 stars)\n[Level]\n2\n(0 stars)\n[Level (disabled)]\n", grid);
			Assert.Equal(3, Count(grid, "[Level (disabled)]"));
			Assert.DoesNotContain("[Prev]", grid);
			Assert.Equal(3, Find<LevelSelectGrid>().grid.maxPerLine);

			grid = Do("tap Next");
			Assert.Contains("Chapter 2\n[Prev]\n[Next]\n", grid);
			Assert.Equal(8, Count(grid, "[Level (disabled)]"));
			Assert.DoesNotContain("[Training]", grid);
			Assert.Equal(4, Find<LevelSelectGrid>().grid.maxPerLine);

			// Goes from chapter 2 to chapter 5, the last one, which has no Next button.
			grid = Do("tap Next 3");
			Assert.Contains("Chapter 5\n[Prev]\n", grid);
			Assert.DoesNotContain("[Next]", grid);
			Assert.Contains("Chapter 4", Do("tap Prev"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void GridOpensOnTheLastPlayedChapterElseTheHighestUnlockedOne()
		{
			Start();
			// Five levels with a star unlock level 6, the first level of chapter 2. The flag keeps
			// the rate prompt, which is due after four games, from showing.
			for (int level = 1; level <= 5; level++) Saved(level, 400, 1);
			PlayerGameData.instance.IsNagPromptShown = true;
			Assert.Contains("Chapter 2", ToGrid());

			Do("tap Exit", "wait 1");
			// An unfinished level 3 record is left while on the title. Start then opens that
			// level's results and summary, and Back returns to chapter 1, not to the higher
			// unlocked chapter 2.
			Play(3, 100, -1);
			Do("tap Start", "wait 3", "tap Close", "wait 1");
			Assert.Contains("Chapter 1", Do("tap Back", "wait 1"));
		}

		[Fact]
		public void SummaryShowsTargetsOrBestScoreAndItsButtonsWork()
		{
			Start();
			ToGrid();
			string summary = Do("tap 1");
			// The summary shows the description's line break as " / ". Signed out, the side panel
			// asks for sign-in and shows the next target.
			Assert.Contains("Level 1\nKill 4 viruses & / Score 700 points\n(0 stars)\n[Play]\n[Back]\n", summary);
			Assert.Contains("Sign in to see your friends' scores\n400 points = 1 star\n[Sign In]", summary);
			Assert.Contains("Chapter 1", Do("tap Back"));

			Do("tap Exit", "wait 1");
			// A completed but unsaved record on the title leads, after wait 3, to its results.
			// Closing them shows the summary with the best score. Next appears because level 2 is
			// unlocked.
			Play(1, 650, 2);
			Do("tap Start", "wait 3");
			summary = Do("tap Close");
			Assert.Contains("Level 1", summary);
			Assert.Contains("(2 stars)", summary);
			Assert.Contains("Your best score is 650", summary);
			Assert.Contains("[Play]\n[Next]\n[Back]", summary);
			Assert.Contains("Level 2\n", Do("tap Next"));
			Do("tap Play", "wait 1");
			Assert.Equal("Game Play", Engine.SceneName);
			Assert.Equal(2, GameSceneDirector.LevelNum);
		}

		[Fact]
		public void RatePromptAfterFourGamesThenFollowPromptOnItsTurn()
		{
			Start();
			// Four saved games make the rate prompt due. Showing it raises RateUsCount from 0 to
			// 1. A second trip in the same run shows no prompt.
			for (int i = 0; i < 4; i++) Saved(1, 100, 0);
			ToGrid();
			string rate = Do("tap 1", "tap Back");
			Assert.Contains("Enjoying the game? Please rate it!\n[Rate on Google Play]\n[Later]", rate);
			Assert.Equal(1, LocalStorage.GetLong(LocalStorageKey.RateUsCount));
			Assert.Contains("Chapter 1", Do("tap Later"));
			Assert.Contains("Chapter 1", Do("tap 1", "tap Back"));

			// Clearing the flag and backdating the last prompt by two days gives the follow prompt
			// its turn, since RateUsCount is now ahead of FollowUsCount. Following stores -1 and
			// opens the Twitter page.
			PlayerGameData.instance.IsNagPromptShown = false;
			LocalStorage.SaveLong(LocalStorageKey.LastNagTime, DateTime.UtcNow.AddDays(-2).Ticks);
			Assert.Contains("Follow us for news and new levels!", Do("tap 1", "tap Back"));
			Assert.Contains("Chapter 1", Do("tap Follow on Twitter"));
			Assert.Equal(-1, LocalStorage.GetLong(LocalStorageKey.FollowUsCount));
			Assert.Equal(FollowUsDialog.TwitterPageUrl, Application.OpenedURLs[0]);

			// With both counts at 1, the rate prompt returns after a 3-day gap. Rating stores -1
			// and opens the store page as the second URL.
			PlayerGameData.instance.IsNagPromptShown = false;
			LocalStorage.SaveLong(LocalStorageKey.LastNagTime, DateTime.UtcNow.AddDays(-3).Ticks);
			Do("tap 1", "tap Back");
			Assert.Contains("Chapter 1", Do("tap Rate on Google Play"));
			Assert.Equal(-1, LocalStorage.GetLong(LocalStorageKey.RateUsCount));
			Assert.Equal(OnlineServicesManager.GoogleStoreUrl, Application.OpenedURLs[1]);
		}

		[Fact]
		public void RateScheduleWaitsOneTwoFourAndSixDaysAndStops()
		{
			Start();
			RateUsDialog rate = new GameObject("Rate").AddComponent<RateUsDialog>();
			for (int i = 0; i < 3; i++) Saved(1, 100, 0);
			// Three games are not enough; the fourth makes the prompt due.
			Assert.False(rate.ShouldShow());
			Saved(1, 100, 0);
			Assert.True(rate.ShouldShow());

			int[] days = { 1, 2, 4, 6 };
			// When both counts equal n, the wait is days[n]. For n = 2, four days less an hour
			// gives false, and four days and a minute gives true.
			for (int count = 0; count < 4; count++) {
				LocalStorage.SaveLong(LocalStorageKey.RateUsCount, count);
				LocalStorage.SaveLong(LocalStorageKey.FollowUsCount, count);
				LocalStorage.SaveLong(LocalStorageKey.LastNagTime, DateTime.UtcNow.AddDays(-days[count]).AddHours(1).Ticks);
				Assert.False(rate.ShouldShow());
				LocalStorage.SaveLong(LocalStorageKey.LastNagTime, DateTime.UtcNow.AddDays(-days[count]).AddMinutes(-1).Ticks);
				Assert.True(rate.ShouldShow());
			}
			// A count of 4 ends the schedule, and a rate count of -1 means rated. A rate count
			// ahead of the follow count hands the turn to the follow prompt. The run flag blocks
			// the prompt even at count 0.
			LocalStorage.SaveLong(LocalStorageKey.RateUsCount, 4);
			LocalStorage.SaveLong(LocalStorageKey.FollowUsCount, 4);
			Assert.False(rate.ShouldShow());
			LocalStorage.SaveLong(LocalStorageKey.RateUsCount, -1);
			Assert.False(rate.ShouldShow());
			LocalStorage.SaveLong(LocalStorageKey.RateUsCount, 1);
			LocalStorage.SaveLong(LocalStorageKey.FollowUsCount, 0);
			Assert.False(rate.ShouldShow());
			PlayerGameData.instance.IsNagPromptShown = true;
			LocalStorage.SaveLong(LocalStorageKey.RateUsCount, 0);
			Assert.False(rate.ShouldShow());
		}

		[Fact]
		public void SignInPromptShowsOnceARunAndOnceADay()
		{
			Start();
			Do("tap Start");
			Assert.Contains("Sign in with Facebook", Do("wait 1"));
			Assert.Contains("Chapter 1", Do("tap Not Now"));
			Do("tap Exit", "wait 1", "tap Start");
			Assert.Contains("Chapter 1", Do("wait 1"));

			// Clearing the private static flag acts as a new run. After that, only the 24-hour gap
			// since LastSignInPromptTime decides: 23 hours keeps the prompt away, 25 hours shows
			// it.
			typeof(LevelSelectDirector).GetField("IsSignInPromptShown", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
			LocalStorage.SaveLong(LocalStorageKey.LastSignInPromptTime, DateTime.UtcNow.AddHours(-23).Ticks);
			Do("tap Exit", "wait 1", "tap Start");
			Assert.Contains("Chapter 1", Do("wait 1"));
			LocalStorage.SaveLong(LocalStorageKey.LastSignInPromptTime, DateTime.UtcNow.AddHours(-25).Ticks);
			Do("tap Exit", "wait 1", "tap Start");
			Assert.Contains("Sign in with Facebook", Do("wait 1"));
		}

		[Fact]
		public void ExitDropsTheDataAndTheGameAndLoadsTheTitle()
		{
			Start();
			Saved(1, 500, 1);
			ToGrid();
			// This game and its 3 stars live in memory only. After Exit, level 2 stays the highest
			// unlocked level because only level 1's saved star counts.
			PlayerGameData.instance.StartNewGame(2);
			PlayerGameData.instance.GetLevelDataList().GetOrAddLevelData(2).stars = 3;
			Assert.Contains("== Title ==", Do("tap Exit", "wait 1"));
			Assert.Null(PlayerGameData.instance.GetCurrentLevelData());
			Assert.Equal(2, PlayerGameData.instance.GetLevelDataList().GetUnlockedLevel());
		}

		[Fact]
		public void ProgressAndPromptCountsOutliveTheRunInThePrefsFile()
		{
			string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
			try {
				Start("--prefs", prefs);
				// There is no explicit save: the record reaches the file through the results
				// screen that Start opens. Its RateUsCount is set before Close.
				Play(1, 650, 2);
				PlayerGameData.instance.GetTrophyCollection().Award(Trophy.Kill3);
				Do("tap Start", "wait 3");
				LocalStorage.SaveLong(LocalStorageKey.RateUsCount, 2);
				Do("tap Close");

				// Statics are cleared and a new session starts on the same file, so everything
				// asserted below was read back from it.
				ResetStatics();
				Start("--prefs", prefs);
				string grid = ToGrid();
				Assert.Contains("[Level]\n1\n(2 stars)\n[Level]\n2\n", grid);
				Assert.Equal(650, PlayerGameData.instance.GetLevelDataList().GetLevelData(1).score);
				Assert.True(PlayerGameData.instance.GetTrophyCollection().IsEarned(Trophy.Kill3));
				Assert.Equal(2, LocalStorage.GetLong(LocalStorageKey.RateUsCount));
			} finally {
				File.Delete(prefs);
			}
		}

		[Fact]
		public void SaveFinishedGameKeepsTheBestAndUnlocksOnlyByAStar()
		{
			Start();
			LevelDataList levels = PlayerGameData.instance.GetLevelDataList();
			Assert.Equal(1, levels.GetUnlockedLevel());
			Play(1, 300, 0);
			// Saving the same record twice counts one play. A 0-star game unlocks nothing, and the
			// record stays in progress because nothing clears it.
			PlayerGameData.instance.SaveFinishedGame();
			PlayerGameData.instance.SaveFinishedGame();
			Assert.Equal(1, LocalStorage.GetInt(LocalStorageKey.PlayCountsToUpload));
			Assert.Equal(1, PlayerGameData.instance.GameCount);
			Assert.Equal(1, levels.GetUnlockedLevel());
			Assert.True(PlayerGameData.instance.IsGameInProgress());

			Saved(1, 600, 2);
			Saved(1, 400, 1);
			// Four plays in all: 300, 600, 400 and an unfinished 0. The 400/1 game keeps the 600/2
			// best, and the unfinished one changes nothing on disk but the play count.
			Play(1, 0, -1);
			PlayerGameData.instance.SaveFinishedGame();
			LevelData level1 = LevelDataList.GetFromDisk().GetLevelData(1);
			Assert.Equal(600, level1.score);
			Assert.Equal(2, level1.stars);
			Assert.Equal(2, LevelDataList.GetFromDisk().GetUnlockedLevel());
			Assert.Equal(4, LocalStorage.GetInt(LocalStorageKey.PlayCountsToUpload));
			Assert.Equal(600, PlayerGameData.instance.GetMyLeaderboardEntry().Score);
			Assert.Equal(600, PlayerGameData.instance.GetCurrentLevelData().prevHighScore);

			// One star on every level leaves the unlocked level at 33, the last one.
			for (int level = 1; level <= 33; level++) Saved(level, 100, 1);
			Assert.Equal(33, PlayerGameData.instance.GetLevelDataList().GetUnlockedLevel());
		}

		[Fact]
		public void MergesWithTheCloudKeepTheBetterValuesAndWriteThemBack()
		{
			Start();
			Saved(1, 600, 1);
			Saved(2, 200, 3);
			ParseObject remote = new ParseObject("LevelData");
			remote["Level1_score"] = 400;
			remote["Level1_stars"] = 3;
			remote["Level3_score"] = 900;
			remote["Level3_stars"] = 2;
			remote["isTrainingCompleted"] = true;
			LevelDataList levels = LevelDataList.GetFromDisk();
			// Score and stars merge separately, each taking the higher value, so level 1 ends with
			// 600 and 3 stars. Level 3 exists only in the cloud and level 2 only locally. The
			// merged values are written back into the remote object.
			levels.MergeWithCloud(remote);
			Assert.Equal(600, levels.GetLevelData(1).score);
			Assert.Equal(3, levels.GetLevelData(1).stars);
			Assert.Equal(900, levels.GetLevelData(3).score);
			Assert.Equal(3, levels.GetLevelData(2).stars);
			Assert.True(levels.isTrainingCompleted);
			Assert.Equal(600, remote.Get<int>("Level1_score"));
			Assert.Equal(3, remote.Get<int>("Level2_stars"));

			TrophyCollection trophies = new TrophyCollection();
			trophies.Award(Trophy.Kill3);
			ParseObject remoteTrophies = new ParseObject("TrophyCollection");
			remoteTrophies["Combo2x"] = true;
			// A trophy that arrives from the cloud is earned but not marked new. The local Kill3
			// is written back to the cloud object.
			trophies.MergeWithCloud(remoteTrophies);
			Assert.True(trophies.IsEarned(Trophy.Combo2x));
			Assert.False(trophies.IsNew(Trophy.Combo2x));
			Assert.True(remoteTrophies.Get<bool>("Kill3"));

			LeaderboardEntry entry = PlayerGameData.instance.GetMyLeaderboardEntry();
			ParseObject remoteEntry = new ParseObject("LeaderboardEntry");
			remoteEntry["Level1_score"] = 800;
			remoteEntry["Level2_score"] = 100;
			// Level scores take the higher of each side: 800 for level 1 and 200 for level 2. The
			// written total is 800 + 200 = 1000.
			entry.MergeWithCloud(remoteEntry);
			Assert.Equal(800, entry.GetLevelScore(1));
			Assert.Equal(200, entry.GetLevelScore(2));
			Assert.Equal(200, remoteEntry.Get<int>("Level2_score"));
			Assert.Equal(1000, remoteEntry.Get<int>("Score"));
		}
	}
}
