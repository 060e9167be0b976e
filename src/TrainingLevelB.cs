/*
 * Builds two scripted tutorial lessons: each DrawLesson method clears the board, places fixed
 * viruses and blocks, queues the pill colors, starts the go sequence and installs a
 * CheckGameboardDelegate. That delegate sends "Success" only when every virus of the lesson
 * reports IsScoreFlag, and otherwise clears the board and sends "Failed". lastAttemptFailed
 * survives redraws, so a retried lesson also shows placement outlines.
 */
using UnityEngine;

// NOTE: This level is a tutorial level and subclasses
// from TrainingLevelAbstract, not BaseLevel
public class TrainingLevelB : TrainingLevelAbstract
{
	
	public GameObject blueVirusPrefab;
	public GameObject greenVirusPrefab;
	
	private int targetX;
	private int targetY;

	/// <summary>
	/// Set true by any failed check and false by a success; read when drawing and mid-lesson to
	/// decide whether outlines appear.
	/// </summary>
	private bool lastAttemptFailed;
	private bool needSecondPill;
	
	public void DrawLesson1()
	{
        tutorialDialog.Hide();
		// Drops any pill-landed handler left from an earlier step, so this lesson is judged only
		// through CheckGameboardDelegate.
		PillLandedDelegate = null;
		
		GameSceneDirector.instance.SetLevelText("Lesson 1");

        Gameboard gameboard = Gameboard.instance;
		
		gameboard.ClearGameboard();
		
		Spawner.instance.SetNextPill(MyEnums.BlockColor.Blue, MyEnums.BlockColor.Green);

		AddBlock(MyEnums.BlockColor.Green, 3, 0);
		Virus virus1 = gameboard.AddVirus(greenVirusPrefab, 4, 0);
		
		Virus virus2 = gameboard.AddVirus(greenVirusPrefab, 6, 0);
		Virus virus3 = gameboard.AddVirus(blueVirusPrefab, 6, 5);
		
		AddBlock(MyEnums.BlockColor.Blue, 6, 6);
		Virus virus4 = gameboard.AddVirus(blueVirusPrefab, 6, 7);
		
        if (lastAttemptFailed)
        {
            ShowOutline(5, 8, true);
        }

        VirusManager.instance.UpdatePortraits(false);
		
        GameSceneDirector.instance.TriggerGoSequence();
		
		// A single pill decides Lesson 1: the first check either passes all four viruses or fails
		// the attempt.
		CheckGameboardDelegate = delegate
		{
			if (virus1.IsScoreFlag() && 
				virus2.IsScoreFlag() &&
				virus3.IsScoreFlag() &&
				virus4.IsScoreFlag())
			{
				lastAttemptFailed = false;
				
				fsm.SendEvent("Success");
			}
			else
			{
				lastAttemptFailed = true;
				gameboard.ClearGameboard();
				
				fsm.SendEvent("Failed");
			}
		};
	}
	
	public void DrawLesson2()
	{
        tutorialDialog.Hide();
		PillLandedDelegate = null;
		
		GameSceneDirector.instance.SetLevelText("Lesson 2");

        Gameboard gameboard = Gameboard.instance;
		
		gameboard.ClearGameboard();
		
		Spawner.instance.SetNextPill(MyEnums.BlockColor.Green, MyEnums.BlockColor.Green);
		
		Virus virus1 = gameboard.AddVirus(greenVirusPrefab, 3, 2);
		AddBlock(MyEnums.BlockColor.Green, 3, 3);
		Virus virus2 = gameboard.AddVirus(greenVirusPrefab, 3, 4);
		
		Virus virus3 = gameboard.AddVirus(greenVirusPrefab, 4, 4);
		AddBlock(MyEnums.BlockColor.Green, 4, 5);

        if (lastAttemptFailed)
        {
            ShowOutline(3, 6, true);
        }

		// Makes the first check test only cells (3, 6) and (4, 6) instead of the viruses.
		needSecondPill = true;

        VirusManager.instance.UpdatePortraits(false);
		
        GameSceneDirector.instance.TriggerGoSequence();
		
        CheckGameboardDelegate = delegate
		{
			if (needSecondPill)
			{
				// Reset on both branches, so the next check always tests the viruses (before Failed
				// redraws the lesson, which sets it again).
				needSecondPill = false;

				// Both cells must be filled by the first green pair; for example, a pill covering
				// only (4, 6) fails.
				if (!Gameboard.instance.IsPositionOccupied(4, 6) || 
					!Gameboard.instance.IsPositionOccupied(3, 6))
				{
					lastAttemptFailed = true;
                    gameboard.ClearGameboard();
					
					fsm.SendEvent("Failed");
				}
				else
				{
                    if (lastAttemptFailed)
                    {
                        ShowOutline(4, 7, false);
                    }

                    // Queues the second green pair and spawns it at once, so the lesson goes on
                    // without a redraw.
                    Spawner.instance.SetNextPill(MyEnums.BlockColor.Green, MyEnums.BlockColor.Green);
					GameSceneDirector.instance.TriggerSpawn();
				}
			}
			else
			{
				if (virus1.IsScoreFlag() && 
					virus2.IsScoreFlag() &&
					virus3.IsScoreFlag())
				{
					lastAttemptFailed = false;
					
					fsm.SendEvent("Success");
				}
				else
				{
					lastAttemptFailed = true;
                    gameboard.ClearGameboard();
					
					fsm.SendEvent("Failed");
				}
			}
		};
	}
}
