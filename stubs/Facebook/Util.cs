// Stand-in for the Facebook SDK sample's Util helper that the PlayMaker actions call: logging and reading Graph replies.
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

public class Util
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}

	// The "data" list of a scores reply (empty when there is none).
	public static List<object> DeserializeScores(string response)
	{
		return Json.Deserialize(response) is Dictionary<string, object> reply && reply.GetValueOrDefault("data") is List<object> data ? data : new List<object>();
	}

	// The friends' "data" list inside a /me reply (empty when there is none).
	public static List<object> DeserializeJSONFriends(string response)
	{
		return Json.Deserialize(response) is Dictionary<string, object> reply && reply.GetValueOrDefault("friends") is Dictionary<string, object> friends
			&& friends.GetValueOrDefault("data") is List<object> data ? data : new List<object>();
	}

	// The reply's plain fields (strings, numbers, bools) as strings; empty for a reply without them.
	public static Dictionary<string, string> DeserializeJSONProfile(string response)
	{
		Dictionary<string, string> profile = new Dictionary<string, string>();
		Dictionary<string, object> reply = Json.Deserialize(response) as Dictionary<string, object>;
		if (reply == null) return profile;
		foreach (KeyValuePair<string, object> field in reply) {
			if (field.Value != null && !(field.Value is Dictionary<string, object>) && !(field.Value is List<object>)) {
				profile[field.Key] = field.Value.ToString();
			}
		}
		return profile;
	}
}
