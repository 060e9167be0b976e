using System.Collections;
using Facebook;
using Facebook.MiniJSON;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class GameSuccess : MonoBehaviour {
	public UILabel levelNumLabel;
	public UILabel messageLabel;
	public Stars stars;
	public UILabel resultScore;
	public UILabel resultComboCount;
	public UILabel resultComboSize;
	public UILabel resultKill;
	public UITable table;
	public UIButton trophiesButton;

	// cache this
	private LevelSelectDirector sceneDirector;
	private int levelNum;

	private void Awake() {
		this.sceneDirector = FindObjectOfType<LevelSelectDirector>();
	}

	public IEnumerator ShowLevelCo(LevelDataObscured gameResults) {
		// keep off screen
		this.gameObject.transform.localScale = new Vector3(0,0,0);
		yield return 0;

		this.levelNum = (int)gameResults.level;
		// shown again after a sign-in that Share started with the input disabled
		SetUIActive(true);
		this.levelNumLabel.text = "Level " + this.levelNum;
		// Strictly greater: equalling the previous high score shows "Level Completed!".
		if((int)gameResults.score > gameResults.prevHighScore) {
			messageLabel.text = "New High Score!";
		} else {
			messageLabel.text = "Level Completed!";
		}
		stars.SetStarCount(gameResults.newStarCount);
		// "#,##0" adds grouping and keeps a zero, e.g. 12345 shows "12,345" and 0 shows "0".
		this.resultScore.text = gameResults.score.ToString("#,##0");
		this.resultComboCount.text = gameResults.comboCount.ToString();
		this.resultComboSize.text = gameResults.comboSize + "x";
		if(((int)gameResults.killSize) == 1) {
			resultKill.text = gameResults.killSize + " virus";
		} else {
			resultKill.text = gameResults.killSize + " viruses";
		}

		// show new trophy button?
		this.trophiesButton.gameObject.SetActive(PlayerGameData.instance.GetTrophyCollection().HaveNewTrophies());

		// dynamic sizing
		table.Reposition();

		// give a frame to recalc your sizes
		yield return new WaitForSeconds(0.11f);
		// Moved into place only after the wait so the table reposition and label sizes have
		// settled.
		this.gameObject.transform.position = new Vector2(0, 0);

		// animating it is just easier
		Animator anim = GetComponent<Animator>();
		anim.SetTrigger("Show");

		// wait to show trophies
		yield return new WaitForSeconds(1f);
		StartCoroutine(NewAchievements.instance.ShowChapterAchievementsCo());
	}

	public void PlayAppearSound() {
		MasterAudio.PlaySoundAndForget("ShowGameSummary");
	}

	public void CloseWindow() {
		this.sceneDirector.ShowLevelSummary(this.levelNum);
		OnlineServicesManager.ShowAd(this.levelNum);
	}

	/// <summary>
	/// When logged out, input is disabled and the share dialog opens only once the listener sees
	/// LoggedIn.
	/// </summary>
	public void ClickShareButton() {
		AnalyticsManager.instance.Clicked(MyEnums.Scene.Levels, MyEnums.TrackedButton.FacebookShare);
		if(OnlineServicesManager.IsLoggedIn()) {
			ShowShareDialog();
		}else {
			SetUIActive(false);
			OnlineServicesManager.instance.RegisterEventListener(OnlineStatusChangeListener);
			OnlineServicesManager.instance.LoginFacebook();
		}
	}

	private void ShowShareDialog() {
		// Reads the current level data from PlayerGameData, not the results passed to ShowLevelCo.
		LevelDataObscured gameResults = PlayerGameData.instance.GetCurrentLevelData();

		// set up message
		string myScore = "I just scored " + gameResults.score + " on level "
			+ gameResults.level + " in Virus Hunter! Can you beat it?";

		FB.Feed(
           string.Empty,
           "http://apps.facebook.com/" + FB.AppId + "/?challenge_brag=" + (FB.IsLoggedIn ? FB.UserId : "guest"),
           "Play Virus Hunter!",
           myScore,
           string.Empty,
           "https://www.studio.example/virushunter/images/vh-logo-400.png"
       );
	}

	// called by OnlineServicesManager when state changes
	public void OnlineStatusChangeListener(MyEnums.OnlineStatusEvent status) {
		DebugUtils.Log("OnlineStatusChangeListener.OnlineStatusChangeListener=" + status);

		// Any status event re-enables input, so a failed or cancelled login does not leave the
		// screen disabled.
		if(gameObject.activeInHierarchy) {
			// bring back up from cancel
			SetUIActive(true);
		}

		// facebook login ready (the director hides this panel while connecting, then shows it again)
		if(status == MyEnums.OnlineStatusEvent.LoggedIn) {
			// Unregistered before sharing so later status events do not open the dialog again.
			OnlineServicesManager.instance.UnregisterEventListener(OnlineStatusChangeListener);
			ShowShareDialog();
		}
	}

	public void SetUIActive( bool isActive ) {
		// Disables every Collider2D in active children so no NGUI control takes taps while a
		// Facebook call is pending.
		foreach (Collider2D col in this.gameObject.GetComponentsInChildren<Collider2D>()) {
			col.enabled = isActive;
		}
		// On re-enable, buttons reset to Normal so none stays drawn pressed.
		if (isActive) {
			foreach (UIButton button in this.gameObject.GetComponentsInChildren<UIButton>()) {
				button.SetState(UIButtonColor.State.Normal, false);
			}
		}
	}
}
