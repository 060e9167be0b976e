using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MyEnums;

/// <summary>
/// The 8 x 16 board, cell (column, row) with (0, 0) at the bottom left; an item's localPosition
/// is its cell. Pieces (PillHalf) and viruses take their cell; other items (the hint outlines)
/// take none. TriggerAnalyze clears the runs of four or more, lets loose pieces fall and looks
/// again until the board is stable.
/// </summary>
public class Gameboard : MonoBehaviour
{
	public static Gameboard instance;

	public const int COLUMNS = 8;
	public const int ROWS = 16;

	private static float CLEAR_DELAY = 0.3f;

	private GameObject[,] cells = new GameObject[COLUMNS, ROWS];
	private List<GameObject> items = new List<GameObject>();

	private int analysisId;

	/// <summary>
	/// The number of the analysis running or last run; a spore remembers the one it started in.
	/// </summary>
	public int AnalysisId { get { return analysisId; } }

	void Awake()
	{
		instance = this;
	}

	#region Items

	public GameObject AddItem(GameObject prefab, int column, int row)
	{
		GameObject item = CreateAt(prefab, column, row);
		items.Add(item);

		if (item.GetComponent<PillHalf>() != null || item.GetComponent<Virus>() != null)
		{
			cells[column, row] = item;
		}

		return item;
	}

	public Virus AddVirus(GameObject prefab, int column, int row)
	{
		return AddItem(prefab, column, row).GetComponent<Virus>();
	}

	public void ClearGameboard()
	{
		foreach (GameObject item in items)
		{
			Destroy(item);
		}

		items.Clear();
		cells = new GameObject[COLUMNS, ROWS];
	}

	public bool IsPositionOccupied(int column, int row)
	{
		return cells[column, row] != null;
	}

	public Virus[] GetAllVirus()
	{
		List<Virus> viruses = new List<Virus>();

		foreach (GameObject item in items)
		{
			Virus virus = item.GetComponent<Virus>();
			if (virus != null && !virus.IsKilled())
			{
				viruses.Add(virus);
			}
		}

		return viruses.ToArray();
	}

	/// <summary>
	/// True when a spawn cell is taken.
	/// </summary>
	public bool CheckOverflow()
	{
		return cells[3, ROWS - 1] != null || cells[4, ROWS - 1] != null;
	}

	/// <summary>
	/// A copy of the prefab under the board at the cell; it takes no cell.
	/// </summary>
	public GameObject CreateAt(GameObject prefab, int column, int row)
	{
		GameObject item = Instantiate(prefab, transform);
		item.transform.localPosition = new Vector3(column, row, 0f);
		return item;
	}

	/// <summary>
	/// On the board and not taken.
	/// </summary>
	public bool IsFree(int column, int row)
	{
		return column >= 0 && column < COLUMNS && row >= 0 && row < ROWS && cells[column, row] == null;
	}

	/// <summary>
	/// A landed pill half becomes a piece taking its cell.
	/// </summary>
	public void AddPiece(PillHalf half)
	{
		items.Add(half.gameObject);
		cells[Column(half.gameObject), Row(half.gameObject)] = half.gameObject;
	}

	public void MoveItem(GameObject item, int column, int row)
	{
		if (cells[Column(item), Row(item)] == item)
		{
			cells[Column(item), Row(item)] = null;
		}
		item.transform.localPosition = new Vector3(column, row, 0f);
		cells[column, row] = item;
	}

	private void RemoveItem(GameObject item)
	{
		cells[Column(item), Row(item)] = null;
		items.Remove(item);
		Destroy(item);
	}

	/// <summary>
	/// The colour of the piece or virus at the cell; None when empty or off the board.
	/// </summary>
	public BlockColor GetColor(int column, int row)
	{
		if (column < 0 || column >= COLUMNS || row < 0 || row >= ROWS)
		{
			return BlockColor.None;
		}

		return ColorAt(cells[column, row]);
	}

	private static int Column(GameObject item)
	{
		return Mathf.RoundToInt(item.transform.localPosition.x);
	}

	private static int Row(GameObject item)
	{
		return Mathf.RoundToInt(item.transform.localPosition.y);
	}

	private static BlockColor ColorAt(GameObject item)
	{
		if (item == null)
		{
			return BlockColor.None;
		}

		PillHalf half = item.GetComponent<PillHalf>();
		if (half != null)
		{
			return half.color;
		}

		return item.GetComponent<Virus>().color;
	}

	#endregion

	#region Analysis

	public void TriggerAnalyze()
	{
		StartCoroutine(AnalyzeCo());
	}

