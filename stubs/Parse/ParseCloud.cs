// Stand-in for the Parse client's ParseCloud and the game's two cloud functions, run against the in-process ParseServer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseCloud
	{
		// levelLeaderboard and friendsLeaderboard: {"leaderboard": the saved LeaderboardEntry records of the friends in friendList and of the signed-in player}.
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			if (name != "levelLeaderboard" && name != "friendsLeaderboard") {
				return Task.FromException<T>(new InvalidOperationException("Unknown cloud function: " + name));
			}
			HashSet<string> ids = new HashSet<string>();
			foreach (object id in (IEnumerable)parameters["friendList"]) ids.Add((string)id);
			if (ParseUser.CurrentUser != null) ids.Add(ParseFacebookUtils.FacebookIdOf(ParseUser.CurrentUser.fields));
			List<object> leaderboard = new List<object>();
			foreach (KeyValuePair<string, Dictionary<string, object>> record in ParseServer.Records("LeaderboardEntry")) {
				if (ids.Contains(record.Value.GetValueOrDefault("FB_userid") as string)) leaderboard.Add(ParseServer.Read("LeaderboardEntry", record.Key));
			}
			return Task.FromResult((T)(object)new Dictionary<string, object> { { "leaderboard", leaderboard } });
		}
	}
}
