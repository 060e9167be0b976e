/*
 * Builds the game-play scene in code and registers the prefabs its level code loads.
 * RegisterPrefabs fills the static prefab fields, and Build, Training and the chapter set-up read
 * them, so RegisterPrefabs must run before Build. Within RegisterPrefabs the piece, virus and
 * outline prefabs are made first because the training prefabs copy them. Training and Lessons give
 * each training prefab an FSM whose states call methods on the level by name and move on its
 * dialog events. BoardText draws Gameboard.instance as one character per cell for the screen
 * print.
 */
using System.Text;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using MyEnums;
using UnityEngine;

namespace Host
{
	/// <summary>Scene 2, "Game Play": the director with its labels, the board, the spawner, the managers and the control buttons; and the prefabs that the level code loads.</summary>
	public static class GamePlayScene
	{
		/// <summary>
		/// These are set once by RegisterPrefabs and shared by every chapter, training prefab and
		/// the spawner.
		/// </summary>
		private static GameObject pillHalfPrefab, outlineHorizontal, outlineVertical;
		private static GameObject[] virusPrefabs;

		/// <summary>The piece, virus and outline prefabs, Chapter1..Chapter5 and TrainingLevelA..C.</summary>
		public static void RegisterPrefabs()
		{
			pillHalfPrefab = Engine.Prefab("PillHalf");
			pillHalfPrefab.AddComponent<PillHalf>();

			// There is one prefab per colour value from 1 to 5, cast from the index, so value 0
			// never gets a virus. The training levels take index 0 as their blue prefab and index
			// 1 as their green prefab.
			virusPrefabs = new GameObject[5];
			for (int i = 0; i < virusPrefabs.Length; i++) {
				BlockColor color = (BlockColor)(i + 1);
				virusPrefabs[i] = Engine.Prefab("Virus" + color);
				virusPrefabs[i].AddComponent<Virus>().color = color;
			}

			// hint outlines: no piece, no virus, so they take no cell
			outlineHorizontal = Engine.Prefab("PillOutlineHorizontal");
			// The outlines get only a sprite, with no PillHalf or Virus, so BoardText never draws
			// them.
			outlineHorizontal.AddComponent<UISprite>().spriteName = "pill_outline_horizontal";
			outlineVertical = Engine.Prefab("PillOutlineVertical");
			outlineVertical.AddComponent<UISprite>().spriteName = "pill_outline_vertical";

			// These arrays are shared by reference between the chapters that use them.
			BlockColor[] twoColors = { BlockColor.Blue, BlockColor.Green };
			BlockColor[] threeColors = { BlockColor.Blue, BlockColor.Green, BlockColor.Purple };

			GameObject prefab = Engine.Prefab("Chapter1");
			LevelsChapter1 chapter1 = prefab.AddComponent<LevelsChapter1>();
			chapter1.colors = twoColors;
			// A null title and message become empty labels, so Chapter 1's dialog shows only its
			// images and buttons.
			chapter1.tutorialDialog = Dialog(prefab.transform, "Start", null, null);
			Transform dialog = chapter1.tutorialDialog.transform;
			chapter1.dialogImageDr = Ui.Add<UISprite>("ImageDr", dialog).gameObject;
			chapter1.dialogImage1 = Ui.Add<UISprite>("Image1", dialog).gameObject;
			chapter1.dialogImage2 = Ui.Add<UISprite>("Image2", dialog).gameObject;
			// The button row is the UITable that Dialog made; the Training button sits beside
			// button 1 in it.
			chapter1.dialogButtonRow = chapter1.tutorialDialog.buttons.GetComponent<UITable>();
			chapter1.trainButton = Ui.Button("Training", chapter1.dialogButtonRow.transform, chapter1, "StartTrainingLevel").gameObject;
			Ui.Label("Label", chapter1.trainButton.transform, "Training");

			prefab = Engine.Prefab("Chapter2");
			LevelsChapter2 chapter2 = prefab.AddComponent<LevelsChapter2>();
			chapter2.colors = twoColors;
			chapter2.tutorialDialog = Dialog(prefab.transform, "Start", "Chapter 2",
				"[282828]More viruses, and [007700]Freenie Greenie[-] turns into a spore from the first level on. Kill the spores before they [990000]MOVE[-].[-]");

			prefab = Engine.Prefab("Chapter3");
			LevelsChapter3 chapter3 = prefab.AddComponent<LevelsChapter3>();
			chapter3.colors = threeColors;
			chapter3.tutorialDialog = Dialog(prefab.transform, "Start", "Chapter 3",
				"[282828]A [772299]purple[-] virus joins in, and it can survive your pills as a spore. Use a [2255dd]SECOND DOSE[-].[-]");

			prefab = Engine.Prefab("Chapter4");
			LevelsChapter4 chapter4 = prefab.AddComponent<LevelsChapter4>();
			chapter4.colors = threeColors;
			chapter4.tutorialDialog = Dialog(prefab.transform, "Start", null, null);

			prefab = Engine.Prefab("Chapter5");
			LevelsChapter5 chapter5 = prefab.AddComponent<LevelsChapter5>();
			chapter5.colors = threeColors;
			chapter5.tutorialDialog = Dialog(prefab.transform, "Start", null, null);

			// Training A's dialog starts with an empty title and message.
			TrainingLevelA trainingA = Training<TrainingLevelA>("A", null, null);
			trainingA.blueVirusPrefab = virusPrefabs[0];
			trainingA.greenVirusPrefab = virusPrefabs[1];
			PlayMakerFSM fsm = trainingA.GetComponent<PlayMakerFSM>();
			// Controls leads to Controls 2 and then to Lesson 1 on ClickedDialogButton, and Skip
			// from either goes to Done. Lesson 1 and Done are named by string here before Lessons
			// adds them.
			fsm.AddState("Controls").AddCall(trainingA, "ShowControlsMessage").AddTransition("ClickedDialogButton", "Controls 2").AddTransition("Skip", "Done");
			fsm.AddState("Controls 2").AddCall(trainingA, "ShowControlsMessage2").AddTransition("ClickedDialogButton", "Lesson 1").AddTransition("Skip", "Done");
			// The lesson counts are 3 for A, 2 for B and 1 for C, and each needs a matching
			// DrawLesson method on its level.
			Lessons(fsm, trainingA, 3);

			TrainingLevelB trainingB = Training<TrainingLevelB>("B", "Chains",
				"[282828]Pieces left without support fall, and can clear more viruses on their way down: a [2255dd]CHAIN[-].[-]");
			trainingB.blueVirusPrefab = virusPrefabs[0];
			trainingB.greenVirusPrefab = virusPrefabs[1];
			fsm = trainingB.GetComponent<PlayMakerFSM>();
			// B and C go from one Intro state straight to Lesson 1, with no controls pages.
			fsm.AddState("Intro").AddTransition("ClickedDialogButton", "Lesson 1").AddTransition("Skip", "Done");
			Lessons(fsm, trainingB, 2);

			TrainingLevelC trainingC = Training<TrainingLevelC>("C", "Plan Ahead",
				"[282828]Use [ff7700]two pills[-]: the first one sets up the second to clear both colours.[-]");
			trainingC.blueVirusPrefab = virusPrefabs[0];
			trainingC.greenVirusPrefab = virusPrefabs[1];
			fsm = trainingC.GetComponent<PlayMakerFSM>();
			fsm.AddState("Intro").AddTransition("ClickedDialogButton", "Lesson 1").AddTransition("Skip", "Done");
			Lessons(fsm, trainingC, 1);
		}

