/*
 * Drives a friends leaderboard view that switches among four child panels: loading, sign-in
 * prompt, no-friends notice and the board itself. ShowUI activates it and calls RefreshUI, which
 * picks a panel from cached data and login state. When logged in without data, RefreshUI starts
 * one friend-list fetch followed by a Parse leaderboard coroutine, whose callback stores the
 * result and refreshes again. Only the overall board listens for online status changes,
 * registering in ShowUI and removing the listener in OnDisable.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;

public class LeaderboardPanel : MonoBehaviour {
	public GameObject needLoginPanel;
	public GameObject needFriendsPanel;
	public GameObject leaderboardPanel;
	public GameObject loadingPanel;
	public bool isLevelLeaderboard = false;

	/// <summary>
	/// Set once a fetch begins and cleared only when ShowUI gets a different level, so RefreshUI
	/// starts at most one fetch per level.
	/// </summary>
	private bool syncStarted = false;
	private bool isOnlineListenerRegistered = false;
	private LeaderboardDataList levelLeaderboard = null;
	private LeaderboardEntry myLevelLeaderboardEntry = null;
	private int levelNum = 0;

	// use this when new dictionary data is available
	public void ShowUI(int levelNum = 0, LeaderboardEntry myLevelLeaderboardEntry = null) {
		// register listener for online status changes (returns ShowUI call to update screen)
		if(!isOnlineListenerRegistered && !isLevelLeaderboard) {
			OnlineServicesManager.instance.RegisterEventListener(OnlineStatusChangeListener);
			isOnlineListenerRegistered = true;
		}

		// tied to level, dump its cache and reset loading state if level changes
		if(this.levelNum != levelNum) {
			this.levelNum = levelNum;
			this.myLevelLeaderboardEntry = myLevelLeaderboardEntry;
			this.levelLeaderboard = null; // do this first so Leaderboard.SetData doesn't return immediately
			this.syncStarted = false; // sync again
		}

		gameObject.SetActive(true);
		RefreshUI();
	}

	void OnDisable() {
		if(OnlineServicesManager.instance != null && isOnlineListenerRegistered) {
			OnlineServicesManager.instance.UnregisterEventListener(OnlineStatusChangeListener);
			isOnlineListenerRegistered = false;
		}
	}

	// show requested panel
	private void ShowPanel(GameObject panel) {
		// Panels are compared by reference, so passing one of the four shows only that one, and
		// anything else hides all four.
		loadingPanel.SetActive(panel == loadingPanel);
		needLoginPanel.SetActive(panel == needLoginPanel);
		needFriendsPanel.SetActive(panel == needFriendsPanel);
		leaderboardPanel.SetActive(panel == leaderboardPanel);
	}

	/// <summary>
	/// Calling SetUIActive(true) first is what re-enables input turned off by SignInButton once the
	/// status listener triggers a refresh.
	/// </summary>
	private void RefreshUI() {
		// update cancel/close button
		SetUIActive(true);

		// which data to use
		LeaderboardDataList currentLeaderboardData = null;
		LeaderboardEntry currentLeaderboardEntry = null;
		if(this.isLevelLeaderboard) {
			currentLeaderboardData = this.levelLeaderboard;
			currentLeaderboardEntry = this.myLevelLeaderboardEntry;
		} else {
			currentLeaderboardData = PlayerGameData.instance.GetLeaderboardData(false);
			currentLeaderboardEntry = PlayerGameData.instance.GetMyLeaderboardEntry();
		}

		// show leardboard with data
		if(currentLeaderboardData != null) {
			if(currentLeaderboardData.Count() > 0) {
				ShowPanel(leaderboardPanel);
				Leaderboard leaders = leaderboardPanel.GetComponent<Leaderboard>();
				leaders.SetData(currentLeaderboardData, currentLeaderboardEntry);
			} else {
				ShowPanel(needFriendsPanel);
			}
		// show please sign in panel
		}else if(!OnlineServicesManager.IsLoggedIn()) {
			ShowPanel(needLoginPanel);
		// start loading or loading
		}else if(OnlineServicesManager.IsLoggedIn() && !syncStarted) {
			// update loading screen
			syncStarted = true;
			// syncStarted is set before the asynchronous request, so a refresh arriving meanwhile
			// matches no branch and leaves the loading panel up.
			ShowPanel(loadingPanel);

			// sync friendlist and Parse data
			OnlineServicesManager.instance.GetFriendList((friendlist, isError) => {
				// On a friend-list error syncStarted stays true, so later refreshes for this level
				// change no panel and fetch nothing.
				if(isError) {
					DebugUtils.Log("LeaderboardPanel: Error downloading Facebook friend list.");
				} else {
					if(this.isLevelLeaderboard) {
						// load level leaderboard
						StartCoroutine(ParseHelper.GetLevelLeaderboard(this.levelNum, friendlist, LevelLeaderboardCallback));
					} else {
						// load overall leaderboard
						StartCoroutine(ParseHelper.GetFriendLeaderboardData(friendlist, LeaderboardCallback));
					}
				}
			});
		}
	}

	// called by OnlineServicesManager when state changes
	public void OnlineStatusChangeListener(MyEnums.OnlineStatusEvent status) {
		DebugUtils.Log("OnlineStatusChangeListener.OnlineStatusChangeListener=" + status);

		// ignore if hidden
		if(!gameObject.activeInHierarchy) {
			return;
		}

		// Authenticating only swaps in the loading panel; every other status reruns RefreshUI to
		// redraw from current data and login state.
		if(status == MyEnums.OnlineStatusEvent.Authenticating) {
			ShowPanel(loadingPanel);
		}else {
			RefreshUI();
		}
	}

	//
	// Called when Parse returns friend's leaderboard
	//
	public void LevelLeaderboardCallback(LeaderboardDataList newLevelLeaderboard, bool isError) {
		if(isError) {
			DebugUtils.Log("LeaderboardPanel.LevelLeaderboardCallback returned ERROR");
		} else {
			DebugUtils.Log("LeaderboardPanel.LevelLeaderboardCallback returned SUCCESS");
		}
		// The result is stored even on error; a null list then lets RefreshUI fall through to the
		// sign-in check.
		this.levelLeaderboard = newLevelLeaderboard;
		this.RefreshUI();
	}

	//
	// Called when Parse returns friend's leaderboard
	//
	public void LeaderboardCallback(LeaderboardDataList newLeaderboardData, bool isError) {
		PlayerGameData.instance.SetLeaderboardData(newLeaderboardData);
		RefreshUI();
	}

	public void SignInButton() {
		OnlineServicesManager.instance.LoginFacebook();
		AnalyticsManager.instance.Clicked(MyEnums.Scene.Levels, MyEnums.TrackedButton.FacebookLogin);
		SetUIActive(false);
	}

	public void SetUIActive( bool isActive ) {
		// enable/disable colliders
		foreach (Collider2D col in this.gameObject.GetComponentsInChildren<Collider2D>()) {
			col.enabled = isActive;
		}
		// switch to normal state
		if (isActive){
			foreach (UIButton button in this.gameObject.GetComponentsInChildren<UIButton>()) {
				button.SetState(UIButtonColor.State.Normal, false);
			}
		}
	}

	public void ClickInviteButton() {
		AnalyticsManager.instance.Clicked(MyEnums.Scene.Levels, MyEnums.TrackedButton.FacebookInvite);
		// Both paths disable input; the sign-in path relies on a later refresh, and the request
		// path relies on appRequestCallback, to turn it back on.
		if(!FB.IsLoggedIn) {
			OnlineServicesManager.instance.LoginFacebook();
			SetUIActive(false);
			AnalyticsManager.instance.Clicked(MyEnums.Scene.Levels, MyEnums.TrackedButton.FacebookLogin);
		} else {
			SetUIActive(false);
			FB.AppRequest(
				"Virus Hunter is contagious! Check it out.",
				null,
				null,
				null,
				null,
				null,
				"Play Virus Hunter with me!",
				appRequestCallback
			);
		}
	}

	private void appRequestCallback(FBResult result) {
		Util.Log ("appRequestCallback");
		if (result != null) {
			var responseObject = Json.Deserialize(result.Text) as Dictionary<string, object>;
			object obj = 0;
			if (responseObject == null) {
				Util.Log("LeaderboardPanel: Invite Request returned no data");
			} else if (responseObject.TryGetValue("cancelled", out obj)) {
				Util.Log("LeaderboardPanel: Invite Request cancelled");
			} else if (responseObject.TryGetValue("request", out obj)) {
				Util.Log("LeaderboardPanel: Invite Request sent");
			}
		}
		// Runs whether or not the result parsed, so input comes back whenever this callback fires.
		SetUIActive(true);
	}
}
