/*
 * Shows one level button: its number and stars when open, or a lock icon with the button disabled
 * when locked; SetLevel also records the level number and data for click handlers to read.
 */
using UnityEngine;

/// <summary>
/// Tracks the state of an individual level.
/// </summary>
public class LevelSelectItem : MonoBehaviour {
	public UILabel label;
	public Stars stars;
	public GameObject lockIcon;

	private int level;
	private LevelData levelData;
	
	private UIButton button;

    /// <summary>
    /// Set by SetLevel and read by LevelSelectGrid.ClickLevel to open the matching summary.
    /// </summary>
    public int Level {
        get; set;
    }

    public LevelData GetLevelData() {
        return levelData;
    }
	
	void Awake() {
		button = gameObject.GetComponent<UIButton>();
	}
	
	public void SetLevel(int levelNum, LevelData levelData, bool isLocked) {
		this.levelData = levelData;

		Level = levelNum;
		label.text = levelNum.ToString();
		if (levelData != null) {
			stars.SetStarCount(levelData.stars);
		}
		else {
			stars.SetStarCount(0);
		}

		lockIcon.SetActive(isLocked);
		stars.gameObject.SetActive(!isLocked);
		label.gameObject.SetActive(!isLocked);

		// Unlocked buttons are enabled and returned to the Normal state without an instant
		// transition.
		if (isLocked) {
			button.isEnabled = false;
		}
		else {
			button.isEnabled = true;
			button.SetState(UIButtonColor.State.Normal, false);
		}
	}
}
