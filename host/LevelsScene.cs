/*
 * Builds the level-select scene in code, creating every panel and wiring each field its director
 * and panels read. RegisterPrefabs fills four static prefab fields, and Build and its helpers hand
 * them to the grid, trophy panel and leaderboard lists, so RegisterPrefabs must run first. Build
 * creates the director outside the UI root and then builds the panels under the root, most of them
 * inactive. Each helper returns the component that a director field holds. BuildLeaderboard serves
 * both the global leaderboard and the per-level one inside the summary, and for the per-level one
 * it also gives the summary its two score labels.
 */
using UnityEngine;

namespace Host
{
	/// <summary>Scene 1, "Levels": the level-select director with every panel and field that it and its panels use, buttons wired as the inspector would.</summary>
	public static class LevelsScene
	{
		/// <summary>
		/// These are set once by RegisterPrefabs and read by Build and its helpers.
		/// </summary>
		private static GameObject levelItemPrefab, trainingTilePrefab, trophyRowPrefab, leaderboardRowPrefab;

		/// <summary>The prefabs that the scene's fields point at.</summary>
		public static void RegisterPrefabs()
		{
			levelItemPrefab = Engine.Prefab("Level");
			LevelSelectItem item = levelItemPrefab.AddComponent<LevelSelectItem>();
			// The UIButton and collider make each tile tappable; Session.FindTappable only
			// considers objects with a UIButton or UIEventListener.
			levelItemPrefab.AddComponent<UIButton>();
			levelItemPrefab.AddComponent<BoxCollider2D>();
			item.label = Ui.Label("Number", levelItemPrefab.transform);
			item.stars = Ui.Stars(levelItemPrefab.transform);
			item.lockIcon = Ui.Add<UISprite>("Lock", levelItemPrefab.transform).gameObject;

			trainingTilePrefab = Engine.Prefab("Training");
			// The training tile has only a button and collider, with no component of its own.
			trainingTilePrefab.AddComponent<UIButton>();
			trainingTilePrefab.AddComponent<BoxCollider2D>();

			trophyRowPrefab = Engine.Prefab("TrophyRow");
			TrophyRow row = trophyRowPrefab.AddComponent<TrophyRow>();
			row.icon = Ui.Add<UI2DSprite>("Icon", trophyRowPrefab.transform);
			row.title = Ui.Label("Title", trophyRowPrefab.transform);
			row.description = Ui.Label("Description", trophyRowPrefab.transform);
			row.newIndicator = Ui.Label("New", trophyRowPrefab.transform, "NEW!").gameObject;
			row.background = trophyRowPrefab.AddComponent<UISprite>();
			// There are three sprites that carry only a name, one for each row state: locked,
			// earned and new.
			row.lockedIcon = new Sprite { name = "trophy_locked" };
			row.earnedIcon = new Sprite { name = "trophy_earned" };
			row.newIcon = new Sprite { name = "trophy_new" };

			leaderboardRowPrefab = Engine.Prefab("LeaderboardRow");
			// The leaderboard row is just three labels, with no component of its own.
			Ui.Label("Rank", leaderboardRowPrefab.transform);
			Ui.Label("Name", leaderboardRowPrefab.transform);
			Ui.Label("Score", leaderboardRowPrefab.transform);
		}

