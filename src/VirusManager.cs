using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MyEnums;

/// <summary>
/// Puts the level's viruses on the board and shows the live count of each colour on its
/// portrait.
/// </summary>
public class VirusManager : MonoBehaviour
{
	public static VirusManager instance;

	/// <summary>
	/// One prefab per colour, in BlockColor order from Blue.
	/// </summary>
	public GameObject[] virusPrefabs;

	/// <summary>
	/// One portrait per colour, in BlockColor order from Blue.
	/// </summary>
	public UILabel[] portraits;

	private bool portraitsFromLevel = true;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// One virus a frame on a random free cell of the lowest rows, colours in turn from the
	/// level's, never making a run of four of one colour.
	/// </summary>
	public IEnumerator GenerateBugsCo(int count, int rows)
	{
		BlockColor[] colors = GameSceneDirector.instance.Level.Colors;
		Gameboard board = Gameboard.instance;

		for (int i = 0; i < count; i++)
		{
			// the colour in turn; when no cell fits it, the next colour
			for (int tried = 0; tried < colors.Length; tried++)
			{
				BlockColor color = colors[(i + tried) % colors.Length];
				List<Vector2> cells = new List<Vector2>();

				for (int row = 0; row < rows; row++)
				{
					for (int column = 0; column < Gameboard.COLUMNS; column++)
					{
						if (board.IsFree(column, row) && !MakesRun(color, column, row))
						{
							cells.Add(new Vector2(column, row));
						}
					}
				}

				if (cells.Count > 0)
				{
					Vector2 cell = cells[Random.Range(0, cells.Count)];
					board.AddVirus(virusPrefabs[(int)color - 1], (int)cell.x, (int)cell.y);
					break;
				}
			}

			UpdatePortraits();

			yield return null;
		}
	}

	private bool MakesRun(BlockColor color, int column, int row)
	{
		return Line(color, column, row, 1, 0) + Line(color, column, row, -1, 0) >= 3
			|| Line(color, column, row, 0, 1) + Line(color, column, row, 0, -1) >= 3;
	}

	// cells of the colour next to the cell in one direction
	private static int Line(BlockColor color, int column, int row, int dc, int dr)
	{
		int length = 0;

		while (Gameboard.instance.GetColor(column + dc * (length + 1), row + dr * (length + 1)) == color)
		{
			length++;
		}

		return length;
	}

	/// <summary>
	/// Live viruses, spores included.
	/// </summary>
	public int GetBugCount()
	{
		return Gameboard.instance.GetAllVirus().Length;
	}

	/// <summary>
	/// Each colour's live count on its portrait: the level's colours when fromLevel, else the
	/// colours on the board.
	/// </summary>
	public void UpdatePortraits(bool fromLevel)
	{
		portraitsFromLevel = fromLevel;

		Virus[] viruses = Gameboard.instance.GetAllVirus();
		List<BlockColor> shown = new List<BlockColor>();

		if (fromLevel)
		{
			shown.AddRange(GameSceneDirector.instance.Level.Colors);
		}
		else
		{
			foreach (Virus virus in viruses)
			{
				shown.Add(virus.color);
			}
		}

		for (int i = 0; i < portraits.Length; i++)
		{
			BlockColor color = (BlockColor)(i + 1);
			int count = 0;

			foreach (Virus virus in viruses)
			{
				if (virus.color == color)
				{
					count++;
				}
			}

			portraits[i].gameObject.SetActive(shown.Contains(color));
			portraits[i].text = color + " " + count;
		}
	}

	/// <summary>
	/// Refreshes the portraits the way they were last shown.
	/// </summary>
	public void UpdatePortraits()
	{
		UpdatePortraits(portraitsFromLevel);
	}
}
