using UnityEngine;
using MyEnums;

/// <summary>
/// One half of a pill: while the pill falls it belongs to the Pill, once landed it is a piece on
/// the board that knows its partner (null after the partner was cleared).
/// </summary>
public class PillHalf : MonoBehaviour
{
	public BlockColor color;

	public PillHalf partner;

	public void setColor(BlockColor newColor)
	{
		color = newColor;
	}
}
