// Stand-in for the Parse client's ParseCloud and the game's two cloud functions, run against the in-process ParseServer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseCloud
	{
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			if (name != "levelLeaderboard" && name != "friendsLeaderboard") {
				return Task.FromException<T>(new InvalidOperationException("Unknown cloud function: " + name));
			}
			object reply = new Dictionary<string, object> { { "leaderboard", Leaderboard(parameters) } };
			if (!(reply is T)) return Task.FromException<T>(new InvalidCastException("Cloud function result is not " + typeof(T)));
			return Task.FromResult((T)reply);
		}

		// The saved LeaderboardEntry records of the friends in friendList and of the signed-in player, as fresh objects.
		static List<object> Leaderboard(IDictionary<string, object> parameters)
		{
			HashSet<string> ids = new HashSet<string>();
			object friendList;
			if (parameters != null && parameters.TryGetValue("friendList", out friendList) && friendList is IEnumerable) {
				foreach (object id in (IEnumerable)friendList) {
					if (id != null) ids.Add(id.ToString());
				}
			}
			ParseUser user = ParseUser.CurrentUser;
			if (user != null && user.ObjectId != null) {
				Dictionary<string, object> stored = ParseServer.Find("_User", user.ObjectId);
				string myId = stored == null ? null : ParseFacebookUtils.FacebookIdOf(stored);
				if (myId != null) ids.Add(myId);
			}
			List<object> result = new List<object>();
			foreach (KeyValuePair<string, Dictionary<string, object>> record in ParseServer.Records("LeaderboardEntry")) {
				object fbId;
				if (record.Value.TryGetValue("FB_userid", out fbId) && fbId != null && ids.Contains(fbId.ToString())) {
					ParseObject entry = new ParseObject("LeaderboardEntry");
					entry.ObjectId = record.Key;
					entry.fields = (Dictionary<string, object>)ParseServer.FromStored(record.Value);
					entry.dirty = false;
					result.Add(entry);
				}
			}
			return result;
		}
	}
}
