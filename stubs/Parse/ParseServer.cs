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
		// the one live client object per class and id, for resolving pointers
		static Dictionary<string, ParseObject> live = new Dictionary<string, ParseObject>();

		// When true, the next FetchAsync fails (then it turns false again).
		public static bool FailNextFetch;

		public static void Reset()
		{
			store.Clear();
			live.Clear();
			FailNextFetch = false;
			ParseUser.CurrentUser = null;
		}

		// Reads the store from a JSON file written by Save; a missing file gives an empty store.
		public static void Load(string path)
		{
			Reset();
			if (!File.Exists(path)) return;
			Dictionary<string, object> classes = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(path));
			foreach (KeyValuePair<string, object> c in classes) {
				Dictionary<string, Dictionary<string, object>> records = new Dictionary<string, Dictionary<string, object>>();
				foreach (KeyValuePair<string, object> r in (Dictionary<string, object>)c.Value) {
					records[r.Key] = (Dictionary<string, object>)r.Value;
				}
				store[c.Key] = records;
			}
		}

		public static void Save(string path)
		{
			File.WriteAllText(path, Json.Serialize(store));
		}

		// The stored records of a class (a copy of the list, the records themselves as stored).
		public static List<KeyValuePair<string, Dictionary<string, object>>> Records(string className)
		{
			Dictionary<string, Dictionary<string, object>> records;
			if (!store.TryGetValue(className, out records)) return new List<KeyValuePair<string, Dictionary<string, object>>>();
			return new List<KeyValuePair<string, Dictionary<string, object>>>(records);
		}

		public static Dictionary<string, object> Find(string className, string objectId)
		{
			Dictionary<string, Dictionary<string, object>> records;
			Dictionary<string, object> fields;
			if (store.TryGetValue(className, out records) && records.TryGetValue(objectId, out fields)) return fields;
			return null;
		}

		internal static void Write(string className, string objectId, Dictionary<string, object> fields)
		{
			if (!store.ContainsKey(className)) store[className] = new Dictionary<string, Dictionary<string, object>>();
			store[className][objectId] = fields;
		}

		internal static void Remove(string className, string objectId)
		{
			if (store.ContainsKey(className)) store[className].Remove(objectId);
		}

		internal static void AssignId(ParseObject o)
		{
			string id;
			do {
				id = Guid.NewGuid().ToString("N").Substring(0, 10);
			} while (Find(o.ClassName, id) != null || live.ContainsKey(o.ClassName + "/" + id));
			o.ObjectId = id;
			live[o.ClassName + "/" + id] = o;
		}

		// The live object for this class and id, or a new unfetched one.
		internal static ParseObject Live(string className, string objectId)
		{
			ParseObject o;
			if (!live.TryGetValue(className + "/" + objectId, out o)) {
				o = className == "_User" ? new ParseUser() : new ParseObject(className);
				o.ObjectId = objectId;
				o.dirty = false;
				live[className + "/" + objectId] = o;
			}
			return o;
		}

		// A copy of a client value for the store: objects become pointers, lists and dictionaries are copied.
		internal static object ToStored(object value)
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

		// A copy of a stored value for the client: pointers become the live objects.
		internal static object FromStored(object value)
		{
			if (value is Dictionary<string, object>) {
				Dictionary<string, object> d = (Dictionary<string, object>)value;
				object type;
				if (d.TryGetValue("__type", out type) && "Pointer".Equals(type)) {
					return Live((string)d["className"], (string)d["objectId"]);
				}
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
