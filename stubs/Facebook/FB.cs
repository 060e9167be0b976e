// Stand-in for the Facebook SDK's FB: one account (from a test or a JSON file) that signs in, answers Graph paths, and records posts and app requests.
using System;
using System.Collections.Generic;
using System.IO;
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
		SignOut();
		account = Json.Deserialize(json) as Dictionary<string, object>;
	}

	public static void LoadAccount(string path)
	{
		SetAccount(File.ReadAllText(path));
	}

	public static void ClearAccount()
	{
		SignOut();
		account = null;
	}

	// Drops the session, the account and the records.
	public static void Reset()
	{
		ClearAccount();
		Posts.Clear();
		Requests.Clear();
	}

	static void SignOut()
	{
		IsLoggedIn = false;
		UserId = null;
		AccessToken = null;
	}

	public static void Init(Action onInitComplete, Action<bool> onHideUnity = null)
	{
		if (onInitComplete != null) onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		if (account == null) {
			Reply(callback, Error("No Facebook account to sign in with", 1));
			return;
		}
		IsLoggedIn = true;
		UserId = (string)account["id"];
		AccessToken = "EAA" + Guid.NewGuid().ToString("N");
		Reply(callback, new FBResult(Json.Serialize(new Dictionary<string, object> {
			{ "is_logged_in", true }, { "user_id", UserId }, { "access_token", AccessToken } })));
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		Reply(callback, Graph(query, method));
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
		string linkDescription = "", string picture = "", FacebookDelegate callback = null)
	{
		if (!IsLoggedIn) {
			Reply(callback, Error("The user is not signed in", 102));
			return;
		}
		string id = UserId + "_" + (Posts.Count + 1);
		Posts.Add(new Dictionary<string, object> {
			{ "id", id }, { "from", UserId }, { "toId", toId }, { "link", link }, { "linkName", linkName },
			{ "linkCaption", linkCaption }, { "linkDescription", linkDescription }, { "picture", picture } });
		Reply(callback, new FBResult(Json.Serialize(new Dictionary<string, object> { { "id", id } })));
	}

	// Sends to `to`, or else to every friend, less excludeIds, at most maxRecipients; with nobody to send to the dialog is cancelled.
	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		if (!IsLoggedIn) {
			Reply(callback, Error("The user is not signed in", 102));
			return;
		}
		List<string> recipients = new List<string>();
		if (to != null) {
			recipients.AddRange(to);
		} else {
			foreach (Dictionary<string, object> friend in List(account, "friends")) recipients.Add((string)friend["id"]);
		}
		if (excludeIds != null) recipients.RemoveAll(id => Array.IndexOf(excludeIds, id) >= 0);
		if (maxRecipients.HasValue && recipients.Count > maxRecipients.Value) recipients.RemoveRange(maxRecipients.Value, recipients.Count - maxRecipients.Value);
		if (recipients.Count == 0) {
			Reply(callback, new FBResult(Json.Serialize(new Dictionary<string, object> { { "cancelled", true } })));
			return;
		}
		string request = (Requests.Count + 1000000001).ToString();
		Requests.Add(new Dictionary<string, object> {
			{ "request", request }, { "from", UserId }, { "to", recipients }, { "message", message }, { "data", data }, { "title", title } });
		Reply(callback, new FBResult(Json.Serialize(new Dictionary<string, object> { { "request", request }, { "to", recipients } })));
	}

	// The account's picture for "https://graph.facebook.com/{id}/picture?...", or null for any other URL or id.
	public static Texture2D PictureFor(string url)
	{
		string prefix = "https://graph.facebook.com/";
		if (account == null || url == null || !url.StartsWith(prefix)) return null;
		string[] path = url.Substring(prefix.Length).Split('?')[0].Split('/');
		Dictionary<string, object> picture = account.ContainsKey("picture") ? account["picture"] as Dictionary<string, object> : null;
		if (path.Length != 2 || path[1] != "picture" || path[0] != (string)account["id"] || picture == null) return null;
		Texture2D texture = new Texture2D(Convert.ToInt32(picture["width"]), Convert.ToInt32(picture["height"]));
		texture.name = path[0] + " picture";
		return texture;
	}

	static void Reply(FacebookDelegate callback, FBResult result)
	{
		if (callback != null) callback(result);
	}

	static FBResult Error(string message, int code)
	{
		return new FBResult(Json.Serialize(new Dictionary<string, object> { { "error", new Dictionary<string, object> {
			{ "message", message }, { "type", "OAuthException" }, { "code", code } } } }), message);
	}

	static List<object> List(Dictionary<string, object> node, string key)
	{
		return node.ContainsKey(key) && node[key] is List<object> ? (List<object>)node[key] : new List<object>();
	}

	// Graph: "me" (the profile, its "friends" as an edge), "me/friends", "me/scores", "app/scores"; "fields" with .limit(N) and .fields(..), and "limit".
	static FBResult Graph(string query, HttpMethod method)
	{
		if (!IsLoggedIn) return Error("An active access token must be used to query information about the current user.", 2500);
		if (account.ContainsKey("graph_error")) return Error((string)account["graph_error"], 190); // an account whose session the service refuses
		if (method != HttpMethod.GET) return Error("Unsupported method " + method, 100);
		string[] parts = query.Split(new char[] { '?' }, 2);
		string path = parts[0].Trim('/');
		List<Field> fields = null;
		int limit = -1;
		if (parts.Length > 1) {
			foreach (string arg in parts[1].Split('&')) {
				string[] kv = arg.Split(new char[] { '=' }, 2);
				string value = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
				if (kv[0] == "fields") fields = Field.ParseList(value);
				else if (kv[0] == "limit") limit = int.Parse(value);
			}
		}
		// On a list path, a limit given on one of the item's fields (as in "score,user.limit(N)") limits the list.
		if (path != "me" && limit < 0 && fields != null) {
			foreach (Field f in fields) if (f.Limit >= 0) limit = f.Limit;
		}
		object reply;
		if (path == "me") {
			reply = Node(account, fields);
		} else if (path == "me/friends") {
			reply = Edge(List(account, "friends"), fields ?? Field.ParseList("id,name"), limit);
		} else if (path == "me/scores" || path == "app/scores") {
			List<object> scores = new List<object>(List(account, "scores"));
			if (path == "me/scores") scores.RemoveAll(s => (string)((Dictionary<string, object>)((Dictionary<string, object>)s)["user"])["id"] != UserId);
			scores.Sort((a, b) => Convert.ToInt64(((Dictionary<string, object>)b)["score"]).CompareTo(Convert.ToInt64(((Dictionary<string, object>)a)["score"])));
			reply = Edge(scores, fields, limit);
		} else {
			return Error("Unknown path components: /" + path, 2500);
		}
		return new FBResult(Json.Serialize(reply));
	}

	// The node's requested fields (a list field as an edge), or without fields its plain fields (no lists, no picture).
	static Dictionary<string, object> Node(Dictionary<string, object> node, List<Field> fields)
	{
		Dictionary<string, object> reply = new Dictionary<string, object>();
		if (fields == null) {
			foreach (KeyValuePair<string, object> kv in node) {
				if (!(kv.Value is List<object>) && kv.Key != "picture") reply[kv.Key] = kv.Value;
			}
			return reply;
		}
		foreach (Field f in fields) {
			object value;
			if (!node.TryGetValue(f.Name, out value)) continue;
			if (value is List<object>) reply[f.Name] = Edge((List<object>)value, f.Fields ?? Field.ParseList("id,name"), f.Limit);
			else if (value is Dictionary<string, object>) reply[f.Name] = Node((Dictionary<string, object>)value, f.Fields);
			else reply[f.Name] = value;
		}
		return reply;
	}

	static Dictionary<string, object> Edge(List<object> items, List<Field> fields, int limit)
	{
		List<object> data = new List<object>();
		foreach (object item in items) {
			if (limit >= 0 && data.Count >= limit) break;
			data.Add(Node((Dictionary<string, object>)item, fields));
		}
		return new Dictionary<string, object> { { "data", data } };
	}

	// One entry of a "fields" list: name, then .limit(N) and .fields(a,b) in any order.
	class Field
	{
		public string Name;
		public int Limit = -1;
		public List<Field> Fields;

		public static List<Field> ParseList(string text)
		{
			List<Field> list = new List<Field>();
			int depth = 0, start = 0;
			for (int i = 0; i <= text.Length; i++) {
				if (i == text.Length || (text[i] == ',' && depth == 0)) {
					if (i > start) list.Add(Parse(text.Substring(start, i - start).Trim()));
					start = i + 1;
				} else if (text[i] == '(') depth++;
				else if (text[i] == ')') depth--;
			}
			return list;
		}

		static Field Parse(string text)
		{
			Field f = new Field();
			int dot = text.IndexOf('.');
			f.Name = dot < 0 ? text : text.Substring(0, dot);
			while (dot >= 0) {
				int open = text.IndexOf('(', dot), close = open, depth = 0;
				for (; close < text.Length; close++) {
					if (text[close] == '(') depth++;
					else if (text[close] == ')' && --depth == 0) break;
				}
				string modifier = text.Substring(dot + 1, open - dot - 1), arg = text.Substring(open + 1, close - open - 1);
				if (modifier == "limit") f.Limit = int.Parse(arg);
				else if (modifier == "fields") f.Fields = ParseList(arg);
				dot = close + 1 < text.Length && text[close + 1] == '.' ? close + 1 : -1;
			}
			return f;
		}
	}
}