		/// <summary>A training prefab: the level, its FSM (states added by the caller), its dialog with button 1 and Skip, and the piece and outline prefabs.</summary>
		private static T Training<T>(string letter, string title, string message) where T : TrainingLevelAbstract
		{
			// The prefab name is TrainingLevel followed by the letter, so "A" gives
			// TrainingLevelA.
			GameObject prefab = Engine.Prefab("TrainingLevel" + letter);
			T level = prefab.AddComponent<T>();
			// The FSM is left empty; the caller adds its states after this returns.
			prefab.AddComponent<PlayMakerFSM>();
			level.tutorialDialog = Dialog(prefab.transform, "Button1", title, message);
			// Skip goes into the same button row as button 1 and calls the level, not the dialog.
			UIButton skip = Ui.Button("Skip", level.tutorialDialog.buttons.transform, level, "ClickedDialogSkipButton");
			Ui.Label("Label", skip.transform, "Skip");
			// These fields only hold prefabs if the statics were set earlier in RegisterPrefabs.
			level.pillHalfPrefab = pillHalfPrefab;
			level.pillOutlineHorizontal = outlineHorizontal;
			level.pillOutlineVertical = outlineVertical;
			return level;
		}

		/// <summary>Lesson 1..count: Success goes on to the next lesson (after the last, to Done), Failed draws the lesson again, Skip goes to Done; Done marks training completed and loads the Levels scene.</summary>
		private static void Lessons(PlayMakerFSM fsm, TrainingLevelAbstract level, int count)
		{
			// For example, with count 2, Lesson 1 on Success goes to Lesson 2 and Lesson 2 on
			// Success goes to Done. Failed re-enters the same lesson so it is drawn again.
			for (int i = 1; i <= count; i++) {
				fsm.AddState("Lesson " + i).AddCall(level, "DrawLesson" + i)
					.AddTransition("Success", i < count ? "Lesson " + (i + 1) : "Done")
					.AddTransition("Failed", "Lesson " + i)
					.AddTransition("Skip", "Done");
			}
			// In Done, SetTrainingCompleted runs before the LoadLevel action that loads the Levels
			// scene.
			fsm.AddState("Done").AddCall(level, "SetTrainingCompleted").AddAction(new LoadLevel { levelName = "Levels" });
		}

