using System;
using System.Linq;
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

		/// <summary>Replaces the board by the rows (top first, the last is row 0; upper case a virus, lower case a piece).</summary>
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

		/// <summary>The next pill's colours, then the falling one moved by the taps and dropped until it has landed and the board settled.</summary>
		private string Drop(string next, params string[] taps)
		{
			if (next != null) Spawner.instance.SetNextPill(C(next[0]), C(next[1]));
			Do(taps);
			return Do("tap Down 15", "wait 2.5");
		}

		private static void Pair(int c1, int r1, int c2, int r2)
		{
			PillHalf[] halves = Gameboard.instance.GetComponentsInChildren<PillHalf>();
			PillHalf a = halves.First(h => h.transform.localPosition == new Vector3(c1, r1, 0));
			PillHalf b = halves.First(h => h.transform.localPosition == new Vector3(c2, r2, 0));
			a.partner = b;
			b.partner = a;
		}

		/// <summary>The screen's board rows from row n - 1 down to row 0.</summary>
		private static string Bottom(string screen, int n)
		{
			string[] lines = screen.TrimEnd('\n').Split('\n');
			return string.Join("\n", lines.Skip(lines.Length - n));
		}

		/// <summary>A level loaded into Game Play, its dialog started, its viruses placed; during "Go!" the board set and the first pill's colours; returns as that pill spawns.</summary>
		private string Level(int level, string first, params string[] rows)
		{
			Start();
			GameSceneDirector.LevelNum = level;
			Engine.LoadScene(2);
			if (Do("wait 1.1").Contains("[Start]")) Do("tap Start");
			Assert.Contains("Go!", Do("wait 0.5"));
			Set(rows);
			Spawner.instance.SetNextPill(C(first[0]), C(first[1]));
			return Spawned();
		}

		/// <summary>Frames until a new pill spawns; the screen then.</summary>
		private static string Spawned()
		{
			Pill old = Find<Pill>();
			while (Find<Pill>() == null || Find<Pill>() == old) Engine.Frame();
			return Host.Session.Screen();
		}

		/// <summary>Frames from now until the falling pill moves down a row.</summary>
		private static int FallFrames()
		{
			Transform half = Find<Pill>().first.transform;
			float row = half.localPosition.y;
			int frames = 0;
			for (; half.localPosition.y == row; frames++) Engine.Frame();
			return frames;
		}

		private static void Log(object o) { System.IO.File.AppendAllText("/tmp/gp5.log", o + "\n"); }

		private static LevelDataObscured Record()
		{
			return PlayerGameData.instance.GetCurrentLevelData();
		}

		[Fact]
		public void Chain()
		{
			string s = Level(3, "bb",
				".g......",
				".g......",
				"Bg.....g",
				"Bb...bgg",
				".G.ggg.G");
			Pair(1, 3, 1, 4); Pair(5, 1, 6, 1);
			Log(s);
			Log(Do("tap Left", "tap Down 15", "wait 1.7"));
			Log(Do("wait 0.3"));
			Log(Do("wait 0.3"));
			Log(Do("wait 0.3"));
			Log(Record().comboCount + " " + Record().comboSize + " " + Record().killSize + " " + Record().score);
		}

		[Fact]
		public void Limits()
		{
			foreach (string last in new[] { "gg", "bb" }) {
				Log(Level(1, "bg", "......BG"));
				Log(FallFrames());
				string[] taps = { "tap Left 3", "tap Left", "tap Right" };
				for (int i = 0; i < 17; i++) {
					int n = i + 1;
					Log(Drop(n < 17 ? (n / 3 % 2 == 0 ? "bg" : "gb") : last, taps[i % 3]));
				}
				Log(FallFrames());
				Log(Drop(null, "tap Rotate", "tap Right 4"));
				Log(Do("wait 5"));
			}
		}

		[Fact]
		public void Overflow()
		{
			string[] rows = new string[16];
			rows[0] = "........";
			for (int r = 1; r < 16; r++) rows[r] = r % 2 == 0 ? "...bg..." : "...gb...";
			rows[15] = "B..bg...";
			Log(Level(3, "bg", rows));
			Log(Do("tap Down"));
			Log(Do("wait 1.7"));
			Log(Do("wait 2"));
			Log(Record().gameOverReason + Record().completed);
		}

		[Fact]
		public void Time()
		{
			Start();
			for (int l = 1; l <= 3; l++) Saved(l, 400, 1);
			ToGrid();
			Do("tap 4", "tap Play");
			Log(Do("wait 1.5"));
			Do("tap Start");
			Log(Do("wait 0.5"));
			Set("BB......");
			Spawner.instance.SetNextPill(BlockColor.Blue, BlockColor.Blue);
			Log(Spawned());
			Log(Do("wait 1"));
			Log(Do("tap Left", "tap Down 15", "wait 1.5"));
			Log(Do("wait 10"));
			Log(Do("wait 10"));
			Log(Level(4, "bg", "B......."));
			Log(Do("wait 119"));
			Log(Do("wait 1"));
			Log(Do("wait 1"));
			Log(Do("wait 2"));
		}

		[Fact]
		public void Combo()
		{
			Start();
			for (int l = 1; l <= 4; l++) Saved(l, 400, 1);
			ToGrid();
			Do("tap 5", "tap Play");
			Log(Do("wait 1.5"));
			Do("tap Start");
			Log(Do("wait 0.5"));
			Set("...BG...", "...BG...", "b..BG...", "B..BG...");
			Spawner.instance.SetNextPill(BlockColor.Blue, BlockColor.Green);
			Log(Spawned());
			Log(Drop("bb", ""));
			Log(Drop(null, "tap Rotate", "tap Left 3"));
			Log(Do("wait 10"));
			Log(Do("wait 10"));
		}

		[Fact]
		public void Training()
		{
			Start();
			GameSceneDirector.LevelNum = 5;
			Engine.LoadScene(2);
			Log(Do("wait 1.1"));
			Log(Do("tap Training", "wait 1"));
			Log(GameSceneDirector.IsTraining + " " + (Find<TrainingLevelB>() != null));
		}

		[Fact]
		public void Spores()
		{
			string s = Level(2, "gg",
				"g.......",
				"g...b...",
				"Gg..Gb.B");
			Log(s);
			Log(Drop("gg", "tap Left"));
			Log(Drop("bg", "tap Rotate", "tap Left 3"));
			Log(Drop("gb", "tap Right 3"));
			Log(Drop("bg", "tap Right 3"));
			Log(Drop("gb", "tap Right 3"));
			Log(Drop("bg", "tap Right 3"));
		}

		[Fact]
		public void PillLimitLevelPlaysThroughTapsAndItsWinIsShownAndSaved()
		{
			Start();
			ToGrid();
			Do("tap 1", "tap Play");
			string screen = Do("wait 0.5");
			Assert.Contains("== Game Play ==\nLevel 1\nPills: 18\nScore 0\nCombo 0/2\n", screen);
			Assert.Contains("Eradicate", screen);
			Assert.DoesNotContain("[Start]", screen);
			screen = Do("wait 1");
			Log(screen);
			{ var t = Host.Session.FindTappable("Start"); string p = ""; for (var x = t.transform; x != null; x = x.parent) p = x.name + "/" + p; Log(p + " " + t.activeInHierarchy); }
			screen = Do("tap Start", "wait 0.3");
			Log(screen);
			screen = Do("wait 1");
			Log(screen);
			Spawner.instance.SetNextPill(BlockColor.Blue, BlockColor.Blue);
			Log(Do("tap Left", "tap Rotate"));
			Log(Do("tap Down 15"));
			Log(Do("wait 2"));
			Set("BB......");
			Log(Do("tap Left", "tap Down 15", "wait 2"));
			Log(Do("wait 5"));
			Log(Do("wait 5"));
			Log(Do("wait 5"));
		}
	}
}