	/// <summary>
	/// Each look that finds runs is a chain step: wait, clear, score, let pieces fall, look again.
	/// When stable the director hears of it, always on a later frame than the call.
	/// </summary>
	private IEnumerator AnalyzeCo()
	{
		int analysis = ++analysisId;

		foreach (Virus virus in GetAllVirus())
		{
			virus.ClearRuns();
		}

		int runCount = 0;
		int killCount = 0;

		List<List<GameObject>> runs = FindRuns();

		while (runs.Count > 0)
		{
			runCount += runs.Count;

			foreach (List<GameObject> run in runs)
			{
				foreach (GameObject item in run)
				{
					Virus virus = item.GetComponent<Virus>();
					if (virus != null)
					{
						virus.AddRun(run);
					}
				}
			}

			yield return new WaitForSeconds(CLEAR_DELAY);

			List<Virus> killed = new List<Virus>();

			foreach (List<GameObject> run in runs)
			{
				foreach (GameObject item in run)
				{
					if (item == null || !items.Contains(item))
					{
						// already removed by a crossing run
						continue;
					}

					Virus virus = item.GetComponent<Virus>();
					if (virus == null)
					{
						PillHalf half = item.GetComponent<PillHalf>();
						if (half.partner != null)
						{
							half.partner.partner = null;
						}
						RemoveItem(item);
					}
					else if (!virus.SurvivesAnalysis(analysis))
					{
						virus.Kill();
						killed.Add(virus);
						RemoveItem(item);
					}
				}
			}

			killCount += killed.Count;
			ScoreManager.instance.ScoreKills(killed);
			VirusManager.instance.UpdatePortraits();

			ApplyGravity();

			// A run of spores that all survive this pill is cleared by nothing, so it is no chain step.
			runs = FindRuns();
			runs.RemoveAll(run => run.TrueForAll(item => item.GetComponent<Virus>() != null && item.GetComponent<Virus>().SurvivesAnalysis(analysis)));
		}

		ScoreManager.instance.ScorePill(runCount, killCount);

		yield return null;

		GameSceneDirector.instance.GameboardChanged();
	}

	/// <summary>
	/// Every row or column run of four or more cells of one colour.
	/// </summary>
	private List<List<GameObject>> FindRuns()
	{
		List<List<GameObject>> runs = new List<List<GameObject>>();

		for (int row = 0; row < ROWS; row++)
		{
			List<GameObject> line = new List<GameObject>();
			for (int column = 0; column < COLUMNS; column++)
			{
				line.Add(cells[column, row]);
			}
			FindRunsInLine(line, runs);
		}

		for (int column = 0; column < COLUMNS; column++)
		{
			List<GameObject> line = new List<GameObject>();
			for (int row = 0; row < ROWS; row++)
			{
				line.Add(cells[column, row]);
			}
			FindRunsInLine(line, runs);
		}

		return runs;
	}

	private static void FindRunsInLine(List<GameObject> line, List<List<GameObject>> runs)
	{
		int start = 0;

		while (start < line.Count)
		{
			BlockColor color = ColorAt(line[start]);
			int end = start + 1;

			while (end < line.Count && color != BlockColor.None && ColorAt(line[end]) == color)
			{
				end++;
			}

			if (color != BlockColor.None && end - start >= 4)
			{
				runs.Add(line.GetRange(start, end - start));
			}

			start = end;
		}
	}

	/// <summary>
	/// A lone piece falls while the cell under it is free; a pair while neither half has a taken
	/// cell under it other than its partner. Viruses never fall.
	/// </summary>
	private void ApplyGravity()
	{
		bool moved = true;

		while (moved)
		{
			moved = false;

			for (int row = 1; row < ROWS; row++)
			{
				for (int column = 0; column < COLUMNS; column++)
				{
					GameObject item = cells[column, row];
					if (item == null)
					{
						continue;
					}

					PillHalf half = item.GetComponent<PillHalf>();
					if (half == null)
					{
						continue;
					}

					if (half.partner == null)
					{
						if (cells[column, row - 1] == null)
						{
							MoveItem(item, column, row - 1);
							moved = true;
						}
					}
					else if (CanFall(half) && CanFall(half.partner))
					{
						GameObject other = half.partner.gameObject;

						MoveItem(item, column, row - 1);
						MoveItem(other, Column(other), Row(other) - 1);
						moved = true;
					}
				}
			}
		}
	}

	private bool CanFall(PillHalf half)
	{
		int row = Row(half.gameObject);
		if (row == 0)
		{
			return false;
		}

		GameObject under = cells[Column(half.gameObject), row - 1];
		return under == null || under == half.partner.gameObject;
	}

	#endregion
}
