/*
 * Shows the failed-level result window. ShowLevelCo fills the labels from a level result and
 * reveals the window through its Animator. It then starts the chapter achievements display and a
 * looping taunt coroutine, which runs until CloseWindow stops it and hands control to the scene
 * director's level summary.
 */
using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;

public class GameFailed : MonoBehaviour {
	public UILabel messageLabel;
	public UILabel resultComboCount;
	public UILabel resultComboSize;
	public UILabel resultKill;
	public UIButton trophiesButton;
	public Bug1 bug1;
	public Bug3 bug3;
	public Bug5 bug5;

	// cache this
	private LevelSelectDirector sceneDirector;
	private int levelNum;

	private void Awake() {
		sceneDirector = FindObjectOfType<LevelSelectDirector>();
	}

	public IEnumerator ShowLevelCo(LevelDataObscured gameResults) {
		// keep off screen
		this.gameObject.transform.localScale = new Vector3(0,0,0);
		yield return 0;

		this.levelNum = (int)gameResults.level;
		// A reason needs at least two characters; a null, empty or one-character reason gives the
		// "Not Completed" text instead.
		if(gameResults.gameOverReason != null && gameResults.gameOverReason.Length > 1) {
			messageLabel.text = "Level " + this.levelNum + " Failed:\n" + gameResults.gameOverReason;
		} else {
			messageLabel.text = "Level " + this.levelNum + ":\nNot Completed";
		}
		resultComboCount.text = gameResults.comboCount.ToString();
		resultComboSize.text = gameResults.comboSize + "x";
		// Only a count of exactly one is singular, so a count of 0 reads "0 viruses".
		if(((int)gameResults.killSize) == 1) {
			resultKill.text = gameResults.killSize + " virus";
		} else {
			resultKill.text = gameResults.killSize + " viruses";
		}

		// show new trophy button?
		this.trophiesButton.gameObject.SetActive(PlayerGameData.instance.GetTrophyCollection().HaveNewTrophies());

		// give a frame to recalc your sizes
		yield return new WaitForSeconds(0.11f);
		this.gameObject.transform.position = new Vector2(0, 0);

		// animating it is just easier
		Animator anim = GetComponent<Animator>();
		anim.SetTrigger("Show");

		// wait to show trophies
		yield return new WaitForSeconds(1f);
		StartCoroutine(NewAchievements.instance.ShowChapterAchievementsCo());

		// restart coroutine
		StopCoroutine("TauntAnimations");
		StartCoroutine("TauntAnimations");
	}

	public void PlayAppearSound() {
		MasterAudio.PlaySoundAndForget("Wipe");
	}

	public void CloseWindow() {
		StopCoroutine("TauntAnimations");
		this.sceneDirector.ShowLevelSummary(this.levelNum);
		OnlineServicesManager.ShowAd(this.levelNum);
	}

	 public IEnumerator TauntAnimations() {
		// wait a moment to start
		yield return new WaitForSeconds(Random.Range(0.2f, 1.2f));
        
		while(true) {
			// run taunt animation
			int pickBug = Random.Range(0, 4);
			if(pickBug == 1) {
				bug1.RunTauntAnimation();
			} else if(pickBug == 2) {
				bug3.RunTaunt2Animation();
			} else if(pickBug == 3) {
				bug5.RunTauntAnimation();
			}

			// wait till next animation
			yield return new WaitForSeconds(Random.Range(3.5f, 6.2f));
		}
	}
}
