/*
 * Plays the three training sets through text commands and checks the board after each lesson.
 * Cells reads the board from the tail of the screen text, and Outlines lists the hint sprites on
 * the game board. Lesson asserts that a lesson is showing with no "Next: " prompt and no outline,
 * then returns its cells. AssertDone checks that the level screen is back, that the
 * completed-training flag is saved to disk and that no errors were logged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TrainingTests : GameTest
	{
		/// <summary>The board's taken cells, top row first: letter, column, row.</summary>
		private static string Cells(string screen)
		{
			// The board is the last 144 characters, 16 rows of 8 cells each followed by a newline.
			// Rows are numbered from the bottom, so "b315" is letter b, column 3, row 15, the top
			// row.
			string[] rows = screen.Substring(screen.Length - 144).Split('\n');
			List<string> cells = new List<string>();
			for (int r = 0; r < 16; r++) {
				for (int c = 0; c < 8; c++) if (rows[r][c] != '.') cells.Add(rows[r][c] + "" + c + (15 - r));
			}
			return string.Join(" ", cells);
		}

		/// <summary>The hint outlines on the board: kind and cell.</summary>
		private static string Outlines()
		{
			// The sprite name and the local x and y are joined with no separator between them.
			return string.Join(" ", Gameboard.instance.GetComponentsInChildren<UISprite>().Select(o => o.spriteName + o.transform.localPosition.x + o.transform.localPosition.y));
		}

		private void AssertDone(string screen)
		{
			Assert.Contains("== Levels ==\nChapter 1\n", screen);
			Assert.True(LevelDataList.GetFromDisk().isTrainingCompleted);
			Assert.Empty(Engine.Errors);
		}

		private string Lesson(string screen, string name)
		{
			Assert.Contains(name + "\n", screen);
			Assert.DoesNotContain("Next: ", screen);
			Assert.Equal("", Outlines());
			return Cells(screen);
		}

		[Fact]
		public void TrainingASolvedLessonByLesson()
		{
			Start();
			ToGrid();
			Assert.Contains("Training\n[A]\n[B]\n[C]\n[Back]\n", Do("tap Training"));
			Assert.Contains("Controls\n", Do("tap A", "wait 2"));
			Assert.Contains("[Button1]\nStart Training\n[Skip]\n", Do("tap Next"));
			string s = Do("tap Start Training", "wait 1.2");
			Assert.Equal("b315 b415 b30 b40", Lesson(s, "Lesson 1"));
			s = Do("tap Right 2", "tap Down 16", "wait 3.2");
			Assert.Equal("b314 g414 b72 b71 b70", Lesson(s, "Lesson 2"));
			s = Do("tap Down", "tap Rotate 3", "tap Right 4", "tap Down 16", "wait 3.2");
			Assert.Equal("g314 b414 b10 B20 B40", Lesson(s, "Lesson 3"));
			AssertDone(Do("tap Rotate", "tap Down 16", "wait 4"));
		}

		[Fact]
		public void TrainingBFromLevel5sTrainingButtonSolvedLessonByLesson()
		{
			Start();
			// With level 4 saved, the test can open level 5, whose Training button leads to the
			// Chains lessons.
			Saved(4, 400, 1);
			ToGrid();
			Do("tap 5", "tap Play", "wait 2");
			string s = Do("tap Training", "wait 2");
			Assert.Contains("Chains\n", s);
			s = Do("tap Start", "wait 1.2");
			Assert.Equal("b315 g415 B67 b66 B65 g30 G40 G60", Lesson(s, "Lesson 1"));
			s = Do("tap Rotate 2", "tap Right 3", "tap Down 16", "wait 4");
			Assert.Equal("g314 g414 g45 G34 G44 g33 G32", Lesson(s, "Lesson 2"));
			// The board is read right after the second drop with no wait, so Cells is used instead
			// of Lesson. The board still holds both placed pills.
			s = Do("tap Down 16", "wait 1", "tap Rotate", "tap Right", "tap Down 16");
			Assert.Equal("g48 g47 g36 g46 g45 G34 G44 g33 G32", Cells(s));
			AssertDone(Do("wait 4"));
		}

		[Fact]
		public void TrainingCSolvedWithTwoPills()
		{
			Start();
			ToGrid();
			Assert.Contains("Plan Ahead\n", Do("tap Training", "tap C", "wait 2"));
			string s = Do("tap Start", "wait 1.2");
			Assert.Equal("g315 g415 B58 b57 B56 g45 G34 G44 g33 G32", Lesson(s, "Lesson 1"));
			s = Do("tap Down 16", "wait 1");
			// Only the leading cells are fixed. A new pill appears at the top while the dropped
			// one sits at columns 3 and 4, row 6.
			Assert.StartsWith("b315 g415 B58 b57 g36 g46 B56", Cells(s));
			AssertDone(Do("tap Rotate 2", "tap Right 2", "tap Down 16", "wait 4"));
		}

		[Fact]
		public void WrongPlacementRedrawsTheLessonWithItsOutlineThenItCanBeSolved()
		{
			Start();
			ToGrid();
			Do("tap Training", "tap A", "wait 2", "tap Next", "tap Start Training", "wait 1.2");
			// Dropping without moving stays on Lesson 1, redrawn with one outline. Moving right
			// twice then reaches Lesson 2, where no outline is shown.
			string s = Do("tap Down 16", "wait 3.2");
			Assert.Contains("Lesson 1\n", s);
			Assert.Equal("b314 b414 b30 b40", Cells(s));
			Assert.Equal("pill_outline_horizontal50", Outlines());
			s = Do("tap Right 2", "tap Down 16", "wait 3.2");
			Assert.Contains("Lesson 2\n", s);
			Assert.Equal("", Outlines());

			// the two-pill lesson: a wrong first pill, then the outline for each pill in turn
			ResetStatics();
			Start();
			ToGrid();
			Do("tap Training", "tap C", "wait 2", "tap Start", "wait 1.2");
			s = Do("tap Left", "tap Down 16", "wait 3.2");
			// Each wrong or pending pill in the two-pill lesson shows its own outline in turn.
			Assert.Equal("pill_outline_horizontal36", Outlines());
			Assert.Equal("g314 g414 B58 b57 B56 g45 G34 G44 g33 G32", Cells(s));
			Do("tap Down 16", "wait 2");
			Assert.Equal("pill_outline_horizontal49", Outlines());
			AssertDone(Do("tap Rotate 2", "tap Right 2", "tap Down 16", "wait 4"));
		}

		[Fact]
		public void SkipEndsTheTraining()
		{
			Start();
			ToGrid();
			Do("tap Training", "tap A", "wait 2");
			AssertDone(Do("tap Skip", "wait 1"));
		}
	}
}