		/// <summary>A dialog with its title, message and button row; button 1 (named as given, labelled "Start") runs the dialog's handler.</summary>
		private static TutorialDialog Dialog(Transform parent, string buttonName, string title, string message)
		{
			TutorialDialog dialog = Ui.Add<TutorialDialog>("TutorialDialog", parent);
			dialog.titleLabel = Ui.Label("Title", dialog.transform, title ?? "");
			dialog.messageLabel = Ui.Label("Message", dialog.transform, message ?? "");
			dialog.buttons = Ui.Add<UITable>("Buttons", dialog.transform).gameObject;
			UIButton button1 = Ui.Button(buttonName, dialog.buttons.transform, dialog, "ClickedButton1");
			// The label always reads "Start", even when the button is named "Button1" in a
			// training dialog.
			dialog.button1Label = Ui.Label("Label", button1.transform, "Start");
			return dialog;
		}

		public static void Build()
		{
			Transform root = Ui.Node("UI Root", null).transform;

			BackgroundPanel background = Ui.Add<BackgroundPanel>("Background", root);
			background.defaultBackground = Ui.Node("DefaultBackground", background.transform);
			background.overlay = Ui.Add<UISprite>("Overlay", background.defaultBackground.transform);
			// The alternative background starts inactive.
			background.altBackground = Ui.Node("AltBackground", background.transform, false);

			GameSceneDirector director = Ui.Add<GameSceneDirector>("GameSceneDirector", root);
			director.levelLabel = Ui.Label("LevelText", root);
			director.constraintBackground = Ui.Add<UISprite>("Constraint", root);
			director.constraintLabel = Ui.Label("ConstraintText", director.constraintBackground.transform);

			ScoreManager score = Ui.Add<ScoreManager>("ScoreManager", root);
			score.scoreLabel = Ui.Label("Score", score.transform);
			score.meterLabel = Ui.Label("ComboMeter", score.transform);

			VirusManager viruses = Ui.Add<VirusManager>("VirusManager", root);
			viruses.virusPrefabs = virusPrefabs;
			// There is one portrait label per virus prefab, each hidden at the start.
			viruses.portraits = new UILabel[virusPrefabs.Length];
			for (int i = 0; i < virusPrefabs.Length; i++) {
				viruses.portraits[i] = Ui.Label("Portrait" + (BlockColor)(i + 1), viruses.transform);
				viruses.portraits[i].gameObject.SetActive(false);
			}

			Spawner spawner = Ui.Add<Spawner>("Spawner", root);
			// The spawner uses the same pill-half prefab as the training levels.
			spawner.pillHalfPrefab = pillHalfPrefab;
			spawner.preview = Ui.Node("Preview", spawner.transform);
			spawner.previewLabel = Ui.Label("PreviewPill", spawner.preview.transform);

			// The board is created under the root after the managers and spawner, which places it
			// after them in hierarchy order.
			Ui.Add<Gameboard>("Gameboard", root);

			// The message and bonus labels are added last and start hidden, so they print after
			// the rest once shown.
			director.messageLabel = Ui.Label("Message", root);
			director.messageLabel.gameObject.SetActive(false);
			score.bonusLabel = Ui.Label("BonusLine", root);
			score.bonusLabel.gameObject.SetActive(false);

			Transform controls = Ui.Node("Controls", root).transform;
			// The button names match the director methods they call, so "tap Left" calls Left.
			Ui.Button("Left", controls, director, "Left");
			Ui.Button("Right", controls, director, "Right");
			Ui.Button("Rotate", controls, director, "Rotate");
			Ui.Button("Down", controls, director, "Down");
		}

