using UnityEngine;
using System;

/// <summary>
/// The prompt to follow the studio, taking turns with RateUsDialog: its own count is
/// FollowUsCount and it waits while it has been shown more often than the rate prompt.
/// </summary>
public class FollowUsDialog : MonoBehaviour {

  public const string FacebookPageUrl = "https://www.studio.example/facebook";
  public const string TwitterPageUrl = "https://www.studio.example/twitter";

  public LevelSelectDirector director;

  /// <summary>
  /// Follow prompt gate: needs at least 4 games and no prompt yet this session; FollowUsCount set
  /// to -1 after a follow click, or reaching 4, stops it for good.
  /// </summary>
  public bool ShouldShow() {
    if (PlayerGameData.instance.GameCount < 4 || PlayerGameData.instance.IsNagPromptShown) {
      return false;
    }

    long followUsCount = LocalStorage.GetLong(MyEnums.LocalStorageKey.FollowUsCount);
    long rateUsCount   = LocalStorage.GetLong(MyEnums.LocalStorageKey.RateUsCount);

    DebugUtils.Log("followUsCount={0}, rateUsCount={1}", followUsCount, rateUsCount);

    if (Debug.isDebugBuild && followUsCount <= rateUsCount) {
      return true;
    }
    else if (followUsCount > rateUsCount && rateUsCount >= 0) {
      return false;
    }
    // Subject has been nagged 4 times
    if (followUsCount < 0 || followUsCount >= 4) {
      return false;
    }

    long lastNagTime    = LocalStorage.GetLong(MyEnums.LocalStorageKey.LastNagTime);
    TimeSpan timeSinceNag = new TimeSpan(DateTime.UtcNow.Ticks - lastNagTime);

    DebugUtils.Log("daysSinceLastNag={0}", timeSinceNag.TotalDays);

    // Same schedule as the rate prompt: never nagged or after 1, 2, 4 and 6 days.
    if (followUsCount == 0 && (lastNagTime == 0 || timeSinceNag.TotalDays >= 1)) {
      return true;
    }
    if (followUsCount == 1 && (lastNagTime == 0 || timeSinceNag.TotalDays >= 2)) {
      return true;
    }
    if (followUsCount == 2 && (lastNagTime == 0 || timeSinceNag.TotalDays >= 4)) {
      return true;
    }
    if (followUsCount == 3 && (lastNagTime == 0 || timeSinceNag.TotalDays >= 6)) {
      return true;
    }
    return false;
  }

  public void Show() {
    long followUsCount = LocalStorage.GetLong(MyEnums.LocalStorageKey.FollowUsCount);
    LocalStorage.SaveLong(MyEnums.LocalStorageKey.LastNagTime, DateTime.UtcNow.Ticks);
    LocalStorage.SaveLong(MyEnums.LocalStorageKey.FollowUsCount, followUsCount + 1);
    PlayerGameData.instance.IsNagPromptShown = true;
    gameObject.SetActive(true);
  }

  public void FollowFacebookClick() {
    // -1 marks the player as having followed, which ShouldShow treats as never ask again.
    LocalStorage.SaveLong(MyEnums.LocalStorageKey.FollowUsCount, -1);
    AnalyticsManager.instance.Clicked(MyEnums.Scene.Levels, MyEnums.TrackedButton.FacebookFollow);
    Application.OpenURL(FacebookPageUrl);
    director.ShowLevelSelectPanel();
  }

  public void FollowTwitterClick() {
    LocalStorage.SaveLong(MyEnums.LocalStorageKey.FollowUsCount, -1);
    AnalyticsManager.instance.Clicked(MyEnums.Scene.Levels, MyEnums.TrackedButton.TwitterFollow);
    Application.OpenURL(TwitterPageUrl);
    director.ShowLevelSelectPanel();
  }
}
