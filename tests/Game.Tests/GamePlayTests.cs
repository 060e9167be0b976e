using System.Linq;
using Host;
using MyEnums;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GamePlayTests : GameTest
	{
		private static BlockColor C(char c)
		{
			return "bgp".IndexOf(char.ToLower(c)) switch { 0 => BlockColor.Blue, 1 => BlockColor.Green, _ => BlockColor.Purple };
		}

		/// <summary>Replaces the board by the rows (top first, the last one row 0; upper case a virus, lower case a lone piece).</summary>
		private static void Set(params string[] rows)
		{
			Gameboard.instance.ClearGameboard();
			for (int i = 0; i < rows.Length; i++) {
				for (int c = 0; c < rows[i].Length; c++) {
					char ch = rows[i][c];
					int r = rows.Length - 1 - i;
					if (char.IsUpper(ch)) Gameboard.instance.AddVirus(VirusManager.instance.virusPrefabs[(int)C(ch) - 1], c, r);
					else if (ch != '.') Gameboard.instance.AddItem(Spawner.instance.pillHalfPrefab, c, r).GetComponent<PillHalf>().setColor(C(ch));
				}
			}
			VirusManager.instance.UpdatePortraits();
		}

		/// <summary>Makes the pieces at two cells the halves of one landed pill.</summary>
		private static void Pair(int c1, int r1, int c2, int r2)
		{
			PillHalf[] halves = Gameboard.instance.GetComponentsInChildren<PillHalf>();
			PillHalf a = halves.First(h => h.transform.localPosition == new Vector3(c1, r1, 0));
			PillHalf b = halves.First(h => h.transform.localPosition == new Vector3(c2, r2, 0));
			a.partner = b;
			b.partner = a;
		}

		/// <summary>A level loaded into Game Play, its dialog started and its viruses placed; during "Go!" the board set and the first pill's colours; returns as that pill spawns.</summary>
		private string Level(int level, string first, params string[] rows)
		{
			Start();
			GameSceneDirector.LevelNum = level;
			Engine.LoadScene(2);
			if (Do("wait 1.1").Contains("[Start]")) Do("tap Start");
			Assert.Contains("Go!", Do("wait 0.5"));
			return Go(first, rows);
		}

		private static string Go(string first, params string[] rows)
		{
			Set(rows);
			Spawner.instance.SetNextPill(C(first[0]), C(first[1]));
			return Spawned();
		}

		/// <summary>Frames until a new pill spawns (at most 10 s); the screen then.</summary>
		private static string Spawned()
		{
			Pill old = Find<Pill>();
			for (int i = 0; i < 450 && (Find<Pill>() == null || Find<Pill>() == old); i++) Engine.Frame();
			return Session.Screen();
		}

		/// <summary>The next pill's colours set; the falling one moved by the taps and dropped; returns as the next one spawns.</summary>
		private string Drop(string next, params string[] taps)
		{
			Spawner.instance.SetNextPill(C(next[0]), C(next[1]));
			Do(taps);
			Do("tap Down 15");
			return Spawned();
		}

		/// <summary>Frames until the falling pill moves down a row.</summary>
		private static int FallFrames()
		{
			Transform half = Find<Pill>().first.transform;
			float row = half.localPosition.y;
			int frames = 0;
			for (; half.localPosition.y == row; frames++) Engine.Frame();
			return frames;
		}

		/// <summary>The screen's board rows from row n - 1 down to row 0.</summary>
		private static string Bottom(string screen, int n)
		{
			string[] lines = screen.TrimEnd('\n').Split('\n');
			return string.Join("\n", lines.Skip(lines.Length - n));
		}

		private static LevelDataObscured Record()
		{
			return PlayerGameData.instance.GetCurrentLevelData();
		}

		[Fact]
		public void PillLimitLevelPlaysThroughTapsAndItsWinIsShownAndSaved()
		{
			Start();
			ToGrid();
			Do("tap 1", "tap Play");
			string screen = Do("wait 1");
			Assert.Contains("== Game Play ==\nLevel 1\nPills: 18\nScore 0\nCombo 0/2\nBlue 0\nGreen 0\nNext: bb\n", screen);
			Assert.Contains("Eradicate", screen);
			Assert.DoesNotContain("[Start]", screen);
			Assert.Contains("[Start]", Do("wait 0.5"));

			screen = Do("tap Start", "wait 0.3");
			Assert.Contains("Blue 2\nGreen 2\nNext: bb\nGo!\n", screen);
			Assert.Equal(".....G..\n.......B\n...G..B.\n........\n........", Bottom(screen, 5));
			screen = Do("wait 1");
			Assert.Contains("Next: bg\n", screen);
			Assert.StartsWith("...bb...\n........\n", Bottom(screen, 16));

			// turns: below, left, then above is off the board; moves stop at the edge
			Assert.StartsWith("...b....\n...b....\n", Bottom(Do("tap Rotate"), 16));
			Assert.StartsWith("..bb....\n........\n", Bottom(Do("tap Rotate"), 16));
			Assert.StartsWith("..bb....\n", Bottom(Do("tap Rotate"), 16));
			Assert.StartsWith("bb......\n", Bottom(Do("tap Left 5"), 16));
			Spawner.instance.SetNextPill(BlockColor.Blue, BlockColor.Blue);
			screen = Do("tap Down 15");
			Assert.Contains("Pills: 18\n", screen);
			Assert.EndsWith("...G..B.\n........\nbb......\n", screen);
			screen = Do("wait 2");
			Assert.Contains("Pills: 17\n", screen);
			Assert.StartsWith("...bb...\n", Bottom(screen, 16));

			Set("BB......");
			screen = Do("tap Left", "tap Down 15", "wait 2");
			Assert.Contains("Score 200\n", screen);
			Assert.Contains("Level Completed!\n17 Extra Pill / Bonus\n", screen);
			screen = Do("wait 3.5");
			Assert.Contains("Score 1,050\n", screen);
			Assert.Contains("17 Extra Pill / Bonus +850\n", screen);
			screen = Do("wait 4");
			Assert.Contains("== Levels ==\nNew High Score!\nLevel 1\n(3 stars)\n1,050\n", screen);
			PlayerGameData.instance.ClearAll(true);
			LevelData saved = PlayerGameData.instance.GetLevelDataList().GetLevelData(1);
			Assert.Equal(3, saved.stars);
			Assert.Equal(1050, saved.score);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void TimeLimitLevelCountsDownPaysItsSecondsAndEndsBelowZero()
		{
			Start();
			for (int l = 1; l <= 3; l++) Saved(l, 400, 1);
			ToGrid();
			Do("tap 4", "tap Play");
			string screen = Do("wait 1.5");
			Assert.Contains("Level 4\nTime 02:00\n", screen);
			Assert.Contains("Time is limited.", screen);
			Do("tap Start", "wait 0.5");
			Assert.Contains("Time 02:00\n", Go("bb", "BB......"));
			Assert.Contains("Time 01:59\n", Do("wait 1"));
			screen = Do("tap Left", "tap Down 15", "wait 1.5");
			Assert.Contains("Score 200\n", screen);
			Assert.Contains("Level Completed!\n119 Extra Seconds / Bonus\n", screen);
			Assert.Contains("(3 stars)\n3,175\n", Do("wait 10"));

			Level(4, "bg", "B.......");
			Assert.Contains("Time 00:01\n", Do("wait 119"));
			screen = Do("wait 1");
			Assert.Contains("Time 00:00\n", screen);
			Assert.DoesNotContain("You ran out of time", screen);
			Assert.Contains("You ran out of time\n", Do("wait 1"));
			Assert.Contains("Level 4 Failed: / You ran out of time\n", Do("wait 2"));
			Assert.False(Record().completed);
		}

		[Fact]
		public void PiecesUpToTheSpawnCellsOverflowTheBoard()
		{
			string[] rows = new string[16];
			rows[0] = "........";
			for (int r = 1; r < 16; r++) rows[r] = r % 2 == 0 ? "...bg..." : "...gb...";
			rows[15] = "B..bg...";
			string screen = Level(3, "bg", rows);
			Assert.StartsWith("...bg...\n...gb...\n", Bottom(screen, 16));
			screen = Do("tap Down", "wait 1.7");
			Assert.Contains("Gameboard Overflowed\n", screen);
			Assert.Contains("Pills: 36\n", screen);
			Assert.Contains("Level 3 Failed: / Gameboard Overflowed\n", Do("wait 2"));
			Assert.Equal("Gameboard Overflowed", Record().gameOverReason);
		}

		[Fact]
		public void ThreatenedGreenVirusBecomesASporeThatASecondDoseKillsOrThatMoves()
		{
			string screen = Level(2, "gg",
				"g.......",
				"g...b...",
				"Gg..Gb.B");
			Assert.Contains("Level 2\nPills: 18\n", screen);
			// both green viruses in the run with the pill survive as spores
			screen = Drop("gg", "tap Left");
			Assert.Contains("Score 0\n", screen);
			Assert.Contains("Green 2\n", screen);
			Assert.Equal("g.......\ng...b...\n*...*b.B", Bottom(screen, 3));
			// the second dose kills the spore; the other one counts on
			screen = Drop("bg", "tap Rotate", "tap Left 3");
			Assert.Contains("Score 100\nCombo 0/2\nBlue 1\nGreen 1\n", screen);
			Assert.Equal("........\n....b...\n....*b.B", Bottom(screen, 3));
			string[] fill = { "gb", "bg", "gb", "bb" };
			for (int i = 0; i < 3; i++) Assert.EndsWith("....*b.B\n", Drop(fill[i], "tap Right 3"));
			// its fifth pill: it moves to its only free neighbour
			Assert.EndsWith("...*.b.B\n", Drop(fill[3], "tap Right 3"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void ARunLeftOfSporesThatSurviveTheirFirstDoseEndsTheClear()
		{
			// the pill's g ends a run of green viruses that turn spores, its b a run of blue ones that die
			Level(2, "gb", "GGGG....", ".....B..", ".....B..", ".....B..");
			string screen = Drop("bb", "tap Right");
			Assert.Contains("Pills: 17\n", screen);
			Assert.Contains("Score 450\n", screen);
			Assert.Equal(2, (int)Record().comboSize);
			Assert.Equal("****....\n........", Bottom(screen, 4).Substring(0, 17));
		}

		[Fact]
		public void ComboLevelFillsTheMeterAndRatesByComboCount()
		{
			Start();
			for (int l = 1; l <= 4; l++) Saved(l, 400, 1);
			ToGrid();
			Do("tap 5", "tap Play");
			Assert.Contains("Max out", Do("wait 1.5"));
			Do("tap Start", "wait 0.5");
			Go("bb", "...BB...", "b..BB...", "B..BB...");
			// two runs at once: 6 x 100 + 6 x (2 - 1) x 50
			string screen = Drop("bb", "");
			Assert.Contains("Score 900\nCombo 1/2\n", screen);
			Assert.Equal("........\nb.......\nB.......", Bottom(screen, 3));
			screen = Do("tap Rotate", "tap Left 3", "tap Down 15", "wait 2");
			Assert.Contains("Score 1,000\nCombo 1/2\n", screen);
			Assert.Contains("63 Extra Pill / Bonus\n", screen);
			Assert.Equal(1, (int)Record().comboCount);
			Assert.Equal(2, (int)Record().comboSize);
			// 4,150 points would be 3 stars; one combo is 2
			Assert.Contains("Level 5\n(2 stars)\n4,150\n", Do("wait 15"));
		}

		[Fact]
		public void Chapter1Level5TrainingButtonLoadsTrainingB()
		{
			Start();
			GameSceneDirector.LevelNum = 5;
			Engine.LoadScene(2);
			Assert.Contains("[Start]\nStart\n[Training]\nTraining\n", Do("wait 1.1"));
			string screen = Do("tap Training", "wait 1");
			Assert.Contains("== Game Play ==\nTraining\n", screen);
			Assert.Contains("Chains\n", screen);
			Assert.True(GameSceneDirector.IsTraining);
			Assert.NotNull(Find<TrainingLevelB>());
		}

		[Fact]
		public void RunsOfFourClearLoosePiecesFallAndAChainScoresAsOneCombo()
		{
			Level(3, "bb",
				".g......",
				".g......",
				"Bg.....g",
				"Bb...bgg",
				".G.ggg.G");
			Pair(1, 3, 1, 4);
			Pair(5, 1, 6, 1);
			// b b b b across kills B; the lone g and the g pair fall onto G: g g g down kills it;
			// the B above stays, the pair held by one half stays, the threes stay
			string screen = Drop("bg", "tap Left");
			Assert.Equal("........\nB......g\n.....bgg\n...ggg.G", Bottom(screen, 4));
			Assert.Contains("Score 300\nCombo 1/2\nBlue 1\nGreen 1\n", screen);
			Assert.Equal(1, (int)Record().comboCount);
			Assert.Equal(2, (int)Record().comboSize);
			Assert.Equal(2, (int)Record().killSize);
		}

		[Fact]
		public void VelocitySetsTheFallAndTheLastPillIsJudgedBeforeThePillsRunOut()
		{
			foreach (bool win in new[] { false, true }) {
				Level(1, "bg", ".......g", ".......g", win ? ".......G" : "......BG");
				Assert.Equal(75, FallFrames());
				string[] taps = { "tap Left 3", "tap Left", "tap Right" };
				string screen = null;
				for (int i = 1; i <= 17; i++) screen = Drop(i < 17 ? (i / 3 % 2 == 0 ? "bg" : "gb") : "gg", taps[(i - 1) % 3]);
				Assert.Contains("Pills: 1\n", screen);
				Assert.Equal(32, FallFrames());
				screen = Do("tap Rotate", "tap Right 4", "tap Down 15", "wait 1.5");
				Assert.Contains("Score 100\n", screen);
				Assert.EndsWith(win ? "bgbgbg..\n" : "bgbgbgB.\n", screen);
				Assert.Contains(win ? "Level Completed!\n1 Extra Pill / Bonus\n" : "You ran out of pills\n", screen);
				// the stars come from the score: 150 is under the first star's 400
				if (win) Assert.Contains("Level 1\n(0 stars)\n150\n", Do("wait 7"));
			}
		}
	}
}