		public static void Build()
		{
			// The director has a null parent, so it becomes its own root and is not placed under
			// the UI root.
			LevelSelectDirector director = Ui.Add<LevelSelectDirector>("LevelSelectDirector", null);
			Transform root = Ui.Node("UI Root", null).transform;
			director.background = Ui.Add<UISprite>("Background", root);
			director.backgroundFX = Ui.Node("BackgroundFX", root);
			director.profilePicTexture = Ui.Add<UITexture>("ProfilePic", root);

			// The loading panel and its text start active, unlike the other panels.
			director.loadingPanel = Ui.Node("LoadingPanel", root);
			director.loadingText = Ui.Label("LoadingText", director.loadingPanel.transform, "Loading...");

			// Each builder creates its panel inactive and wires its buttons to the panel or to the
			// director.
			director.levelSelectGrid = BuildGrid(root, director);
			director.levelSummary = BuildSummary(root, director);
			director.gameSuccessPanel = BuildSuccess(root, director);
			director.gameFailedPanel = BuildFailed(root, director);
			NewAchievements achievements = Ui.Add<NewAchievements>("NewAchievements", root);
			// The new-achievements object is active and gets a single label.
			achievements.label = Ui.Label("Label", achievements.transform);

			// The trophy collection starts hidden; its Back button calls the trophies panel, not
			// the director.
			director.trophyCollectionPanel = Ui.Node("TrophyCollectionPanel", root, false);
			MyTrophiesPanel trophies = Ui.Add<MyTrophiesPanel>("MyTrophies", director.trophyCollectionPanel.transform);
			trophies.grid = Ui.Add<UIGrid>("Grid", trophies.transform);
			trophies.trophyRowPrefab = trophyRowPrefab;
			Ui.Button("Back", trophies.transform, trophies, "BackButton");

			director.leaderboardPanel = Ui.Node("LeaderboardsPanel", root, false);
			// The global leaderboard passes a null summary, so its two score labels are never
			// stored.
			BuildLeaderboard(director.leaderboardPanel.transform, false, null, null);
			// Several panels have buttons named "Back" or "Later". FindTappable returns the first
			// active match, and GetComponentsInChildren skips inactive objects by default, so only
			// the button on the visible panel can be found.
			Ui.Button("Back", director.leaderboardPanel.transform, director, "ShowLevelSelectPanel");

			director.loginPromptPanel = Ui.Node("LoginPromptPanel", root, false);
			Ui.Label("Message", director.loginPromptPanel.transform, "Sign in with Facebook to save your progress and play with friends");
			Ui.Button("Sign In", director.loginPromptPanel.transform, director, "SignInButton");
			Ui.Button("Not Now", director.loginPromptPanel.transform, director, "ShowLevelSelectPanel");

			director.connectionErrorPanel = Ui.Node("ConnectionErrorPanel", root, false);
			Ui.Label("Message", director.connectionErrorPanel.transform, "Could not connect");
			Ui.Button("OK", director.connectionErrorPanel.transform, director, "ShowLevelSelectPanel");

			// The rate panel starts inactive and holds a reference back to the director.
			RateUsDialog rate = Ui.Add<RateUsDialog>("RateUsPanel", root, false);
			rate.director = director;
			Ui.Label("Message", rate.transform, "Enjoying the game? Please rate it!");
			// Both store buttons are built and stored on the panel.
			rate.iosRateButton = Ui.Button("Rate on App Store", rate.transform, rate, "RateAppStoreClick").gameObject;
			rate.androidRateButton = Ui.Button("Rate on Google Play", rate.transform, rate, "RateGoogleStoreClick").gameObject;
			Ui.Button("Later", rate.transform, director, "ShowLevelSelectPanel");
			director.storeRatePanel = rate;

			FollowUsDialog follow = Ui.Add<FollowUsDialog>("FollowUsPanel", root, false);
			follow.director = director;
			Ui.Label("Message", follow.transform, "Follow us for news and new levels!");
			Ui.Button("Follow on Facebook", follow.transform, follow, "FollowFacebookClick");
			Ui.Button("Follow on Twitter", follow.transform, follow, "FollowTwitterClick");
			Ui.Button("Later", follow.transform, director, "ShowLevelSelectPanel");
			director.socialFollowPanel = follow;

			// The help panel offers the three training levels by letter, each calling its own
			// director method.
			director.helpPanel = Ui.Node("HelpPanel", root, false);
			Ui.Label("Title", director.helpPanel.transform, "Training");
			Ui.Button("A", director.helpPanel.transform, director, "StartTrainingLevelA");
			Ui.Button("B", director.helpPanel.transform, director, "StartTrainingLevelB");
			Ui.Button("C", director.helpPanel.transform, director, "StartTrainingLevelC");
			Ui.Button("Back", director.helpPanel.transform, director, "ShowLevelSelectPanel");
		}

		private static LevelSelectGrid BuildGrid(Transform root, LevelSelectDirector director)
		{
			// The grid starts inactive, like the other panels made by helpers.
			LevelSelectGrid grid = Ui.Add<LevelSelectGrid>("LevelSelectGrid", root, false);
			Transform t = grid.transform;
			grid.chapterTitle = Ui.Label("ChapterTitle", t);
			grid.prevChapterButton = Ui.Button("Prev", t, grid, "PrevChapter").gameObject;
			grid.nextChapterButton = Ui.Button("Next", t, grid, "NextChapter").gameObject;
			grid.grid = Ui.Add<UIGrid>("Grid", t);
			grid.comingSoon = Ui.Label("ComingSoon", t, "Coming Soon").gameObject;
			grid.levelSelectPrefab = levelItemPrefab;
			grid.trainingPrefab = trainingTilePrefab;
			// The Facebook button is placed on the grid but stored on the director.
			director.facebookButton = Ui.Button("Facebook", t, director, "FacebookButton").gameObject;
			Ui.Button("Trophies", t, director, "ShowTrophyCollection");
			Ui.Button("Leaderboards", t, director, "ShowLeaderboards");
			Ui.Button("Exit", t, director, "ExitClicked");
			return grid;
		}

		private static LevelSummary BuildSummary(Transform root, LevelSelectDirector director)
		{
			LevelSummary summary = Ui.Add<LevelSummary>("LevelSummary", root, false);
			Transform t = summary.transform;
			summary.title = Ui.Label("Title", t);
			summary.description = Ui.Label("Description", t);
			summary.stars = Ui.Stars(t);
			// Each button table has a "Play" button calling ClickPlayButton; a tap by name finds
			// whichever one is in an active table first.
			summary.firstPlayButtons = Ui.Add<UITable>("FirstPlayButtons", t);
			Ui.Button("Play", summary.firstPlayButtons.transform, summary, "ClickPlayButton");
			summary.playAgainButtons = Ui.Add<UITable>("PlayAgainButtons", t);
			Ui.Button("Play", summary.playAgainButtons.transform, summary, "ClickPlayButton");
			summary.nextLevelButton = Ui.Button("Next", summary.playAgainButtons.transform, summary, "ClickNextButton");
			Ui.Button("Back", t, director, "CloseLevelSummary");
			// The per-level leaderboard is nested inside the summary and gets the summary so it
			// can pass back the score labels.
			summary.leaderboardPanel = BuildLeaderboard(t, true, summary, director);
			return summary;
		}

