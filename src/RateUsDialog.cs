/*
 * Decides when to show a prompt asking the player to rate the app, records each showing, and
 * handles the store buttons. ShouldShow reads counters from LocalStorage. Show increments
 * RateUsCount and stamps LastNagTime, which ShouldShow's schedule then checks. A rate click stores
 * -1.
 */
using UnityEngine;
using System;

public class RateUsDialog : MonoBehaviour {

  public GameObject iosRateButton;
  public GameObject androidRateButton;
  public LevelSelectDirector director;

  /// <summary>
  /// Shows the Android button and hides the iOS one, whatever the platform.
  /// </summary>
  void Start() {
    androidRateButton.SetActive(true);
    iosRateButton.SetActive(false);
  }

  public bool ShouldShow() {
    // Requires at least 4 games played and IsNagPromptShown not yet set, which Show sets.
    if (PlayerGameData.instance.GameCount < 4 || PlayerGameData.instance.IsNagPromptShown) {
      return false;
    }

    long followUsCount = LocalStorage.GetLong(MyEnums.LocalStorageKey.FollowUsCount);
    long rateUsCount   = LocalStorage.GetLong(MyEnums.LocalStorageKey.RateUsCount);

    DebugUtils.Log("rateUsCount={0}, followUsCount={1}", rateUsCount, followUsCount);

    // Debug builds skip the schedule and show the prompt whenever rateUsCount is at most
    // followUsCount.
    if (Debug.isDebugBuild && rateUsCount <= followUsCount) {
      return true;
    }
    else if (rateUsCount > followUsCount && followUsCount >= 0) {
      return false;
    }
    // Subject has been nagged 4 times
    if (rateUsCount < 0 || rateUsCount >= 4) {
      return false;
    }

    // LastNagTime holds UTC ticks, and 0 means never shown. For example, rateUsCount 2 with the
    // last prompt 3 days ago misses the 4-day wait, so no prompt.
    long lastNagTime    = LocalStorage.GetLong(MyEnums.LocalStorageKey.LastNagTime);
    TimeSpan timeSinceNag = new TimeSpan(DateTime.UtcNow.Ticks - lastNagTime);

    DebugUtils.Log("daysSinceLastNag={0}", timeSinceNag.TotalDays);

    // Schedule of Nags
    // Nag 1: Never nagged, or after 1 day
    // Nag 2: After 2 days
    // Nag 3: After 4 days
    // Nag 4: After 6 days
    if (rateUsCount == 0 && (lastNagTime == 0 || timeSinceNag.TotalDays >=1)) {  
      return true;
    }
    if (rateUsCount == 1 && (lastNagTime == 0 || timeSinceNag.TotalDays >=2)) {  
      return true;
    }
    if (rateUsCount == 2 && (lastNagTime == 0 || timeSinceNag.TotalDays>=4)) {
      return true;
    }
    if (rateUsCount == 3 && (lastNagTime == 0 || timeSinceNag.TotalDays>=6)) {
      return true;
    }
    return false;
  }

  public void Show() {
    long rateUsCount = LocalStorage.GetLong(MyEnums.LocalStorageKey.RateUsCount);
    LocalStorage.SaveLong(MyEnums.LocalStorageKey.LastNagTime, DateTime.UtcNow.Ticks);    
    LocalStorage.SaveLong(MyEnums.LocalStorageKey.RateUsCount, rateUsCount + 1);
    PlayerGameData.instance.IsNagPromptShown = true;
    gameObject.SetActive(true);
  }

  public void RateAppStoreClick() {
    // -1 marks the app as rated; outside debug builds, ShouldShow's rateUsCount < 0 check then
    // declines every later prompt.
    LocalStorage.SaveLong(MyEnums.LocalStorageKey.RateUsCount, -1);
    AnalyticsManager.instance.Clicked(MyEnums.Scene.Levels, MyEnums.TrackedButton.RateOnAppStore);
    OnlineServicesManager.OpenAppStore();
    director.ShowLevelSelectPanel();
  }

  public void RateGoogleStoreClick() {
    LocalStorage.SaveLong(MyEnums.LocalStorageKey.RateUsCount, -1);
    AnalyticsManager.instance.Clicked(MyEnums.Scene.Levels, MyEnums.TrackedButton.RateOnGooglePlay);
    OnlineServicesManager.OpenGoogleStore();    
    director.ShowLevelSelectPanel();
  }
}
