using UnityEngine;
using System.Collections.Generic;
using MyEnums;

/// <summary>
/// A virus on the board. Threatened by a pill, a level may turn it into a spore: it survives that
/// clear (the first dose), moves to a free neighbouring cell every n pills, and dies in a later
/// run (the second dose).
/// </summary>
public class Virus : MonoBehaviour
{
	public BlockColor color;

	private bool killed;
	private bool scoreFlag;

	private int counterMax;
	private int counter;
	// the analysis in which the virus became a spore; it survives that one
	private int sporeAnalysis = -1;

	// pieces and viruses of the runs holding this virus, found by the current analysis
	private List<GameObject> runMembers = new List<GameObject>();

	public bool IsThreatened(Pill pill)
	{
		return runMembers.Contains(pill.first.gameObject) || runMembers.Contains(pill.second.gameObject);
	}

	public void StartCounterAction(int pills)
	{
		DebugUtils.Log("Virus {0} becomes a spore, moving every {1} pills", color, pills);
		counterMax = pills;
		counter = 0;
		sporeAnalysis = Gameboard.instance.AnalysisId;
	}

	public bool CounterActionStarted()
	{
		return counterMax > 0;
	}

	public void IncreaseCounterAction()
	{
		counter++;

		if (counter < counterMax)
		{
			return;
		}

		counter = 0;

		Gameboard board = Gameboard.instance;
		int column = Column;
		int row = Row;

		List<Vector2> free = new List<Vector2>();
		int[] dc = { 1, -1, 0, 0 };
		int[] dr = { 0, 0, 1, -1 };
		for (int i = 0; i < 4; i++)
		{
			if (board.IsFree(column + dc[i], row + dr[i]))
			{
				free.Add(new Vector2(column + dc[i], row + dr[i]));
			}
		}

		if (free.Count > 0)
		{
			Vector2 cell = free[Random.Range(0, free.Count)];
			board.MoveItem(gameObject, (int)cell.x, (int)cell.y);
		}
	}

	public bool IsKilled()
	{
		return killed;
	}

	public bool IsScoreFlag()
	{
		return scoreFlag;
	}

	public int Column { get { return Mathf.RoundToInt(transform.localPosition.x); } }

	public int Row { get { return Mathf.RoundToInt(transform.localPosition.y); } }

	/// <summary>
	/// True when the virus became a spore during the given analysis (the first dose).
	/// </summary>
	public bool SurvivesAnalysis(int analysis)
	{
		return sporeAnalysis == analysis;
	}

	public void ClearRuns()
	{
		runMembers.Clear();
	}

	public void AddRun(List<GameObject> run)
	{
		runMembers.AddRange(run);
	}

	public void Kill()
	{
		killed = true;
		scoreFlag = true;
	}
}
