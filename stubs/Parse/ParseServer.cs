// Stand-in for the Parse cloud back end (in-process store): saved records by class and id, loaded from and saved to a JSON file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.MiniJSON;

namespace Parse
{
	public static class ParseServer
	{
		// class name -> object id -> stored fields; a pointer is stored as {"__type":"Pointer","className":..,"objectId":..}
		static Dictionary<string, Dictionary<string, Dictionary<string, object>>> store = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();

		// When true, the next sign-in or fetch fails (then it turns false again), as when the server cannot be reached.
		public static bool FailNextRequest;

		public static void Reset()
		{
			store.Clear();
			FailNextRequest = false;
			ParseUser.CurrentUser = null;
		}

		// Reads the store from a JSON file written by Save; a missing file gives an empty store.
		public static void Load(string path)
		{
			Reset();
			if (!File.Exists(path)) return;
			foreach (KeyValuePair<string, object> c in (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(path))) {
				store[c.Key] = new Dictionary<string, Dictionary<string, object>>();
				foreach (KeyValuePair<string, object> r in (Dictionary<string, object>)c.Value) store[c.Key][r.Key] = (Dictionary<string, object>)r.Value;
			}
		}

		public static void Save(string path)
		{
			File.WriteAllText(path, Json.Serialize(store));
		}

		// The stored records of a class by id (a copy of the index, the records as stored).
		public static Dictionary<string, Dictionary<string, object>> Records(string className)
		{
			return new Dictionary<string, Dictionary<string, object>>(store.ContainsKey(className) ? store[className] : new Dictionary<string, Dictionary<string, object>>());
		}

		internal static bool Fails()
		{
			bool fails = FailNextRequest;
			FailNextRequest = false;
			return fails;
		}

		internal static void Write(ParseObject o)
		{
			if (!store.ContainsKey(o.ClassName)) store[o.ClassName] = new Dictionary<string, Dictionary<string, object>>();
			store[o.ClassName][o.ObjectId] = (Dictionary<string, object>)ToStored(o.fields);
		}

		internal static void Remove(ParseObject o)
		{
			if (o.ObjectId != null && store.ContainsKey(o.ClassName)) store[o.ClassName].Remove(o.ObjectId);
		}

		internal static bool Has(string className, string objectId)
		{
			return objectId != null && store.ContainsKey(className) && store[className].ContainsKey(objectId);
		}

		// The stored record read into a client object (`into`, or a new one); pointers become unfetched objects.
		internal static ParseObject Read(string className, string objectId, ParseObject into = null)
		{
			ParseObject o = into ?? Pointer(className, objectId);
			o.fields = (Dictionary<string, object>)FromStored(store[className][objectId]);
			return o;
		}

		static ParseObject Pointer(string className, string objectId)
		{
			ParseObject o = className == "_User" ? new ParseUser() : new ParseObject(className);
			o.ObjectId = objectId;
			o.dirty = false;
			return o;
		}

		// A copy of a client value for the store: objects become pointers, lists and dictionaries are copied.
		static object ToStored(object value)
		{
			if (value is ParseObject) {
				ParseObject o = (ParseObject)value;
				return new Dictionary<string, object> { { "__type", "Pointer" }, { "className", o.ClassName }, { "objectId", o.ObjectId } };
			}
			if (value is IDictionary) {
				Dictionary<string, object> copy = new Dictionary<string, object>();
				foreach (DictionaryEntry e in (IDictionary)value) copy[e.Key.ToString()] = ToStored(e.Value);
				return copy;
			}
			if (value is IEnumerable && !(value is string)) {
				List<object> copy = new List<object>();
				foreach (object v in (IEnumerable)value) copy.Add(ToStored(v));
				return copy;
			}
			return value;
		}

		// A copy of a stored value for the client: pointers become unfetched objects.
		static object FromStored(object value)
		{
			if (value is Dictionary<string, object>) {
				Dictionary<string, object> d = (Dictionary<string, object>)value;
				if ("Pointer".Equals(d.GetValueOrDefault("__type"))) return Pointer((string)d["className"], (string)d["objectId"]);
				Dictionary<string, object> copy = new Dictionary<string, object>();
				foreach (KeyValuePair<string, object> e in d) copy[e.Key] = FromStored(e.Value);
				return copy;
			}
			if (value is List<object>) {
				List<object> copy = new List<object>();
				foreach (object v in (List<object>)value) copy.Add(FromStored(v));
				return copy;
			}
			return value;
		}
	}
}
