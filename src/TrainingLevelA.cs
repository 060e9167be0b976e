/*
 * Draws three training lessons on a cleared board, each with a preset next pill and fixed blocks
 * or viruses. Each lesson then installs a board-change check that sends "Success" or "Failed" to
 * the PlayMaker state machine. After a failure, the next lesson drawn shows an outline where the
 * pill should go.
 */
using UnityEngine;
using MyEnums;

public class TrainingLevelA : TrainingLevelAbstract
{
	public GameObject blueVirusPrefab;
	public GameObject greenVirusPrefab;

	int targetX;
	int targetY;

	/// <summary>
	/// Shared by all lessons: a failed check sets it and a passing one clears it. A retry therefore
	/// shows the outline, and a lesson drawn after a success doesn't.
	/// </summary>
	bool lastAttemptFailed;

	public void ShowControlsMessage()
	{
		ShowDialogMessage("[282828]I recommend using your [007700]left thumb[-] for the [ff7700]directional[-] buttons & your [007700]right thumb[-] to [2255dd]rotate[-].[-]", "Next", "Controls");
	}

	public void ShowControlsMessage2()
	{
		ShowDialogMessage("[282828]You can [007700]rotate[-] your device to play in [ff7700]LANDSCAPE[-] or [2255dd]PORTRAIT[-].[-]", "Start Training", "Controls");
	}

	public void DrawLesson1()
	{
		tutorialDialog.Hide();
		PillLandedDelegate = null;

		GameSceneDirector.instance.SetLevelText("Lesson 1");

		Gameboard.instance.ClearGameboard();
		Spawner.instance.SetNextPill(BlockColor.Blue, BlockColor.Blue);
	
		int column = 3;

		AddBlock(BlockColor.Blue, column, 0);
		AddBlock(BlockColor.Blue, column + 1, 0);
	
		if (lastAttemptFailed)
		{
			ShowOutline(column + 2, 0, true);
		}

		GameSceneDirector.instance.TriggerGoSequence();
		
		// Lesson 1 passes once the blue block at column 3, row 0 is gone. The delegate captures
		// column, so it tests the same cell it drew.
		CheckGameboardDelegate = delegate() {
			if (!Gameboard.instance.IsPositionOccupied(column, 0))
			{
				lastAttemptFailed = false;
				fsm.SendEvent("Success");
			}
			else
			{
				lastAttemptFailed = true;
				fsm.SendEvent("Failed");
			}
		};
	}

	public void DrawLesson2()
	{
		tutorialDialog.Hide();
		PillLandedDelegate = null;

		GameSceneDirector.instance.SetLevelText("Lesson 2");

		Gameboard.instance.ClearGameboard();
		Spawner.instance.SetNextPill(BlockColor.Blue, BlockColor.Green);
		
		int column = 7;
		
		AddBlock(BlockColor.Blue, column, 0);
		AddBlock(BlockColor.Blue, column, 1);
		AddBlock(BlockColor.Blue, column, 2);
		
		if (lastAttemptFailed)
		{
			ShowOutline(column, 3, false);
		}

		GameSceneDirector.instance.TriggerGoSequence();

		// Lesson 2 passes when the middle of the three stacked blues, at row 1, is empty.
		CheckGameboardDelegate = delegate() {
			if (!Gameboard.instance.IsPositionOccupied(column, 1))
			{
				lastAttemptFailed = false;
				fsm.SendEvent("Success");
			}
			else
			{
				lastAttemptFailed = true;
				fsm.SendEvent("Failed");
			}
		};
	}

	public void DrawLesson3()
	{
		tutorialDialog.Hide();
		PillLandedDelegate = null;
		
		GameSceneDirector.instance.SetLevelText("Lesson 3");

		Gameboard gameboard = Gameboard.instance;
		gameboard.ClearGameboard();
		Spawner.instance.SetNextPill(BlockColor.Green, BlockColor.Blue);
		
		AddBlock(BlockColor.Blue, 1, 0);

		
		Virus virus1 = gameboard.AddVirus(blueVirusPrefab, 2, 0);
		Virus virus2 = gameboard.AddVirus(blueVirusPrefab, 4, 0);

		if (lastAttemptFailed)
		{
			ShowOutline(3, 0, false);
		}


		VirusManager.instance.UpdatePortraits(false);

		GameSceneDirector.instance.TriggerGoSequence();

		// Both viruses must carry the score flag. On failure, the board is cleared before "Failed"
		// is sent.
		CheckGameboardDelegate = delegate() {
			if (virus1.IsScoreFlag() && virus2.IsScoreFlag())
			{
				lastAttemptFailed = false;
				fsm.SendEvent("Success");
			}
			else
			{
				gameboard.ClearGameboard();
				lastAttemptFailed = true;
				fsm.SendEvent("Failed");
			}
		};
	}
}
