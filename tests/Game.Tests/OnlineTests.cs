using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MyEnums;
using Parse;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Facebook sign-in, the merge with the cloud, the leaderboards, sharing and inviting, through the Levels scene.</summary>
	public class OnlineTests : GameTest, IDisposable
	{
		const string Ann = "{\"id\":\"100\",\"name\":\"Ann Lee\",\"friends\":[{\"id\":\"200\",\"name\":\"Bob Ray\"}]}";
		const string Bob = "{\"id\":\"200\",\"name\":\"Bob R\",\"friends\":[{\"id\":\"100\",\"name\":\"Ann Lee\"}]}";

		static Dictionary<string, object> Record(string className)
		{
			return ParseServer.Records(className).Values.Single();
		}

		static long Field(string className, string key)
		{
			return Convert.ToInt64(Record(className)[key]);
		}

		/// <summary>From the title, the first run's login prompt's Sign In with the account; returns the screen after it.</summary>
		string SignIn(string account)
		{
			FB.SetAccount(account);
			Do("tap Start", "wait 1");
			Assert.Contains("Connecting...", Do("tap Sign In"));
			return Do("wait 1");
		}

		/// <summary>Runs the test with a --server file of its own, deleted after.</summary>
		static void WithServer(Action<string> test)
		{
			string server = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
			try {
				test(server);
			} finally {
				File.Delete(server);
			}
		}

		public void Dispose()
		{
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void SignInHidesTheFacebookButtonAndMergesLocalAndCloudProgress()
		{
			WithServer(server => {
				Start("--server", server);
				FB.SetAccount(Ann);
				Saved(1, 600, 2);
				Saved(2, 300, 1);
				Assert.Contains("[Facebook]", ToGrid());
				Assert.Contains("Sign in with Facebook", Do("tap Facebook"));
				Assert.Contains("Connecting...", Do("tap Sign In"));
				Assert.DoesNotContain("[Facebook]", Do("wait 1"));
				Assert.Equal(2, Field("_User", "playCount"));

				// The same player on another device: the better of both, the play counts summed.
				ResetStatics();
				Start("--server", server);
				Saved(1, 700, 1);
				Assert.Contains("[Level]\n1\n(2 stars)\n[Level]\n2\n(1 stars)\n[Level]\n3\n(0 stars)\n[Level (disabled)]", SignIn(Ann));
				Assert.Equal(3, Field("_User", "playCount"));
				Assert.Equal(0, LocalStorage.GetInt(LocalStorageKey.PlayCountsToUpload));
				Assert.Equal(700, LevelDataList.GetFromDisk().GetLevelData(1).score);
				Assert.Equal(700, Field("LevelData", "Level1_score"));
				Assert.Equal(1000, Field("LeaderboardEntry", "Score"));
			});
		}

		[Fact]
		public void EachSignInFailureSendsFaultedWithItsCodeAndShowsTheConnectionError()
		{
			Start();
			List<OnlineStatusEvent> events = new List<OnlineStatusEvent>();
			OnlineServicesManager.instance.RegisterEventListener(events.Add);
			Do("tap Start", "wait 1");
			// No account; an account whose profile request the service refuses; the server out of reach.
			string[] accounts = { null, "{\"id\":\"100\",\"graph_error\":\"Session expired\"}", Ann };
			ErrorCode[] codes = { ErrorCode.FacebookLogin, ErrorCode.FacebookLogin, ErrorCode.ParseLogin };
			for (int i = 0; i < 3; i++) {
				if (accounts[i] != null) FB.SetAccount(accounts[i]);
				ParseServer.FailNextRequest = i == 2;
				events.Clear();
				Assert.Contains("Could not connect\n[OK]\n", Do("tap Sign In"));
				Assert.Equal(new[] { OnlineStatusEvent.Authenticating, OnlineStatusEvent.Faulted }, events);
				Assert.Equal(codes[i], OnlineServicesManager.instance.LastErrorCode);
				Assert.False(OnlineServicesManager.IsLoggedIn());
				Assert.Contains("[Facebook]", Do("tap OK"));
				Do("tap Facebook");
			}
		}

		[Fact]
		public void LeaderboardsAskToSignInAndWithoutFriendsShowOnlyMe()
		{
			Start();
			FB.SetAccount("{\"id\":\"100\",\"name\":\"Ann Lee\",\"friends\":[]}");
			Saved(1, 600, 2);
			ToGrid();
			Assert.Contains("Sign in to see your friends' scores\n[Sign In]\n[Back]", Do("tap Leaderboards"));
			Assert.Contains("Connecting...", Do("tap Sign In"));
			Assert.Contains("Chapter 1", Do("wait 1"));
			// An empty friend list: the overall board still asks the server (my own entry); a level board does not.
			Assert.Contains("1\nAnn Lee\n600\n[Back]", Do("tap Leaderboards"));
			Assert.Contains("Invite your friends to play\nYour best score is 600\n[Invite]", Do("tap Back", "tap 1"));
		}

		[Fact]
		public void TwoRunsSharingOneServerAreFriendsOnEachOthersBoards()
		{
			WithServer(server => {
				Start("--server", server);
				Saved(1, 800, 3);
				Saved(2, 500, 2);
				SignIn(Bob);

				ResetStatics();
				Start("--server", server);
				FB.SetAccount(Ann);
				Saved(1, 900, 2);
				Saved(3, 350, 1);
				ToGrid();
				// Signed in from the level summary's board and back to it: Ann once, best first; Bob under the name
				// in Ann's friend list, not his own "Bob R".
				Assert.Contains("Connecting...", Do("tap 1", "tap Sign In"));
				string level1 = Do("wait 1", "tap 1");
				Assert.Contains("Level 1\n", level1);
				Assert.EndsWith("[Back]\n1\nAnn Lee\n900\n2\nBob Ray\n800\n", level1);
				Assert.Contains("1\nBob Ray\n1,300\n2\nAnn Lee\n1,250\n[Back]", Do("tap Back", "tap Leaderboards"));
				// A player without a score on the level is left out.
				string level2 = Do("tap Back", "tap Back", "tap 2");
				Assert.Contains("1\nBob Ray\n500\n", level2);
				Assert.DoesNotContain("Ann Lee", level2);
				string level3 = Do("tap Back", "tap 3");
				Assert.Contains("1\nAnn Lee\n350\n", level3);
				Assert.DoesNotContain("Bob", level3);
			});
		}

		[Fact]
		public void ShareSignsInWhenNeededAndPostsTheScoreStory()
		{
			Start();
			SignIn(Ann);
			Do("tap Exit", "wait 1");
			Play(1, 650, 2);
			Do("tap Start", "wait 3", "tap Share");
			Dictionary<string, object> post = FB.Posts.Single();
			Assert.StartsWith("I just scored 650 on level 1 in ", (string)post["linkCaption"]);
			Assert.Equal("http://apps.facebook.com/" + FB.AppId + "/?challenge_brag=100", post["link"]);

			ResetStatics();
			Start();
			FB.SetAccount(Ann);
			Play(1, 650, 2);
			Do("tap Start", "wait 3");
			Assert.Contains("Connecting...", Do("tap Share"));
			Assert.Contains("New High Score!\nLevel 1\n", Do("wait 3"));
			Assert.True(OnlineServicesManager.IsLoggedIn());
			Assert.StartsWith("I just scored 650", (string)FB.Posts.Single()["linkCaption"]);
			Assert.Contains("Kill 4 viruses", Do("tap Close"));
		}

		[Fact]
		public void ClearLocalAndRemoteDataDeletesTheRecordsResetsTheUserAndWipesLocalData()
		{
			Start();
			Saved(1, 600, 2);
			SignIn(Ann);
			Find<LevelSelectDirector>().StartCoroutine(ParseHelper.ClearLocalAndRemoteData());
			Do("wait 0.5");
			foreach (string c in new[] { "LeaderboardEntry", "LevelData", "TrophyCollection" }) Assert.Empty(ParseServer.Records(c));
			foreach (string key in new[] { "leaderboardEntry", "levelData", "trophyCollection" }) Assert.Null(Record("_User")[key]);
			Assert.Equal(0, Field("_User", "playCount") + Field("_User", "comboMaxCount"));
			Assert.False(PlayerPrefs.HasKey(LocalStorageKey.LevelData.ToString()));

			// No friend plays and my entry is gone: the need-friends panel, whose Invite asks every friend.
			Assert.Contains("Invite your friends to play\n[Invite]\n", Do("tap Leaderboards"));
			Do("tap Invite");
			Dictionary<string, object> request = FB.Requests.Single();
			Assert.Equal(new[] { "200" }, (List<string>)request["to"]);
			Assert.EndsWith(" is contagious! Check it out.", (string)request["message"]);
			Assert.Contains("[Level]\n1\n(0 stars)\n[Level (disabled)]", Do("tap Back", "tap Exit", "wait 1", "tap Start", "wait 1"));
		}

		[Fact]
		public void MergeStopsWithoutWritingWhenAFetchFails()
		{
			Start();
			Saved(1, 600, 2);
			SignIn(Ann);
			Saved(2, 300, 1);
			ParseServer.FailNextRequest = true;
			Assert.Contains("[Level]\n2\n(1 stars)\n[Level]\n3\n", Do("tap Exit", "wait 1", "tap Start", "wait 1"));
			Assert.False(Record("LevelData").ContainsKey("Level2_score"));
			Assert.Equal(1, Field("_User", "playCount"));
			Assert.Equal(1, LocalStorage.GetInt(LocalStorageKey.PlayCountsToUpload));

			Do("tap Exit", "wait 1", "tap Start", "wait 1");
			Assert.Equal(300, Field("LevelData", "Level2_score"));
			Assert.Equal(2, Field("_User", "playCount"));
		}
	}
}
