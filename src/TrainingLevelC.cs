/*
 * Draws a tutorial lesson that takes two pills: a green pair must first fill cells (3, 6) and (4,
 * 6) beside three green viruses, then a blue-green pair is queued for two blue viruses in column
 * 5. The delegate judges the first landing by occupancy and the second by whether all five viruses
 * report IsScoreFlag.
 */
using UnityEngine;

// NOTE: This level is a tutorial level and subclasses
// from TrainingLevelAbstract, not BaseLevel
public class TrainingLevelC : TrainingLevelAbstract
{
	
	public GameObject blueVirusPrefab;
	public GameObject greenVirusPrefab;
	
	private int targetX;
	private int targetY;

	private bool lastAttemptFailed;
	private bool needSecondPill;
	
	public void DrawLesson1()
	{
        tutorialDialog.Hide();
		PillLandedDelegate = null;
		
		GameSceneDirector.instance.SetLevelText("Lesson 1");

        Gameboard gameboard = Gameboard.instance;
		
		gameboard.ClearGameboard();
		
		Spawner.instance.SetNextPill(MyEnums.BlockColor.Green, MyEnums.BlockColor.Green);
		
		Virus virus1 = gameboard.AddVirus(greenVirusPrefab, 3, 2);
		AddBlock(MyEnums.BlockColor.Green, 3, 3);
		Virus virus2 = gameboard.AddVirus(greenVirusPrefab, 3, 4);
		
		Virus virus3 = gameboard.AddVirus(greenVirusPrefab, 4, 4);
		AddBlock(MyEnums.BlockColor.Green, 4, 5);
		
		Virus virus4 = gameboard.AddVirus(blueVirusPrefab, 5, 6);
		AddBlock(MyEnums.BlockColor.Blue, 5, 7);
		Virus virus5 = gameboard.AddVirus(blueVirusPrefab, 5, 8);

        if (lastAttemptFailed)
        {
            ShowOutline(3, 6, true);
        }
		
		// Cleared by the first check on both branches, so the next check always tests the viruses.
		needSecondPill = true;

        VirusManager.instance.UpdatePortraits(false);
		
        GameSceneDirector.instance.TriggerGoSequence();
		
        CheckGameboardDelegate = delegate
		{
			if (needSecondPill)
			{
				needSecondPill = false;

				// Only the first pill's placement counts here; viruses 4 and 5 are not yet
				// considered.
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
                        // On a retry, a second outline at (4, 9) is shown before the blue-green
                        // pill spawns.
                        ShowOutline(4, 9, true);
                    }

					Spawner.instance.SetNextPill(MyEnums.BlockColor.Blue, MyEnums.BlockColor.Green);
					GameSceneDirector.instance.TriggerSpawn();
				}
			}
			else
			{
                if (virus1.IsScoreFlag() && 
					virus2.IsScoreFlag() &&
					virus3.IsScoreFlag() &&
					virus4.IsScoreFlag() &&
					virus5.IsScoreFlag())
				{
					// Resets the retry flag so outlines are not shown the next time this lesson is
					// drawn.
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
