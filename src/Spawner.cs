using UnityEngine;
using MyEnums;

/// <summary>
/// Makes the falling pills: each spawn takes the preview's colours and makes a new preview. After
/// SetNoMorePills a spawn makes no pill and the board counts as changed once more instead.
/// </summary>
public class Spawner : MonoBehaviour
{
	public static Spawner instance;

	public const int SPAWN_COLUMN = 3;
	public const int SPAWN_ROW = 15;

	public GameObject pillHalfPrefab;

	public GameObject preview;
	public UILabel previewLabel;

	private BlockColor nextFirst;
	private BlockColor nextSecond;

	private bool noMorePills;

	void Awake()
	{
		instance = this;
	}

	public void GeneratePreviewPill()
	{
		BlockColor[] colors = GameSceneDirector.instance.Level.Colors;
		SetNextPill(colors[Random.Range(0, colors.Length)], colors[Random.Range(0, colors.Length)]);
	}

	public void SetNextPill(BlockColor first, BlockColor second)
	{
		nextFirst = first;
		nextSecond = second;
		previewLabel.text = "Next: " + Letter(first) + Letter(second);
	}

	public void ShowPreview(bool show)
	{
		preview.SetActive(show);
	}

	public void SetNoMorePills()
	{
		noMorePills = true;
	}

	/// <summary>
	/// A new falling pill at the spawn cells, or, after SetNoMorePills, the board change that
	/// ends the level.
	/// </summary>
	public Pill Spawn()
	{
		if (noMorePills)
		{
			GameSceneDirector.instance.GameboardChanged();
			return null;
		}

		GameObject pillObject = new GameObject("Pill");
		pillObject.transform.parent = Gameboard.instance.transform;
		Pill pill = pillObject.AddComponent<Pill>();
		pill.Init(pillHalfPrefab, nextFirst, nextSecond, SPAWN_COLUMN, SPAWN_ROW);

		GeneratePreviewPill();

		return pill;
	}

	private static string Letter(BlockColor color)
	{
		return color.ToString().Substring(0, 1).ToLower();
	}
}
