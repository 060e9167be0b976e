/*
 * Shows the detail sheet for one level: description, stars, best score or next target,
 * leaderboard, and either first-play or play-again buttons depending on whether the last game was
 * this level. When the player was not logged in at Awake, it listens for online events. During
 * authentication it covers itself with the loading panel; after login it asks the director to
 * reload data and return here through ReloadCallback.
 */
using UnityEngine;

/// <summary>
/// Displays the high score sheet for a level that has been selected.
/// </summary>
public class LevelSummary : MonoBehaviour {
	public UILabel title;
	public UILabel description;
	public Stars stars;

	public UITable firstPlayButtons;
	public UITable playAgainButtons;
	public UIButton nextLevelButton;

    public LeaderboardPanel leaderboardPanel;

    public UILabel scoreLoginPanel;
    public UILabel scoreFriendsPanel;

    private LevelSelectDirector sceneDirector;
    private int levelNum;

    /// <summary>
    /// Set only when authentication starts while this summary is visible, so only that case reloads
    /// and comes back here on LoggedIn.
    /// </summary>
    private bool reloadAfterLogin = false;

    void Awake() {
		sceneDirector = FindObjectOfType<LevelSelectDirector>();

        // Handle the scenario that we're not logged in automatically (from LevelSelect
        // we'll usually get a login event more or less immediately)
        if (!OnlineServicesManager.IsLoggedIn()) {
            OnlineServicesManager.instance.RegisterEventListener(OnlineStatusChangeListener);
        }
    }

    public void OnlineStatusChangeListener(MyEnums.OnlineStatusEvent status) {
        // Authenticating while visible hands the screen to the loading panel and remembers to come
        // back. The next LoggedIn then reloads through the director with ReloadCallback. Any other
        // event while visible restores input and button states.
        if (status == MyEnums.OnlineStatusEvent.Authenticating && this.gameObject.activeInHierarchy) {
            sceneDirector.ShowLoadingPanel("Loading...");
            reloadAfterLogin = true;
        }
        else if (status == MyEnums.OnlineStatusEvent.LoggedIn && reloadAfterLogin) {
            // reload data, then return to this level summary...
            sceneDirector.Reload(ReloadCallback);
            reloadAfterLogin = false;
        }
        else if (this.gameObject.activeInHierarchy) {
            this.SetUIActive(true);
        }
    }

    /// <summary>
    /// Runs after the reload finishes. Example: if levelNum is 8 and the merged data now unlocks
    /// only up to 7, the player goes to level select instead of this summary.
    /// </summary>
    public void ReloadCallback() {
        LevelDataList dataList = PlayerGameData.instance.GetLevelDataList();
        int unlockedLevel = dataList.GetUnlockedLevel();

        if (this.levelNum <= unlockedLevel) {
            sceneDirector.ShowLevelSummary(levelNum);
            this.SetUIActive(true); // in case our instance got cached somewhere...
        }
        else {
            sceneDirector.ShowLevelSelectPanel();
        }
    }

	public void ShowLevel(int levelNum) {
		this.levelNum = levelNum;

		// populate level info
		title.text = "Level " + levelNum;
		description.text = LevelDefinitions.GetLevelDescription(levelNum);

		LevelDataList dataList = PlayerGameData.instance.GetLevelDataList();
		LevelData levelData = dataList.GetLevelData(levelNum);
		LevelDataObscured lastGameData = PlayerGameData.instance.GetCurrentLevelData();
        // The online entry stays null unless there is local level data; its Score is then
        // overwritten with the local best before it goes to the leaderboard panel.
        LeaderboardEntry myOnlineEntry = null;
        int starCount = 0;
        int bestScore = 0;
		if (levelData != null) {
			// Zero stars shows the next target instead of the best score.
			starCount = levelData.stars;
			stars.SetStarCount(starCount);
            myOnlineEntry = PlayerGameData.instance.GetMyLeaderboardEntry();
            myOnlineEntry.Score = levelData.score;
            bestScore = levelData.score;
		}
		else {
			stars.SetStarCount(0);
		}
        if (starCount == 0) {
            scoreLoginPanel.text = LevelDefinitions.GetNextTarget(levelNum, starCount);
        } else {
            // The format adds group separators, so 12345 shows as 12,345 under a culture that uses
            // commas.
            scoreLoginPanel.text = string.Format("Your best score is {0:#,##0}", bestScore);
        }
        scoreFriendsPanel.text = scoreLoginPanel.text;

		// populate button selection
        if (lastGameData != null && lastGameData.level == levelNum) {
			firstPlayButtons.gameObject.SetActive(false);
			playAgainButtons.gameObject.SetActive(true);

            if (levelData != null && levelData.stars > 0) {
				nextLevelButton.gameObject.SetActive(true);
			}
			else {
				nextLevelButton.gameObject.SetActive(false);
			}
			// The table is flagged to reposition because its set of active children changed.
			playAgainButtons.repositionNow = true;
		}
		else {
			firstPlayButtons.gameObject.SetActive(true);
			playAgainButtons.gameObject.SetActive(false);
		}
		
		// display
		gameObject.SetActive(true);

        // Called after the GameObject is active, passing the entry built above.
        leaderboardPanel.ShowUI(levelNum, myOnlineEntry);
	}
	
	public void ClickPlayButton() {
		sceneDirector.StartLevel(levelNum);
	}
	
	public void ClickNextButton() {
		// Goes through the director's ShowLevelSummary, so its sync check and transition sound
		// apply.
		sceneDirector.ShowLevelSummary(levelNum + 1);
    }

    /// <summary>
    /// Turns input on or off by toggling every child Collider2D; when turning it on, buttons are
    /// reset to Normal so none keeps a hover or pressed look.
    /// </summary>
    public void SetUIActive(bool isActive) {
        Collider2D[] cols = gameObject.GetComponentsInChildren<Collider2D>();
        foreach (Collider2D col in cols) {
            col.enabled = isActive;
        }

        if (isActive) {
            UIButton[] buttons = this.gameObject.GetComponentsInChildren<UIButton>();
            foreach (UIButton button in buttons) {
                button.SetState(UIButtonColor.State.Normal, false);
            }
        }
    }
}
