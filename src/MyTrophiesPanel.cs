/*
 * Fills the trophy screen and returns from it. PopulateTrophyList clears the grid and adds one row
 * for each Trophy enum value, with its title, description and a new, earned or locked state. It
 * then marks every trophy seen and saves the collection. The exitToGameSummary flag stored there
 * decides where BackButton goes, so PopulateTrophyList must run first.
 */
using System.Text;
using MyEnums;
using UnityEngine;

/// <summary>
/// The trophy collection: one TrophyRow per trophy, locked, earned or new. Once shown, the new
/// ones count as seen.
/// </summary>
public class MyTrophiesPanel : MonoBehaviour {
	public UIGrid grid;
	public GameObject trophyRowPrefab;

	private LevelSelectDirector sceneDirector;
	private bool exitToGameSummary;

	void Awake() {
		sceneDirector = FindObjectOfType<LevelSelectDirector>();
	}

	public void PopulateTrophyList(bool exitToGameSummary) {
		this.exitToGameSummary = exitToGameSummary;

		TrophyCollection trophies = PlayerGameData.instance.GetTrophyCollection();

		Destroyer.DestroyAllChildren(grid.transform);

		foreach (Trophy trophy in System.Enum.GetValues(typeof(Trophy))) {
			GameObject rowObject = NGUITools.AddChild(grid.gameObject, trophyRowPrefab);
			TrophyRow row = rowObject.GetComponent<TrophyRow>();
			row.setTitle(GetTitle(trophy));
			row.setDescription(GetDescription(trophy));
			// IsNew is checked before IsEarned, so a trophy reported as new gets the new style
			// whatever IsEarned says.
			if (trophies.IsNew(trophy)) {
				row.SetIsNew();
			}
			else if (trophies.IsEarned(trophy)) {
				row.SetPreviouslyEarned();
			}
			else {
				row.SetIsLocked();
			}
		}
		grid.Reposition();

		// Marking seen only after the rows are built lets this opening still show them as new; the
		// next opening shows them as earned.
		trophies.MarkAllSeen();
		trophies.SaveToDisk();
	}

	public void BackButton() {
		if (exitToGameSummary) {
			sceneDirector.ShowGameSummary();
		}
		else {
			sceneDirector.ShowLevelSelectPanel();
		}
	}

	/// <summary>
	/// The trophy's name in words, e.g. Kill5 gives "Kill 5" and FillErUp "Fill Er Up".
	/// </summary>
	public static string GetTitle(Trophy trophy) {
		string name = trophy.ToString();
		StringBuilder title = new StringBuilder();
		for (int i = 0; i < name.Length; i++) {
			char c = name[i];
			// A space goes before each capital and before the first digit of a run. For example,
			// Combo2x gives "Combo 2x", since the lowercase x adds nothing.
			if (i > 0 && (char.IsUpper(c) || (char.IsDigit(c) && !char.IsDigit(name[i - 1])))) {
				title.Append(' ');
			}
			title.Append(c);
		}
		return title.ToString();
	}

	public static string GetDescription(Trophy trophy) {
		switch (trophy) {
		case Trophy.KillBlue: return "Kill a blue virus";
		case Trophy.KillGreen: return "Kill a green virus";
		case Trophy.ChapterStars: return "Get 3 stars on every level of a chapter";
		case Trophy.Combo2x: return "Make a 2x combo";
		case Trophy.Combo3x: return "Make a 3x combo";
		case Trophy.Combo4x: return "Make a 4x combo";
		case Trophy.RepeatCombo2: return "Make 2 combos in one game";
		case Trophy.RepeatCombo3: return "Make 3 combos in one game";
		case Trophy.FillErUp: return "Fill the combo meter";
		case Trophy.Rainbow: return "Kill viruses of 3 colours in one game";
		default:
			// Kill3 to Kill8
			return "Kill " + trophy.ToString().Substring(4) + " viruses with one pill";
		}
	}
}