		private static LeaderboardPanel BuildLeaderboard(Transform parent, bool isLevel, LevelSummary summary, LevelSelectDirector director)
		{
			// The object name depends on isLevel, which is also copied onto the panel.
			LeaderboardPanel panel = Ui.Add<LeaderboardPanel>(isLevel ? "LevelLeaderboard" : "Leaderboard", parent);
			Transform t = panel.transform;
			panel.isLevelLeaderboard = isLevel;
			panel.needLoginPanel = Ui.Node("NeedLoginPanel", t, false);
			Ui.Label("Message", panel.needLoginPanel.transform, "Sign in to see your friends' scores");
			// A "Score" label sits inside both the sign-in panel and the invite panel; they are
			// local here and kept only through the summary.
			UILabel loginText = Ui.Label("Score", panel.needLoginPanel.transform);
			Ui.Button("Sign In", panel.needLoginPanel.transform, panel, "SignInButton");
			panel.needFriendsPanel = Ui.Node("NeedFriendsPanel", t, false);
			Ui.Label("Message", panel.needFriendsPanel.transform, "Invite your friends to play");
			UILabel friendsText = Ui.Label("Score", panel.needFriendsPanel.transform);
			Ui.Button("Invite", panel.needFriendsPanel.transform, panel, "ClickInviteButton");
			panel.loadingPanel = Ui.Node("LoadingPanel", t, false);
			Ui.Label("Message", panel.loadingPanel.transform, "Loading...");
			// The list starts inactive; the panel keeps only its game object.
			Leaderboard list = Ui.Add<Leaderboard>("ListPanel", t, false);
			list.grid = Ui.Add<UIGrid>("Grid", list.transform);
			list.rowPrefab = leaderboardRowPrefab;
			panel.leaderboardPanel = list.gameObject;
			if (summary != null) {
				summary.scoreLoginPanel = loginText;
				summary.scoreFriendsPanel = friendsText;
			}
			return panel;
		}

		private static GameSuccess BuildSuccess(Transform root, LevelSelectDirector director)
		{
			GameSuccess panel = Ui.Add<GameSuccess>("GameSuccessPanel", root, false);
			Transform t = panel.transform;
			// The success panel gets an Animator alongside its result labels.
			panel.gameObject.AddComponent<Animator>();
			panel.messageLabel = Ui.Label("Message", t);
			panel.levelNumLabel = Ui.Label("LevelNum", t);
			panel.stars = Ui.Stars(t);
			// The result labels sit under the Results table, unlike the failed panel, which puts
			// them directly under its root.
			panel.table = Ui.Add<UITable>("Results", t);
			panel.resultScore = Ui.Label("Score", panel.table.transform);
			panel.resultComboCount = Ui.Label("ComboCount", panel.table.transform);
			panel.resultComboSize = Ui.Label("ComboSize", panel.table.transform);
			panel.resultKill = Ui.Label("Kill", panel.table.transform);
			panel.trophiesButton = Ui.Button("Trophies", t, director, "ShowGameSummaryTrophies");
			Ui.Button("Share", t, panel, "ClickShareButton");
			Ui.Button("Close", t, panel, "CloseWindow");
			return panel;
		}

		private static GameFailed BuildFailed(Transform root, LevelSelectDirector director)
		{
			GameFailed panel = Ui.Add<GameFailed>("GameFailedPanel", root, false);
			Transform t = panel.transform;
			panel.gameObject.AddComponent<Animator>();
			panel.messageLabel = Ui.Label("Message", t);
			panel.resultComboCount = Ui.Label("ComboCount", t);
			panel.resultComboSize = Ui.Label("ComboSize", t);
			panel.resultKill = Ui.Label("Kill", t);
			panel.bug1 = Ui.Add<Bug1>("Bug1", t);
			panel.bug3 = Ui.Add<Bug3>("Bug3", t);
			panel.bug5 = Ui.Add<Bug5>("Bug5", t);
			// Each of the three bug objects gets its own Animator.
			foreach (MonoBehaviour bug in new MonoBehaviour[] { panel.bug1, panel.bug3, panel.bug5 }) bug.gameObject.AddComponent<Animator>();
			// Both result panels have a Trophies button that calls ShowGameSummaryTrophies on the
			// director.
			panel.trophiesButton = Ui.Button("Trophies", t, director, "ShowGameSummaryTrophies");
			Ui.Button("Close", t, panel, "CloseWindow");
			return panel;
		}
	}
}
