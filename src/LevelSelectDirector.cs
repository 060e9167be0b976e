/*
 * Runs the level-select scene. On start it saves any just-finished game, then merges cloud data
 * when logged in or reads local data otherwise, and then picks the first screen in ShowUI. Screens
 * are GameObject panels switched through ShowPanel, which hides every other known panel first;
 * each screen method also sets the background colour and effects. Online status events update
 * needsSyncAttempt and isSyncStarted, so a login that arrives after loading makes the next
 * level-select or level-summary request reload data instead. Reload can carry a one-shot callback
 * that ShowUI runs in place of its default screen choice; LevelSummary uses this to return to
 * itself after a login.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections;

public class LevelSelectDirector : MonoBehaviour {
    [SerializeField]
    [Range(-1, 7)]
    private int debugDaysSinceNag = 0;

    public UITexture profilePicTexture;
	public GameObject facebookButton;

	public GameObject loadingPanel;
	public UILabel loadingText;
	public LevelSelectGrid levelSelectGrid;
	public LevelSummary levelSummary;
    public GameSuccess gameSuccessPanel;
    public GameFailed gameFailedPanel;
    public GameObject trophyCollectionPanel;
    public GameObject leaderboardPanel;
    public GameObject loginPromptPanel;
    public GameObject connectionErrorPanel;
    public RateUsDialog storeRatePanel;
    public FollowUsDialog socialFollowPanel;
    public GameObject helpPanel;
	public UISprite background;
    public GameObject backgroundFX;

    public bool debugGameSummary = false;

    /// <summary>
    /// One-shot action set by Reload; ShowUI runs it instead of its default screen choice and then
    /// clears it.
    /// </summary>
    private System.Action restoreUICallback;
    /// <summary>
    /// Set when a LoggedIn event arrives before any cloud merge began. The next level-select or
    /// level-summary request then reloads data instead of showing its panel.
    /// </summary>
    private bool needsSyncAttempt;
    /// <summary>
    /// Set when LoadDataCo starts a cloud merge and not cleared in this class, so after that
    /// LoggedIn events no longer raise needsSyncAttempt.
    /// </summary>
    private bool isSyncStarted;
    /// <summary>
    /// Static, so it outlives reloads of this scene and limits the sign-in prompt to one showing
    /// per run of the app, on top of the stored 24-hour limit.
    /// </summary>
    private static bool IsSignInPromptShown;
	
	//-----------------------------------------------------------------

	void Awake() {
        // Caps rendering at 45 frames per second; vSyncCount is zeroed because a nonzero value can
        // override targetFrameRate in Unity.
        Application.targetFrameRate = 45;
        QualitySettings.vSyncCount = 0;

        DebugUtils.Log("LevelSelectDirector.Awake()");

		// A game still marked in progress will be saved by LoadDataCo, hence the Saving text on
		// the panel that stays up until ShowUI picks a screen.
		if (PlayerGameData.instance.IsGameInProgress()) {
			ShowLoadingPanel("Saving...");
		} else {
			ShowLoadingPanel("Loading...");
		}
	}
	
	void Start() {
        DebugUtils.Log("LevelSelectDirector.Start()");

        // Resetting time scale to 1 makes coroutine waits such as those in LoadSceneCo run at
        // normal speed, whatever the previous scene left set.
        Time.timeScale = 1f;

        // From here on, online status events drive OnlineStatusChangeListener, which can fire
        // while LoadDataCo is still running.
        OnlineServicesManager.instance.RegisterEventListener(OnlineStatusChangeListener);

        // Load volume settings
        Settings.LoadVolumePrefs();

        // Music and data loading run as two separate coroutines; neither waits for the other.
        StartCoroutine(StartPlaylistCo());

		StartCoroutine(LoadDataCo());
    }

    /// <summary>
    /// Reruns the load path of LoadDataCo. A non-null callback replaces ShowUI's default screen
    /// choice once data is ready; null lets ShowUI choose as on startup.
    /// </summary>
    public void Reload(System.Action callback) {
        DebugUtils.Log("LevelSelectDirector.Reload()");

        this.restoreUICallback = callback;
        StartCoroutine(LoadDataCo());
    }

	IEnumerator LoadDataCo() {
        DebugUtils.Log("LevelSelectDirector.LoadDataCo()");

		// A finished game still marked in progress is checked for chapter achievements and then
		// saved, before any cloud merge or local load.
		if (PlayerGameData.instance.IsGameInProgress()) {
            NewAchievements.instance.CheckChapterAchievements();
			PlayerGameData.instance.SaveFinishedGame();
		}

        if (OnlineServicesManager.IsLoggedIn()) {
            DebugUtils.Log("LevelSelectDirector.LoadDataCo(): IsLoggedIn()=TRUE");

            facebookButton.SetActive(false);

            // Attempt synchronization
            isSyncStarted = true;
            // The coroutine waits for the merge. The lambda is the failure handler passed to it,
            // which logs and falls back to local data.
            yield return StartCoroutine(ParseHelper.MergeCloudData(() => {
                DebugUtils.LogError("LevelSelectDirector: ParseHelper.MergeCloudData() FAILED");
                LoadLocalData();
            }));

            // Cleared after the merge whether it succeeded or used the local fallback.
            needsSyncAttempt = false;
        }
		else {
            DebugUtils.Log("LevelSelectDirector.LoadDataCo(): IsLoggedIn()=FALSE");

			facebookButton.SetActive(true);
			
			// Load offline data
			LoadLocalData();
		}

        // Advance a frame so changes can commit to PlayerPrefs
        yield return 0;

        ShowUI();
	}

    void LoadLocalData() {
        DebugUtils.Log("LevelSelectDirector.LoadLocalData()");

        // Only the call's effect matters here; the returned list is not kept.
        PlayerGameData.instance.GetLevelDataList();
    }

    IEnumerator StartPlaylistCo() {
        // Drops all playlists to volume 0.05 at once (duration 0), then after one frame switches
        // to Playlist1 and fades up to 0.6 over 2.3 seconds.
        MasterAudio.FadeAllPlaylistsToVolume(.05f, 0);
        yield return 0; // advance a frame so FadeAll can complete
        MasterAudio.ChangePlaylistByName("Playlist1", true);
        MasterAudio.FadeAllPlaylistsToVolume(.6f, 2.3f);
    }

	/// <summary>
	/// Chooses the first screen in priority order: pending restore callback, game summary, sign-in
	/// prompt, then the level-select grid.
	/// </summary>
	public void ShowUI() {
        DebugUtils.Log("LevelSelectDirector.ShowUI()");

        // Display the state we need?
        if (restoreUICallback != null) {
            restoreUICallback();
            restoreUICallback = null;
            return;
        }
        
		// Default to level select
		if (ShowGameSummary()) {
			return;
		}

        // Ask to sign in?
        long lastSignInTime = LocalStorage.GetLong(MyEnums.LocalStorageKey.LastSignInPromptTime);
        // The stored value is UTC DateTime ticks, and zero means no prompt was recorded. Example:
        // a prompt saved 25 hours ago gives TotalHours 25, which is above 24, so the prompt shows
        // again if FB is logged out and it has not shown in this run.
        System.TimeSpan elapsedSinceLastPrompt = new System.TimeSpan(System.DateTime.UtcNow.Ticks - lastSignInTime);
        if (!FB.IsLoggedIn && (lastSignInTime == 0 || elapsedSinceLastPrompt.TotalHours > 24) && !IsSignInPromptShown) {
            backgroundFX.SetActive(false);
            ShowPanel(loginPromptPanel);

            // Don't ask again until a certain period has elapsed
            LocalStorage.SaveLong(MyEnums.LocalStorageKey.LastSignInPromptTime, System.DateTime.UtcNow.Ticks);
            IsSignInPromptShown = true;
            return;
        }

        ShowLevelSelectPanelSilent();   // don't play transition, since we came from the title
	}
	
	public void ShowLoadingPanel(string text = "Loading...") {
        if (!loadingText.text.Equals(text)) {
            loadingText.text = text;
        }

        ShowPanel(loadingPanel);

        // Purple background with effects on; the same colour is used by level select, summaries
        // and leaderboards, while the trophy and dialog screens use blue.
        background.color = new Color32(124, 39, 229, 255);
        backgroundFX.SetActive(true);
    }

    public void ShowTrophyCollection() {
        ShowTrophyCollectionInternal(false);
    }

    public void ShowGameSummaryTrophies() {
        ShowTrophyCollectionInternal(true);
    }

    /// <summary>
    /// exitToGameSummary is passed straight to PopulateTrophyList; it is true only when entered
    /// through ShowGameSummaryTrophies.
    /// </summary>
    private void ShowTrophyCollectionInternal(bool exitToGameSummary) {

        background.color = new Color32(0, 96, 255, 255);
        backgroundFX.SetActive(true);

        AnalyticsManager.instance.Clicked(MyEnums.Scene.Levels, MyEnums.TrackedButton.TrophyCollection);

        ShowPanel(trophyCollectionPanel);
        MyTrophiesPanel trophyPanel = trophyCollectionPanel.GetComponentInChildren<MyTrophiesPanel>();
        trophyPanel.PopulateTrophyList(exitToGameSummary);

        MasterAudio.PlaySoundAndForget("Transition");
    }

    public void ShowLeaderboards() {
        background.color = new Color32(124, 39, 229, 255);
        backgroundFX.SetActive(true);

        AnalyticsManager.instance.Clicked(MyEnums.Scene.Levels, MyEnums.TrackedButton.Leaderboards);

        ShowPanel(leaderboardPanel);
        LeaderboardPanel leaderboardsPanel = leaderboardPanel.GetComponentInChildren<LeaderboardPanel>();
        leaderboardsPanel.ShowUI();

        MasterAudio.PlaySoundAndForget("Transition");
    }
    
    private void ShowLevelSelectPanelSilent() {
        DebugUtils.Log("LevelSelectDirector.ShowLevelSelectPanel()");

        // First see if we need to sync
        if (needsSyncAttempt) {
            this.Reload(null);
            return;
        }

        background.color = new Color32(124, 39, 229, 255);
        backgroundFX.SetActive(true);

        ShowPanel(levelSelectGrid.gameObject);
        levelSelectGrid.RefreshUI();
    }

	/// <summary>
	/// Silent variant plus the Exit sound; the sound plays even when the call turned into a reload.
	/// </summary>
	public void ShowLevelSelectPanel() {
        ShowLevelSelectPanelSilent();
        MasterAudio.PlaySoundAndForget("Exit");
	}

	public void ShowLevelSummarySilent(int levelNum) {

        DebugUtils.Log("LevelSelectDirector.ShowLevelSummary()");

        // First see if we need to sync
        if (needsSyncAttempt) {
            this.Reload(null);
            return;
        }

        background.color = new Color32(124, 39, 229, 255);
        backgroundFX.SetActive(true);

        // Hides every panel instead of going through ShowPanel, because LevelSummary.ShowLevel
        // activates its own GameObject.
        HideAllPanels();
        levelSummary.ShowLevel(levelNum);
	}

    public void ShowLevelSummary(int levelNum) {
        ShowLevelSummarySilent(levelNum);
        MasterAudio.PlaySoundAndForget("Transition");
    }

    /// <summary>
    /// After a summary closes, the store-rating dialog takes precedence over the social-follow
    /// dialog; level select appears only when neither wants to show.
    /// </summary>
    public void CloseLevelSummary() {
        if (storeRatePanel.ShouldShow()) {
            HideAllPanels();
            background.color = new Color32(0, 96, 255, 255);
            backgroundFX.SetActive(false);
            storeRatePanel.Show();
        }
        else if (socialFollowPanel.ShouldShow()) {
            HideAllPanels();
            background.color = new Color32(0, 96, 255, 255);
            backgroundFX.SetActive(false);
            socialFollowPanel.Show();
        }
        else {
            this.ShowLevelSelectPanel();
        }
    }

	/// <summary>
	/// Returns true when it showed a summary, which ends ShowUI's screen choice.
	/// </summary>
	public bool ShowGameSummary() {
        DebugUtils.Log("LevelSelectDirectory.ShowGameSummary()");

		if (PlayerGameData.instance.IsGameInProgress()) {
            DebugUtils.Log("LevelSelectDirectory.ShowGameSummary(): IsGameInProgress");
			ShowGameSummary(PlayerGameData.instance.GetCurrentLevelData());
			return true;
		}
        else if (Application.isEditor && debugGameSummary) {
            PlayerGameData.instance.StartNewGame(1);

            LevelDataObscured testLevelData = PlayerGameData.instance.GetCurrentLevelData();
            testLevelData.score = 300;
            testLevelData.comboSize = 2;
            testLevelData.killSize = 3;
            testLevelData.completed = true;
            testLevelData.gameOverReason = "You ran out of pills";

            ShowGameSummary(testLevelData);
            return true;
        }

        return false;
	}

	public void ShowGameSummary(LevelDataObscured gameResults) {
        background.color = new Color32(124, 39, 229, 255);
        backgroundFX.SetActive(true);

		// completed selects the success panel, otherwise the failed panel. Each is placed at
		// (1000, 1000) before activation and then animated by its own ShowLevelCo, run as a
		// coroutine on this director.
		if (gameResults.completed) {
            gameSuccessPanel.gameObject.transform.position = new Vector2(1000f, 1000f);
			ShowPanel(gameSuccessPanel.gameObject);

			StartCoroutine(gameSuccessPanel.ShowLevelCo(gameResults));
		}
		else {
            gameFailedPanel.gameObject.transform.position = new Vector2(1000f, 1000f);
			ShowPanel(gameFailedPanel.gameObject);
			
			StartCoroutine(gameFailedPanel.ShowLevelCo(gameResults));
		}
	}

    /// <summary>
    /// sender comes from the click listener on the grid's training item and is not used.
    /// </summary>
    public void ShowTrainingOptions(GameObject sender) {
        backgroundFX.SetActive(true);
        ShowPanel(helpPanel);
    }

    /// <summary>
    /// Choices reach scene 2 through GameSceneDirector's static fields; TrainingLevel is reset to
    /// null so an earlier training choice is not left set.
    /// </summary>
    public void StartLevel(int levelNum) {

        AnalyticsManager.instance.Clicked(MyEnums.Scene.Title, MyEnums.TrackedButton.Start, levelNum.ToString());

		GameSceneDirector.LevelNum = levelNum;
        GameSceneDirector.TrainingLevel = null;
		LoadScene(2);
	}

    public void StartTrainingLevelA() { StartTrainingLevel("A"); }
    public void StartTrainingLevelB() { StartTrainingLevel("B"); }
    public void StartTrainingLevelC() { StartTrainingLevel("C"); }

    public void StartTrainingLevel(string trainingLevel) {
        AnalyticsManager.instance.Clicked(MyEnums.Scene.Title, MyEnums.TrackedButton.Start, trainingLevel.ToString());

        // LevelNum -1 goes with a training run, and the letter travels in TrainingLevel.
        GameSceneDirector.LevelNum = -1;
        GameSceneDirector.TrainingLevel = trainingLevel;
        LoadScene(2);
    }

	public void FacebookButton() {
        backgroundFX.SetActive(false);
        ShowPanel(loginPromptPanel);
	}

    public void SignInButton() {
        OnlineServicesManager.instance.LoginFacebook();

        AnalyticsManager.instance.Clicked(MyEnums.Scene.Levels, MyEnums.TrackedButton.FacebookLogin);
    }

	public void ExitClicked() {
		PlayerGameData.instance.ClearAll(true);

        AnalyticsManager.instance.Clicked(MyEnums.Scene.Levels, MyEnums.TrackedButton.Exit);

        LoadScene(0);
	}

    // Scene management
    public void LoadScene(int sceneIndex) {
        StartCoroutine(LoadSceneCo(sceneIndex));
    }

    /// <summary>
    /// The playlist fades to 0.2 over 0.5 seconds. The two waits of 0.3 and 0.2 seconds also total
    /// 0.5, so the scene loads as the fade ends, with the loading panel shown for the last 0.2.
    /// </summary>
    public IEnumerator LoadSceneCo(int sceneIndex) {
        PlaylistController.InstanceByName("PlaylistController").FadeToVolume(.2f, .5f);
        yield return new WaitForSeconds(.3f);

        ShowLoadingPanel("Loading...");

        yield return new WaitForSeconds(.2f);

        Application.LoadLevel(sceneIndex);
    }

    /// <summary>
    /// With except null, every listed panel is hidden; otherwise the one panel equal to except by
    /// reference is left as it is. background and backgroundFX are not touched.
    /// </summary>
    public void HideAllPanels(GameObject except = null) {
		if (except == null || loadingPanel != except) {
			loadingPanel.SetActive(false);
		}
		if (except == null || levelSelectGrid.gameObject != except) {
			levelSelectGrid.gameObject.SetActive(false);
		}
		if (except == null || levelSummary.gameObject != except) {
			levelSummary.gameObject.SetActive(false);
		}
		if (except == null || gameSuccessPanel.gameObject != except) {
			gameSuccessPanel.gameObject.SetActive(false);
		}
		if (except == null || gameFailedPanel.gameObject != except) {
			gameFailedPanel.gameObject.SetActive(false);
		}
        if (except == null || trophyCollectionPanel != except) {
            trophyCollectionPanel.SetActive(false);
        }
        if (except == null || leaderboardPanel != except) {
            leaderboardPanel.SetActive(false);
        }
        if (except == null || loginPromptPanel != except) {
            loginPromptPanel.SetActive(false);
        }
        if (except == null || connectionErrorPanel != except) {
            connectionErrorPanel.SetActive(false);
        }
        if (except == null || socialFollowPanel.gameObject != except) {
            socialFollowPanel.gameObject.SetActive(false);
        }
        if (except == null || storeRatePanel.gameObject != except) {
            storeRatePanel.gameObject.SetActive(false);
        }
        if (except == null || helpPanel != except) {
            helpPanel.SetActive(false);
        }

	}
	
	/// <summary>
	/// Hiding first leaves the given panel as the only active one among those HideAllPanels knows.
	/// </summary>
	private void ShowPanel(GameObject panel) {
		HideAllPanels(panel);
		panel.SetActive(true);
	}

    public void OnlineStatusChangeListener(MyEnums.OnlineStatusEvent status) {
        if (status == MyEnums.OnlineStatusEvent.Faulted) {
            DebugUtils.LogError("LevelSelectDirector.OnlineStatusChangeListener, ev=" + status);
        }
        else {
            DebugUtils.Log("LevelSelectDirector.OnlineStatusChangeListener, ev=" + status);
        }

        // The LevelSummary class handles now these events on its own
        if (status == MyEnums.OnlineStatusEvent.LoggedOut) {
            return;
        }

        // A login before any merge began flags a sync for the next level-select or summary
        // request.
        if (status == MyEnums.OnlineStatusEvent.LoggedIn && !isSyncStarted) {
            needsSyncAttempt = true;
        }


        // Authenticating covers the screen with the loading panel, and Faulted replaces it with
        // the connection error panel. Any other event triggers Reload(null) only while the loading
        // panel is active in the hierarchy.
        if (status == MyEnums.OnlineStatusEvent.Authenticating) {
            ShowLoadingPanel("Connecting...");
        }
        else if (status == MyEnums.OnlineStatusEvent.Faulted) {
            backgroundFX.SetActive(false);
            ShowPanel(connectionErrorPanel);
        }
        // Only update the panel if we're not loading, since we don't want to restart the initial level load
        else if (loadingPanel.activeInHierarchy) {
            this.Reload(null);
        }
    }
}
