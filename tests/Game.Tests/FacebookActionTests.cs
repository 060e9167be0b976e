using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The Facebook state-machine actions, each run by the host's `fb ACTION` after signing in at the login prompt.</summary>
	public class FacebookActionTests : GameTest
	{
		/// <summary>
		/// Checks, one action at a time, what each Facebook action writes to its variables and
		/// which event it sends. The game is driven through its host runner, and the tests read the
		/// report that `fb ACTION` prints ahead of the next screen. Every test first sets the
		/// account JSON with FB.SetAccount and, except the signed-out case, signs in through the
		/// login prompt, so the order is account, then taps, then actions. Fb cuts the report off
		/// the screen text and Has matches whole report lines, so the fixtures' ids, names and
		/// scores reappear verbatim in the expected lines.
		/// </summary>
		const string Profile = "\"id\":\"100\",\"name\":\"Ann Lee\",\"first_name\":\"Ann\",\"last_name\":\"Lee\",\"gender\":\"female\",\"locale\":\"en_GB\",\"link\":\"https://fb.test/ann\"";
		/// <summary>
		/// Two friends with distinct first names, so the name-to-id map has exactly two keys: Bob
		/// to 200 and Cy to 300.
		/// </summary>
		const string Friends = "\"friends\":[{\"id\":\"200\",\"name\":\"Bob Ray\",\"first_name\":\"Bob\"},{\"id\":\"300\",\"name\":\"Cy Dee\",\"first_name\":\"Cy\"}]";
		/// <summary>
		/// The full account has every profile field, age_range as a nested object, and one score
		/// per user, so each score maps back to exactly one user: 900 is Bob, 1500 is Ann and 2100
		/// is Cy.
		/// </summary>
		const string Account = "{" + Profile + ",\"email\":\"ann@mail.test\",\"birthday\":\"01/02/1990\",\"age_range\":{\"min\":21},\"picture\":{\"width\":200,\"height\":100},"
			+ Friends + ",\"scores\":[{\"user\":{\"id\":\"200\",\"name\":\"Bob Ray\"},\"score\":900},{\"user\":{\"id\":\"100\",\"name\":\"Ann Lee\"},\"score\":1500},"
			+ "{\"user\":{\"id\":\"300\",\"name\":\"Cy Dee\"},\"score\":2100}]}";

		/// <summary>Signs in as the player does: Start, then the login prompt's Sign In.</summary>
		void SignIn(string account)
		{
			Start();
			// The account is set before the taps, so the Sign In tap signs in to this account.
			FB.SetAccount(account);
			Do("tap Start", "wait 1", "tap Sign In");
		}

		/// <summary>The runner's report of `fb ACTION`, without the screen after it.</summary>
		string Fb(string action)
		{
			string screen = Do("fb " + action);
			// The report is cut at the first "== ", where the screen heading starts, so text on
			// the screen itself can never satisfy Has.
			return screen.Substring(0, screen.IndexOf("== "));
		}

		void Has(string report, params string[] lines)
		{
			// Wrapping both sides in newlines makes each expected text match a whole report line,
			// the first one included: "  storeScore = 1500" would not match a line "  storeScore =
			// 15000".
			foreach (string line in lines) Assert.Contains("\n" + line + "\n", "\n" + report);
		}

		[Fact]
		public void ProfileFieldActionsStoreTheirFieldAndSendSuccess()
		{
			SignIn(Account);
			// The action stores age_range's ToString(), and the Graph reply's age_range is an object.
			string ageRange = typeof(Dictionary<string, object>).ToString();
			// Each row gives the action, the variable it stores into, the expected value and the
			// event it sends; the loop expects the value both in that variable and in infoPreview.
			string[,] runs = {
				{ "facebookGetFirstName", "storeUserFirstName", "Ann", "success" },
				{ "facebookGetLastName", "storeUserLastName", "Lee", "success" },
				{ "facebookGetGender", "storeUserGender", "female", "success" },
				{ "facebookGetLocale", "storeUserLocale", "en_GB", "success" },
				{ "facebookGetLink", "storeUserLink", "https://fb.test/ann", "success" },
				{ "facebookGetEmail", "storeUserEmail", "ann@mail.test", "success" },
				{ "facebookGetBirthday", "storeUserBirthday", "01/02/1990", "success" },
				{ "facebookGetAgeRange", "storeUserAgeRange", ageRange, "isSet" },
			};
			for (int i = 0; i < runs.GetLength(0); i++) {
				Has(Fb(runs[i, 0]), "fb " + runs[i, 0], "  " + runs[i, 1] + " = " + runs[i, 2], "  infoPreview = " + runs[i, 2], "event " + runs[i, 3]);
			}
			// The whole-profile action stores each field in its own variable; in the expected
			// preview, \\n is a literal backslash followed by n, so the whole preview must appear
			// as one report line with those separators.
			Has(Fb("facebookGetAllPublicProfile"), "  storeID = 100", "  storeUserName = Ann Lee", "  storeFirstname = Ann", "  storeLastName = Lee",
				"  storeLink = https://fb.test/ann", "  storeGender = female", "  storeLocale = en_GB", "  storeAgeRange = " + ageRange,
				"  infoPreview = ID: 100\\nName: Ann Lee\\nFirst Name: Ann\\nLast Name: Lee\\nLink: https://fb.test/ann\\nGender: female\\nLocale: en_GB\\nAge Range: " + ageRange,
				"event success");
		}

		[Fact]
		public void AccessTokenIsTheSessionsToken()
		{
			SignIn(Account);
			// The expected token is read from FB.AccessToken after sign-in, so the test holds for
			// whatever token the session gives.
			Has(Fb("facebookGetAccessToken"), "  storeAccessToken = " + FB.AccessToken, "event success");
		}

		[Fact]
		public void ProfileImageIsTheAccountsPicture()
		{
			SignIn(Account);
			// The download reports progress 1 and the event is isDone; the texture's text names
			// the user id 100.
			Has(Fb("facebookGetProfileImage"), "  userID = 100", "  storeTexture = 100 picture", "  errorString = null", "  progress = 1", "event isDone");
		}

		[Fact]
		public void ScoreIsMyScore()
		{
			SignIn(Account);
			// 1500 is the entry whose user id is 100, the signed-in user's own, not the highest
			// score (2100) or the first one (900).
			Has(Fb("facebookGetScore"), "  storeScore = 1500", "event success");
		}

		[Fact]
		public void LeaderBoardMapsScoresToFriendsFirstNamesAndMe()
		{
			SignIn(Account);
			// Scores are the keys: each maps to the friend's first name, and the signed-in user's
			// own score maps to ME rather than to Ann.
			Has(Fb("facebookGetLeaderBoard"), "  meInList = True", "  hashTable[1500] = ME", "  hashTable[2100] = Cy", "  hashTable[900] = Bob", "event success");
		}

		[Fact]
		public void MultiScoreMapsIdsToScores()
		{
			SignIn(Account);
			// Keyed the other way round from the leaderboard, id to score, with the signed-in
			// user's own id 100 included.
			Has(Fb("facebookGetMultiScore_IdToHashTable"), "  hashTable[100] = 1500", "  hashTable[200] = 900", "  hashTable[300] = 2100", "event success");
		}

		[Fact]
		public void MultiFriendsMapsFirstNamesToIds()
		{
			SignIn(Account);
			// Only friends appear, so the own id 100 is not a value here.
			Has(Fb("facebookGetMultiFriendsToHashTable"), "  hashTable[Bob] = 200", "  hashTable[Cy] = 300", "event success");
		}

		[Fact]
		public void SignedOutWarnsAndSendsFailed()
		{
			Start();
			FB.SetAccount(Account);
			foreach (string action in new[] { "FirstName", "LastName", "Gender", "Locale", "Link", "Email", "Birthday", "AgeRange", "AllPublicProfile",
				"Score", "LeaderBoard", "MultiScore_IdToHashTable", "MultiFriendsToHashTable" }) {
				// A fresh log for each action, so the warning check below can only pass on that
				// action's own output.
				StringWriter log = new StringWriter();
				Engine.Log = log;
				Has(Fb("facebookGet" + action), "event failed");
				Assert.Contains("Warning: ", log.ToString());
			}
			// Signed out, the image action sends no event at all, while every other action sends
			// failed.
			Has(Fb("facebookGetProfileImage"), "  userID = null", "  errorString = WWW Object is Null!", "no event");
			Has(Fb("facebookGetAccessToken"), "  storeAccessToken = null", "event failed");
		}

		[Fact]
		public void AnErrorReplySendsFailedWhereTheActionChecksIt()
		{
			// The service refuses the session: the sign-in's own profile request fails, the SDK stays signed in.
			SignIn("{" + Profile + ",\"graph_error\":\"Session has been invalidated\"," + Friends + "}");
			Assert.True(FB.IsLoggedIn);
			foreach (string action in new[] { "FirstName", "LastName", "Link", "Gender", "Locale", "Email", "Birthday", "AgeRange", "AllPublicProfile", "Score", "LeaderBoard",
				"MultiScore_IdToHashTable", "MultiFriendsToHashTable" }) {
				Has(Fb("facebookGet" + action), "event failed");
			}
			// No picture for the account: the download answers an error.
			Has(Fb("facebookGetProfileImage"), "  storeTexture = null", "  errorString = Could not resolve host: no network", "event isError");
		}

		[Fact]
		public void MissingFieldsAndAnEmptyScoresTable()
		{
			// No link, gender or locale: the user's permissions leave them out.
			SignIn("{\"id\":\"100\",\"name\":\"Ann Lee\",\"first_name\":\"Ann\",\"last_name\":\"Lee\"," + Friends + ",\"scores\":[]}");
			// These three fields are absent from the reply, and each of their actions sends
			// failed.
			foreach (string action in new[] { "Link", "Gender", "Locale" }) {
				Has(Fb("facebookGet" + action), "event failed");
			}
			Has(Fb("facebookGetEmail"), "  storeUserEmail = null", "event failed");
			Has(Fb("facebookGetBirthday"), "  storeUserBirthday = null", "event failed");
			// A missing age range is not a failure: the variable, the preview and the event all
			// read notSet.
			Has(Fb("facebookGetAgeRange"), "  storeUserAgeRange = notSet", "  infoPreview = notSet", "event notSet");
			// The whole-profile action still succeeds, storing null for the absent fields.
			Has(Fb("facebookGetAllPublicProfile"), "  storeFirstname = Ann", "  storeLink = null", "  storeGender = null", "  storeAgeRange = notSet", "event success");
			Has(Fb("facebookGetMultiScore_IdToHashTable"), "event failed");
			// With an empty scores list the stored score stays 0 and the action fails.
			Has(Fb("facebookGetScore"), "  storeScore = 0", "event failed");
		}

		[Fact]
		public void TiedScoresAndSharedFirstNamesKeepOneEntryAndMeIsFoundWithoutFriends()
		{
			// Bob and Bo share a first name; Bob's score ties with mine.
			SignIn("{" + Profile + ",\"friends\":[{\"id\":\"200\",\"name\":\"Bob Ray\",\"first_name\":\"Bob\"},{\"id\":\"300\",\"name\":\"Bo Dee\",\"first_name\":\"Bob\"}],"
				+ "\"scores\":[{\"user\":{\"id\":\"200\",\"name\":\"Bob Ray\"},\"score\":900},{\"user\":{\"id\":\"100\",\"name\":\"Ann Lee\"},\"score\":900}]}");
			string board = Fb("facebookGetLeaderBoard");
			Has(board, "event success");
			// Counts the map's entries by splitting on their line prefix: one occurrence gives two
			// pieces, so the two 900 scores leave a single entry.
			Assert.Equal(1, board.Split("hashTable[").Length - 1);
			// Both friends have the first name Bob, and the entry holds 300, the later friend's
			// id.
			Has(Fb("facebookGetMultiFriendsToHashTable"), "  hashTable[Bob] = 300", "event success");
			ResetStatics();
			// With no friends at all, the own score still maps to ME, so finding the user does not
			// depend on the friends list.
			SignIn("{" + Profile + ",\"friends\":[],\"scores\":[{\"user\":{\"id\":\"100\",\"name\":\"Ann Lee\"},\"score\":1500}]}");
			Has(Fb("facebookGetLeaderBoard"), "  meInList = True", "  hashTable[1500] = ME", "event success");
		}
	}
}
