/*
 * Keeps the signed-in Parse user's game data in step with the cloud. Three getters return the
 * leaderboard, level and trophy records linked from the user, creating and linking unsaved ones
 * when none is found. MergeCloudData uses those getters after refreshing the user, merges the
 * records with data read from disk, saves in both places, and clears pending local counters only
 * after a successful upload. The other coroutines poll Parse tasks once per frame, either calling
 * Cloud Code for friend leaderboards or deleting the remote records and all PlayerPrefs, and
 * report results through callbacks.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics;
using Parse;

public class ParseHelper {

    /// <summary>
    /// Returns the user's linked LeaderboardEntry, or builds one whose ACL belongs to the user and
    /// links it. A new record has no ObjectId until saved, and MergeCloudData uses that to skip
    /// fetching it. Nothing is saved here. ParseUser.CurrentUser must be non-null.
    /// </summary>
    public static ParseObject GetLeaderboardEntry () {
      ParseUser user = ParseUser.CurrentUser;
      ParseObject leaderboardEntry = null;
      if (user.ContainsKey("leaderboardEntry")) {
        leaderboardEntry = user.Get<ParseObject>("leaderboardEntry");
      }
      if (leaderboardEntry == null) {
        DebugUtils.Log("ParseHelper.GetPlayerDataObject(): ParseUser's LeaderboardEntry is null, creating new...");
        leaderboardEntry = new ParseObject("LeaderboardEntry");
        leaderboardEntry["userid"] = user.ObjectId;
        leaderboardEntry["FB_userid"] = FB.UserId;
        leaderboardEntry["FB_name"] = OnlineServicesManager.instance.GetProfileInfo(MyEnums.ProfileInfo.username);
        leaderboardEntry.ACL = new ParseACL(user);
        user["leaderboardEntry"] = leaderboardEntry;
      }
      else 
      {
        // An existing record keeps its stored FB_userid, but FB_name is rewritten on every call so
        // a changed profile name goes out with the next save.
        if (!leaderboardEntry.ContainsKey("FB_userid")) {
          leaderboardEntry["FB_userid"] = FB.UserId;
        }
        leaderboardEntry["FB_name"] = OnlineServicesManager.instance.GetProfileInfo(MyEnums.ProfileInfo.username);
      }
      return leaderboardEntry;
    }

    /// <summary>
    /// Same get-or-create pattern as GetLeaderboardEntry, for the LevelData record under the user's
    /// levelData key.
    /// </summary>
    public static ParseObject GetLevelData () {
      ParseUser user = ParseUser.CurrentUser;
      ParseObject levelData = null;
      if (user.ContainsKey("levelData")) {
        levelData = user.Get<ParseObject>("levelData");
      }
      if (levelData == null) {
        DebugUtils.Log("ParseHelper.GetPlayerDataObject(): ParseUser's LevelData is null, creating new...");
        levelData = new ParseObject("LevelData");
        levelData["userid"] = user.ObjectId;
        levelData["FB_userid"] = FB.UserId;
        levelData["FB_name"] = OnlineServicesManager.instance.GetProfileInfo(MyEnums.ProfileInfo.username);
        levelData.ACL = new ParseACL(user);
        user["levelData"] = levelData;
      }
      else 
      {
        if (!levelData.ContainsKey("FB_userid")) {
          levelData["FB_userid"] = FB.UserId;
        }
        levelData["FB_name"] = OnlineServicesManager.instance.GetProfileInfo(MyEnums.ProfileInfo.username);
      }
      return levelData;
    }

    /// <summary>
    /// Get-or-create for the trophy record; it stores only userid, with no Facebook fields, and
    /// leaves an existing record untouched.
    /// </summary>
    public static ParseObject GetTrophyCollection () {
      ParseUser user = ParseUser.CurrentUser;
      ParseObject trophyCollection = null;
      if (user.ContainsKey("trophyCollection")) {
        trophyCollection = user.Get<ParseObject>("trophyCollection");
      }
      if (trophyCollection == null) {
        DebugUtils.Log("ParseHelper.GetPlayerDataObject(): ParseUser's TrophyCollection is null, creating new...");
        trophyCollection = new ParseObject("TrophyCollection");
        trophyCollection["userid"] = user.ObjectId;
        trophyCollection.ACL = new ParseACL(user);
        user["trophyCollection"] = trophyCollection;
      }
      return trophyCollection;
    }

    /// <summary>
    /// Coroutine that deletes each remote record the user links to, one after another, then zeroes
    /// the user's counters, unlinks the records, saves the user and finally wipes all PlayerPrefs.
    /// It stops at once when no user is signed in.
    /// </summary>
    public static IEnumerator ClearLocalAndRemoteData () {
      ParseUser user = ParseUser.CurrentUser;
      if (user != null) {
        DebugUtils.Log("ParseHelper.ClearLocalAndRemoteData(): Starting");
      }
      else 
      {
        DebugUtils.Log("ParseHelper: Cannot run ClearLocalAndRemoteData until logged in.");
        yield break;
      }
      ParseObject leaderboardEntry = null;
      ParseObject levelData = null;
      ParseObject trophyCollection = null;
      if (user.ContainsKey("leaderboardEntry")) {
        leaderboardEntry = user.Get<ParseObject>("leaderboardEntry");
        DebugUtils.Log("ParseHelper.ClearLocalAndRemoteData(): Deleting remote leaderboard entry");
        Task deleteTask = leaderboardEntry.DeleteAsync();
        // Each yield return null waits one frame before checking again, so the main thread keeps
        // running while the delete is in flight.
        while (!deleteTask.IsCompleted)
        {
          yield return null;
        }
      }
      if (user.ContainsKey("levelData")) {
        levelData = user.Get<ParseObject>("levelData");
        DebugUtils.Log("ParseHelper.ClearLocalAndRemoteData(): Deleting remote level data");
        Task deleteTask = levelData.DeleteAsync();
        while (!deleteTask.IsCompleted)
        {
          yield return null;
        }
      }
      if (user.ContainsKey("trophyCollection")) {
        trophyCollection = user.Get<ParseObject>("trophyCollection");
        DebugUtils.Log("ParseHelper.ClearLocalAndRemoteData(): Deleting remote trophy collection");
        Task deleteTask = trophyCollection.DeleteAsync();
        while (!deleteTask.IsCompleted)
        {
          yield return null;
        }
      }
      // After the links are cleared, the getters above create fresh records the next time they
      // run.
      user["playCount"] = 0;
      user["comboMaxCount"] = 0;
      user["leaderboardEntry"] = null;
      user["levelData"] = null;
      user["trophyCollection"] = null;
      DebugUtils.Log("ParseHelper.ClearLocalAndRemoteData(): Clearing remote game data");
      Task userSaveTask = user.SaveAsync();
      while (!userSaveTask.IsCompleted)
      {
        yield return null;
      }
      DebugUtils.Log("ParseHelper.ClearLocalAndRemoteData(): Clearing local data");
      // PlayerPrefs is wiped only after the user save task has finished.
      PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Coroutine that calls the levelLeaderboard Cloud Code function for the given friends and
    /// reports the entries with a positive score on levelNum. The callback's second argument is
    /// true only on the fault and cancel paths, where the list is null. A null or empty friendlist
    /// returns an empty list with false and makes no network call.
    /// </summary>
    public static IEnumerator GetLevelLeaderboard (int levelNum, List<FacebookFriend> friendlist, OnlineServicesManager.RemoteDataHandler<LeaderboardDataList> callback) {
      if (friendlist == null || friendlist.Count == 0)
      {
        callback(new LeaderboardDataList(), false);
        yield break;
      }
      // friendDict maps FacebookId to friend so results can be renamed below; Add throws if two
      // friends share a FacebookId.
      Dictionary<string, FacebookFriend> friendDict = new Dictionary<string, FacebookFriend>();
      string[] friendArray = new string[friendlist.Count];
      int index = 0;
      foreach (var friend in friendlist)
      {
        friendArray[index++] = friend.FacebookId;
        friendDict.Add(friend.FacebookId, friend);
      }
      var parseParams = new Dictionary<string, object> {
        {"friendList", friendArray},
        {"levelNum", levelNum}
      };
      DebugUtils.Log("ParseHelper.GetLevelLeaderboard: Cloud Code STARTED");
      // The result is read below as a dictionary whose leaderboard key holds a list of
      // ParseObjects.
      Task<IDictionary<string, object>> cloudCall = ParseCloud.CallFunctionAsync<IDictionary<string, object>>("levelLeaderboard", parseParams);
      while (!cloudCall.IsCompleted) {
        yield return null;
      }
      if (cloudCall.IsFaulted) {
        DebugUtils.Log("ParseHelper.GetLevelLeaderboard: Cloud Code FAULTED");
        callback(null, true);
      }
      else if (cloudCall.IsCanceled) {
        DebugUtils.Log("ParseHelper.GetLevelLeaderboard: Cloud Code CANCELLED");
        callback(null, true);
      }
      else if (cloudCall.IsCompleted) {
        DebugUtils.Log("ParseHelper.GetLevelLeaderboard: Cloud Code COMPLETED");
        var remoteData = cloudCall.Result;
        List<object> resultList = (List<object>)remoteData["leaderboard"];
        LeaderboardDataList levelLeaderboard = new LeaderboardDataList();
        // Per-level score column name; for example, levelNum 3 gives Level3_score.
        string levelScoreFieldName = "Level" + levelNum + "_score";
        foreach (object result in resultList) {
          ParseObject entry = (ParseObject)result;
          string gamerid = entry.Get<string>("userid");
          string facebookid = entry.Get<string>("FB_userid");
          string onlineName = entry.Get<string>("FB_name");
          // A missing score column counts as 0, and entries scoring 0 or less are dropped, so
          // friends without a score on this level don't appear.
          int score = 0;
          if (entry.ContainsKey(levelScoreFieldName)) {
            score = entry.Get<int>(levelScoreFieldName);
          }
          if (score > 0) {
            FacebookFriend friend;
            // A non-empty local Facebook friend name overrides the FB_name stored on the server.
            friendDict.TryGetValue(facebookid, out friend);
            if (friend != null && friend.Name != null && friend.Name.Length > 0)
            {
              onlineName = friend.Name;
            }
            var leaderboardEntry = new LeaderboardEntry(onlineName, gamerid, entry);
            leaderboardEntry.Score = score;
            levelLeaderboard.Add(leaderboardEntry);
          }
        }
        callback(levelLeaderboard, false);
      }
    }

    /// <summary>
    /// Same flow as GetLevelLeaderboard, using the friendsLeaderboard function without a level
    /// filter, so every returned record becomes an entry. There is no early return here, so an
    /// empty friendlist still sends an empty array.
    /// </summary>
    public static IEnumerator GetFriendLeaderboardData (List<FacebookFriend> friendlist, OnlineServicesManager.RemoteDataHandler<LeaderboardDataList> callback) {
      Dictionary<string, FacebookFriend> friendDict = new Dictionary<string, FacebookFriend>();
      string[] friendArray = new string[friendlist.Count];
      int index = 0;
      foreach (var friend in friendlist)
      {
        friendArray[index++] = friend.FacebookId;
        friendDict.Add(friend.FacebookId, friend);
      }
      var parseParams = new Dictionary<string, object> {
        {"friendList", friendArray}
      };
      DebugUtils.Log("ParseHelper.GetFriendGameData: Cloud Code STARTED");
      Task<IDictionary<string, object>> cloudCall = ParseCloud.CallFunctionAsync<IDictionary<string, object>>("friendsLeaderboard", parseParams);
      while (!cloudCall.IsCompleted) {
        yield return null;
      }
      if (cloudCall.IsFaulted) {
        DebugUtils.Log("ParseHelper.GetFriendGameData: Cloud Code FAULTED");
        callback(null, true);
      }
      else if (cloudCall.IsCanceled) {
        DebugUtils.Log("ParseHelper.GetFriendGameData: Cloud Code CANCELLED");
        callback(null, true);
      }
      else if (cloudCall.IsCompleted) {
        DebugUtils.Log("ParseHelper.GetFriendGameData: Cloud Code COMPLETED");
        var remoteData = cloudCall.Result;
        List<object> resultList = (List<object>)remoteData["leaderboard"];
        LeaderboardDataList leaderboardDataList = new LeaderboardDataList();
        foreach (object result in resultList) {
          ParseObject entry = (ParseObject)result;
          string facebookid = entry.Get<string>("FB_userid");
          string onlineName = entry.Get<string>("FB_name");
          string gamerid = entry.Get<string>("userid");
          FacebookFriend friend;
          friendDict.TryGetValue(facebookid, out friend);
          if (friend != null && friend.Name != null && friend.Name.Length > 0)
          {
            onlineName = friend.Name;
          }
          leaderboardDataList.Add(new LeaderboardEntry(onlineName, gamerid, entry));
        }
        callback(leaderboardDataList, false);
      }
    }

    /// <summary>
    /// Returns true, after logging, when the task faulted or was cancelled; the status word fills
    /// logMessage's {0}. It returns false both for normal completion and for a task still running,
    /// so call it only after completion.
    /// </summary>
    public static bool LogTaskError(Task task, string logMessage) {
      if (task.IsFaulted) {
        DebugUtils.Log(logMessage, "FAULTED");
        return true;
      }
      else if (task.IsCanceled) {
        DebugUtils.Log(logMessage, "CANCELLED");
        return true;
      }
      return false;
    }

    /// <summary>
    /// Coroutine that reconciles local and cloud progress. errorCallback runs and the coroutine
    /// stops when no user is signed in, the user refresh faults, or a record fetch faults or is
    /// cancelled. A failed final upload does not call errorCallback; it leaves the pending counters
    /// in place instead.
    /// </summary>
    public static IEnumerator MergeCloudData (System.Action errorCallback) {
      ParseUser user = ParseUser.CurrentUser;
      if (user != null) {
        DebugUtils.Log("MergeCloudData: Refreshing User #" + user.ObjectId);
      }
      else {
        DebugUtils.Log("MergeCloudData: Error, not logged in.");
        errorCallback();
        yield break;
      }

      // The user is refreshed first so the record links the getters read, and the counts summed
      // below, reflect the server's values.
      Task userRefreshTask = user.FetchAsync();
      while (!userRefreshTask.IsCompleted) {
        yield return null;
      }
      if (userRefreshTask.IsFaulted) {
        errorCallback();
        yield break;
      }

      Stopwatch stopwatch = Stopwatch.StartNew();
      // In-memory player data is cleared only after the refresh has succeeded, just before
      // reloading from disk.
      PlayerGameData.instance.ClearAll();

      LevelDataList levelDataList = LevelDataList.GetFromDisk();      
      // Each yield return 0 ends the frame, spreading disk reads and merges across frames.
      yield return 0;
      TrophyCollection trophyCollection = TrophyCollection.GetFromDisk();
      yield return 0;
      LeaderboardEntry myLeaderboardEntry = LeaderboardEntry.GetFromDisk();
      yield return 0;

      DebugUtils.Log("MergeCloudData: Disk Read Time=" + stopwatch.ElapsedMilliseconds);
      stopwatch.Reset();
      stopwatch.Start();

      // A record created by these getters has a null ObjectId, so its fetch is skipped and
      // SaveAllAsync creates it on the server later.
      ParseObject remoteTrophyCollection = ParseHelper.GetTrophyCollection();
      ParseObject remoteLeaderboardEntry = ParseHelper.GetLeaderboardEntry();
      ParseObject remoteLevelData = ParseHelper.GetLevelData();

      if (remoteTrophyCollection.ObjectId != null) {
        DebugUtils.Log("MergeCloudData: Fetching Trophy Collection from Parse.com");

        Task<ParseObject> fetchTask = remoteTrophyCollection.FetchAsync();
        while (!fetchTask.IsCompleted) {
          yield return null;
        }
        if (LogTaskError(fetchTask, "MergeCloudData: Fetching Trophy Collection entry is {0}")) {
          errorCallback();
          yield break;
        }
      }

      if (remoteLeaderboardEntry.ObjectId != null) {
        DebugUtils.Log("MergeCloudData: Fetching leaderboard entry from Parse.com");

        Task<ParseObject> fetchTask = remoteLeaderboardEntry.FetchAsync();
        while (!fetchTask.IsCompleted) {
          yield return null;
        }
        if (LogTaskError(fetchTask, "MergeCloudData: Fetching leaderboard entry is {0}")) {
          errorCallback();
          yield break;
        }
      }

      if (remoteLevelData.ObjectId != null) {
        DebugUtils.Log("MergeCloudData: Fetching level data from Parse.com");

        Task<ParseObject> fetchTask = remoteLevelData.FetchAsync();
        while (!fetchTask.IsCompleted) {
          yield return null;
        }
        if (LogTaskError(fetchTask, "MergeCloudData: Fetching level data is {0}")) {
          errorCallback();
          yield break;
        }
      }

      DebugUtils.Log("MergeCloudData: Fetch Time=" + stopwatch.ElapsedMilliseconds);
      stopwatch.Reset();
      stopwatch.Start();

      // These counters hold what was accumulated locally since the last successful upload. For
      // example, a cloud playCount of 10 plus 3 pending local plays gives 13.
      int newLocalPlayCounts = LocalStorage.GetInt(MyEnums.LocalStorageKey.PlayCountsToUpload);
      int newComboMaxCounts  = LocalStorage.GetInt(MyEnums.LocalStorageKey.NewComboMeterMaxCount);

      int prevCloudPlayCount = 0;
      if (user.ContainsKey("playCount")) {
        prevCloudPlayCount = user.Get<int>("playCount");
      }

      int prevCloudComboCount = 0;
      if (user.ContainsKey("comboMaxCount")) {
        prevCloudComboCount = user.Get<int>("comboMaxCount");
      }

      // Because each run refetches the user before summing, a failed upload that left the server
      // at 10 gives 13 again next time, not 16.
      user["playCount"] = prevCloudPlayCount + newLocalPlayCounts;
      user["comboMaxCount"] = prevCloudComboCount + newComboMaxCounts;

      // The remote records passed here are the ones uploaded below, so whatever MergeWithCloud
      // writes into them reaches the server.
      trophyCollection.MergeWithCloud(remoteTrophyCollection);
      yield return 0;

      myLeaderboardEntry.MergeWithCloud(remoteLeaderboardEntry);
      yield return 0;
      
      levelDataList.MergeWithCloud(remoteLevelData);
      yield return 0;

      DebugUtils.Log("MergeCloudData: Merge Time=" + stopwatch.ElapsedMilliseconds);
      stopwatch.Reset();
      stopwatch.Start();

      DebugUtils.Log("MergeCloudData: Saving all merged data locally.");
      // Merged data is written to disk before the upload, so it stays local even if the network
      // save fails.
      trophyCollection.SaveToDisk();
      myLeaderboardEntry.SaveToDisk();
      levelDataList.SaveToDisk();

      DebugUtils.Log("MergeCloudData: Local Save Time=" + stopwatch.ElapsedMilliseconds);
      stopwatch.Reset();
      stopwatch.Start();

      DebugUtils.Log("MergeCloudData: Saving all merged data to Parse.com");
      // One batched save covers the user and all three records, including any the getters just
      // created.
      Task saveTask = ParseObject.SaveAllAsync(new ParseObject[] { user, remoteTrophyCollection, remoteLeaderboardEntry, remoteLevelData });
      while (!saveTask.IsCompleted) {
        yield return null;
      }

      // Only reset if remote save was successful
      if (!saveTask.IsFaulted && !saveTask.IsCanceled) {
        // Keeping the counters until the upload succeeds carries unsent plays and combo counts
        // into the next merge.
        LocalStorage.SaveInt(MyEnums.LocalStorageKey.PlayCountsToUpload, 0);
        LocalStorage.SaveInt(MyEnums.LocalStorageKey.NewComboMeterMaxCount, 0);
      }

      DebugUtils.Log("MergeCloudData: Remote Save Time=" + stopwatch.ElapsedMilliseconds);
      stopwatch.Reset();

      DebugUtils.Log("MergeCloudData: FINISHED");
    }
}