		/// <summary>The board as 16 rows, top row first: '.' empty, a lower-case colour letter for a piece or the falling pill, upper-case for a virus, '*' for a spore.</summary>
		public static string BoardText()
		{
			// With no board instance, every cell prints as '.'.
			Gameboard board = Gameboard.instance;
			// Cells are indexed [column, row]. Row 0 is the bottom row, because the print loop
			// starts at ROWS - 1.
			char[,] cells = new char[Gameboard.COLUMNS, Gameboard.ROWS];
			for (int c = 0; c < Gameboard.COLUMNS; c++) {
				for (int r = 0; r < Gameboard.ROWS; r++) cells[c, r] = '.';
			}
			if (board != null) {
				foreach (PillHalf half in board.GetComponentsInChildren<PillHalf>()) {
					// The lower-case first letter of the colour name is used.
					Put(cells, half.transform, char.ToLowerInvariant(half.color.ToString()[0]));
				}
				// Viruses are placed after the pieces, so a virus overwrites a piece that rounds
				// to the same cell.
				foreach (Virus virus in board.GetComponentsInChildren<Virus>()) {
					// Killed viruses are left out, and a virus whose counter-action has started
					// prints as '*' instead of its upper-case letter.
					if (!virus.IsKilled()) Put(cells, virus.transform, virus.CounterActionStarted() ? '*' : virus.color.ToString()[0]);
				}
			}
			StringBuilder text = new StringBuilder();
			for (int r = Gameboard.ROWS - 1; r >= 0; r--) {
				for (int c = 0; c < Gameboard.COLUMNS; c++) text.Append(cells[c, r]);
				text.Append('\n');
			}
			return text.ToString();
		}

		private static void Put(char[,] cells, Transform item, char letter)
		{
			// A piece's rounded local position is its cell; a position outside the grid throws
			// IndexOutOfRangeException.
			cells[Mathf.RoundToInt(item.localPosition.x), Mathf.RoundToInt(item.localPosition.y)] = letter;
		}
	}
}
