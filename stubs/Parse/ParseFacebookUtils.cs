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
			ParseUser user = null;
			foreach (KeyValuePair<string, Dictionary<string, object>> record in ParseServer.Records("_User")) {
				if (facebookId != null && facebookId == FacebookIdOf(record.Value)) {
					user = (ParseUser)ParseServer.Live("_User", record.Key);
					user.fields = (Dictionary<string, object>)ParseServer.FromStored(record.Value);
					break;
				}
			}
			if (user == null) user = new ParseUser();
			user["authData"] = new Dictionary<string, object> {
				{ "facebook", new Dictionary<string, object> {
					{ "id", facebookId },
					{ "access_token", accessToken },
					{ "expiration_date", expiration.ToUniversalTime().ToString("o") } } }
			};
			user.SaveAsync();
			ParseUser.CurrentUser = user;
			return Task.FromResult(user);
		}

		internal static string FacebookIdOf(Dictionary<string, object> userFields)
		{
			object authData, facebook, id;
			if (userFields.TryGetValue("authData", out authData) && authData is Dictionary<string, object>
				&& ((Dictionary<string, object>)authData).TryGetValue("facebook", out facebook) && facebook is Dictionary<string, object>
				&& ((Dictionary<string, object>)facebook).TryGetValue("id", out id)) {
				return id as string;
			}
			return null;
		}
	}
}
