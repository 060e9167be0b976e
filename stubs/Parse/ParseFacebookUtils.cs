// Stand-in for the Parse client's ParseFacebookUtils: signs in to the in-process ParseServer with a Facebook id.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseFacebookUtils
	{
		// Finds the user linked to this Facebook id, or makes one, stores the token and makes it the current user.
		public static Task<ParseUser> LogInAsync(string facebookId, string accessToken, DateTime expiration)
		{
			if (ParseServer.Fails()) return Task.FromException<ParseUser>(new InvalidOperationException("Could not reach the server"));
			ParseUser user = new ParseUser();
			foreach (KeyValuePair<string, Dictionary<string, object>> record in ParseServer.Records("_User")) {
				if (facebookId == FacebookIdOf(record.Value)) user = (ParseUser)ParseServer.Read("_User", record.Key);
			}
			user["authData"] = new Dictionary<string, object> { { "facebook", new Dictionary<string, object> {
				{ "id", facebookId }, { "access_token", accessToken }, { "expiration_date", expiration.ToUniversalTime().ToString("o") } } } };
			user.SaveAsync();
			ParseUser.CurrentUser = user;
			return Task.FromResult(user);
		}

		internal static string FacebookIdOf(Dictionary<string, object> user)
		{
			return user.GetValueOrDefault("authData") is Dictionary<string, object> auth && auth.GetValueOrDefault("facebook") is Dictionary<string, object> facebook
				? facebook["id"] as string : null;
		}
	}
}
