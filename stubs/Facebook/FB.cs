// Stand-in for the Facebook SDK's FB: one account (from a test or a JSON file) that signs in, answers Graph paths, and records and prints posts and app requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;

public static class FB
{
	// The account: profile fields, "friends" [{id, name, first_name}], "scores" [{user: {id, name}, score}], "picture" {width, height}.
	static Dictionary<string, object> account;

	// What Feed posted and AppRequest sent, oldest first.
	public static readonly List<Dictionary<string, object>> Posts = new List<Dictionary<string, object>>();
	public static readonly List<Dictionary<string, object>> Requests = new List<Dictionary<string, object>>();

	public static string AppId { get; set; } = "1000000000000";
	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; }
	public static string AccessToken { get; private set; }

	public static void SetAccount(string json)
	{
		Reset();
		account = Json.Deserialize(json) as Dictionary<string, object>;
	}

	public static void LoadAccount(string path)
	{
		SetAccount(File.ReadAllText(path));
	}

	// Drops the session, the account and the records.
	public static void Reset()
	{
		IsLoggedIn = false;
		UserId = AccessToken = null;
		account = null;
		Posts.Clear();
		Requests.Clear();
	}

	public static void Init(Action onInitComplete)
	{
		onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		if (account == null) {
			callback(Error("No Facebook account to sign in with", 1));
			return;
		}
		IsLoggedIn = true;
		UserId = (string)account["id"];
		AccessToken = "EAA" + Guid.NewGuid().ToString("N");
		callback(Reply(new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", UserId }, { "access_token", AccessToken } }));
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
	{
		callback(Graph(query));
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
		string linkDescription = "", string picture = "", FacebookDelegate callback = null)
	{
		string id = UserId + "_" + (Posts.Count + 1);
		if (IsLoggedIn) {
			Posts.Add(new Dictionary<string, object> { { "id", id }, { "from", UserId }, { "toId", toId }, { "link", link },
				{ "linkName", linkName }, { "linkCaption", linkCaption }, { "linkDescription", linkDescription }, { "picture", picture } });
			Console.WriteLine("Facebook post: \"" + linkName + "\", \"" + linkCaption + "\", \"" + linkDescription + "\", " + link);
		}
		if (callback != null) callback(IsLoggedIn ? Reply(new Dictionary<string, object> { { "id", id } }) : Error("The user is not signed in", 102));
	}

	// Sends to every friend (the game names no recipients); with no friend to send to, the dialog is cancelled.
	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		List<string> friends = new List<string>();
		foreach (Dictionary<string, object> friend in List("friends")) friends.Add((string)friend["id"]);
		string request = (Requests.Count + 1000000001).ToString();
		if (IsLoggedIn && friends.Count > 0) Requests.Add(new Dictionary<string, object> { { "request", request }, { "from", UserId }, { "to", friends }, { "message", message }, { "title", title } });
		if (IsLoggedIn) Console.WriteLine(friends.Count == 0 ? "Facebook request cancelled: nobody to ask"
			: "Facebook request: \"" + message + "\" to " + string.Join(", ", friends));
		if (callback != null) callback(!IsLoggedIn ? Error("The user is not signed in", 102) : Reply(friends.Count == 0
			? new Dictionary<string, object> { { "cancelled", true } } : new Dictionary<string, object> { { "request", request }, { "to", friends } }));
	}

	// The account's picture for its "https://graph.facebook.com/{id}/picture?..." URL, or null.
	public static Texture2D PictureFor(string url)
	{
		object picture = null;
		if (account == null || !url.StartsWith("https://graph.facebook.com/" + account["id"] + "/picture") || !account.TryGetValue("picture", out picture)) return null;
		Dictionary<string, object> size = (Dictionary<string, object>)picture;
		return new Texture2D(Convert.ToInt32(size["width"]), Convert.ToInt32(size["height"])) { name = account["id"] + " picture" };
	}

	static FBResult Reply(object reply)
	{
		return new FBResult(Json.Serialize(reply));
	}

	static FBResult Error(string message, int code)
	{
		return new FBResult(Json.Serialize(new Dictionary<string, object> { { "error", new Dictionary<string, object> {
			{ "message", message }, { "type", "OAuthException" }, { "code", code } } } }), message);
	}

	static List<object> List(string key)
	{
		return account != null && account.TryGetValue(key, out object list) && list is List<object> ? (List<object>)list : new List<object>();
	}

	// Graph: "me" (the profile; "friends" as an edge), "me/friends", "me/scores", "app/scores" (best first); "?fields=" with .limit(N) and .fields(..).
	static FBResult Graph(string query)
	{
		if (!IsLoggedIn) return Error("An active access token must be used to query information about the current user.", 2500);
		if (account.ContainsKey("graph_error")) return Error((string)account["graph_error"], 190); // an account whose session the service refuses
		string[] parts = query.Split('?');
		string path = parts[0].Trim('/');
		string fields = parts.Length > 1 && parts[1].StartsWith("fields=") ? Uri.UnescapeDataString(parts[1].Substring(7)) : null;
		// On a list path, a limit on one of the item's fields (as in "score,user.limit(N)") limits the list.
		Match limit = Regex.Match(fields ?? "", @"\.limit\((\d+)\)");
		List<object> scores = new List<object>(List("scores"));
		scores.Sort((a, b) => Convert.ToInt64(((Dictionary<string, object>)b)["score"]).CompareTo(Convert.ToInt64(((Dictionary<string, object>)a)["score"])));
		if (path == "me/scores") scores.RemoveAll(s => (string)((Dictionary<string, object>)((Dictionary<string, object>)s)["user"])["id"] != UserId);
		if (path == "me") return Reply(Node(account, fields));
		if (path == "me/friends") return Reply(Edge(List("friends"), fields ?? "id,name", -1));
		if (path == "me/scores" || path == "app/scores") return Reply(Edge(scores, fields, limit.Success ? int.Parse(limit.Groups[1].Value) : -1));
		return Error("Unknown path components: /" + path, 2500);
	}

	// The node's requested fields (a list as an edge), or without fields its plain fields (no lists, no picture).
	static Dictionary<string, object> Node(Dictionary<string, object> node, string fields)
	{
		Dictionary<string, object> reply = new Dictionary<string, object>();
		if (fields == null) {
			foreach (KeyValuePair<string, object> kv in node) {
				if (!(kv.Value is List<object>) && kv.Key != "picture") reply[kv.Key] = kv.Value;
			}
			return reply;
		}
		// Top-level commas only; each field is name[.limit(N)][.fields(a,b)].
		foreach (string field in Regex.Split(fields, @",(?![^(]*\))")) {
			Match m = Regex.Match(field.Trim(), @"^(\w+)(?:\.limit\((\d+)\)|\.fields\(([^)]*)\))*$");
			string name = m.Groups[1].Value, sub = m.Groups[3].Success ? m.Groups[3].Value : null;
			if (!node.TryGetValue(name, out object value)) continue;
			if (value is List<object>) reply[name] = Edge((List<object>)value, sub ?? "id,name", m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : -1);
			else if (value is Dictionary<string, object>) reply[name] = Node((Dictionary<string, object>)value, sub);
			else reply[name] = value;
		}
		return reply;
	}

	static Dictionary<string, object> Edge(List<object> items, string fields, int limit)
	{
		List<object> data = new List<object>();
		foreach (object item in items) {
			if (data.Count != limit) data.Add(Node((Dictionary<string, object>)item, fields));
		}
		return new Dictionary<string, object> { { "data", data } };
	}
}
