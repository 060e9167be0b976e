using UnityEngine;
using MyEnums;

/// <summary>
/// The falling pill: two halves, the first at (column, row), the second a quarter turn around it
/// (right of it, below, left, above). It falls a row every 1 s divided by the level's
/// VelocityMultiplier and lands when it cannot move down.
/// </summary>
public class Pill : MonoBehaviour
{
	private static int[] SECOND_COLUMN = { 1, 0, -1, 0 };
	private static int[] SECOND_ROW = { 0, -1, 0, 1 };

	public PillHalf first;
	public PillHalf second;

	private int column;
	private int row;
	private int turn;

	private float fallTime;

	/// <summary>
	/// Makes both halves under the board, the first at the cell and the second right of it.
	/// </summary>
	public void Init(GameObject pillHalfPrefab, BlockColor firstColor, BlockColor secondColor, int column, int row)
	{
		this.column = column;
		this.row = row;
		turn = 0;

		first = Gameboard.instance.CreateAt(pillHalfPrefab, column, row).GetComponent<PillHalf>();
		first.setColor(firstColor);
		second = Gameboard.instance.CreateAt(pillHalfPrefab, column + 1, row).GetComponent<PillHalf>();
		second.setColor(secondColor);

		fallTime = Time.time + FallInterval();
	}

	void Update()
	{
		if (Time.time + 0.0001f < fallTime)
		{
			return;
		}

		fallTime += FallInterval();

		if (!Move(0, -1))
		{
			Land();
		}
	}

	private float FallInterval()
	{
		return 1.0f / GameSceneDirector.instance.Level.VelocityMultiplier;
	}

	public bool Move(int columns, int rows)
	{
		return Place(column + columns, row + rows, turn);
	}

	public bool Rotate()
	{
		return Place(column, row, (turn + 1) % 4);
	}

	private bool Place(int newColumn, int newRow, int newTurn)
	{
		Gameboard board = Gameboard.instance;
		int secondColumn = newColumn + SECOND_COLUMN[newTurn];
		int secondRow = newRow + SECOND_ROW[newTurn];

		if (!board.IsFree(newColumn, newRow) || !board.IsFree(secondColumn, secondRow))
		{
			return false;
		}

		column = newColumn;
		row = newRow;
		turn = newTurn;
		first.transform.localPosition = new Vector3(column, row, 0f);
		second.transform.localPosition = new Vector3(secondColumn, secondRow, 0f);
		return true;
	}

	/// <summary>
	/// The halves become pieces that know each other; the director tells the level.
	/// </summary>
	private void Land()
	{
		enabled = false;

		first.partner = second;
		second.partner = first;
		Gameboard.instance.AddPiece(first);
		Gameboard.instance.AddPiece(second);

		Destroy(gameObject);
		GameSceneDirector.instance.PillLanded(this);
	}

	/// <summary>
	/// Stops the fall for good (game over); the halves stay where they are.
	/// </summary>
	public void Stop()
	{
		enabled = false;
	}
}
