// Stand-in for the Parse client's ParseObject: a record of fields that is saved to and fetched from the in-process ParseServer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseObject
	{
		internal Dictionary<string, object> fields = new Dictionary<string, object>();
		internal bool dirty = true;

		public ParseObject(string className)
		{
			ClassName = className;
		}

		public string ClassName { get; private set; }
		public string ObjectId { get; internal set; }
		public ParseACL ACL { get; set; }

		public object this[string key]
		{
			get { return fields[key]; }
			set { fields[key] = value; dirty = true; }
		}

		public bool ContainsKey(string key)
		{
			return fields.ContainsKey(key);
		}

		public T Get<T>(string key)
		{
			object value = fields[key];
			if (value == null) return default(T);
			if (value is T) return (T)value;
			return (T)Convert.ChangeType(value, typeof(T));
		}

		public Task<ParseObject> FetchAsync()
		{
			if (ParseServer.Fails() || !ParseServer.Has(ClassName, ObjectId)) {
				return Task.FromException<ParseObject>(new InvalidOperationException("Fetch failed: " + ClassName + " " + ObjectId));
			}
			ParseServer.Read(ClassName, ObjectId, this);
			dirty = false;
			return Task.FromResult(this);
		}

		/// <summary>
		/// Saving finishes before this returns and never consults FailNextRequest, unlike Parse,
		/// whose SaveAsync is a network call that can fault.
		/// </summary>
		public Task SaveAsync()
		{
			Save(new HashSet<ParseObject>());
			return Task.CompletedTask;
		}

		public Task DeleteAsync()
		{
			ParseServer.Remove(this);
			return Task.CompletedTask;
		}

		public static Task SaveAllAsync(IEnumerable<ParseObject> objects)
		{
			HashSet<ParseObject> saved = new HashSet<ParseObject>();
			foreach (ParseObject o in objects) o.Save(saved);
			return Task.CompletedTask;
		}

		// Saves the new or changed objects this one points at (directly or inside lists and dictionaries), then this one.
		void Save(HashSet<ParseObject> saved)
		{
			if (!saved.Add(this)) return;
			// The client makes the id here, while in Parse the server assigns it on the first
			// save.
			if (ObjectId == null) ObjectId = Guid.NewGuid().ToString("N").Substring(0, 10);
			List<ParseObject> children = new List<ParseObject>();
			CollectPointers(fields, children);
			foreach (ParseObject child in children) {
				if (child.ObjectId == null || child.dirty) child.Save(saved);
			}
			ParseServer.Write(this);
			dirty = false;
		}

		static void CollectPointers(object value, List<ParseObject> found)
		{
			if (value is ParseObject) {
				found.Add((ParseObject)value);
			} else if (value is IDictionary) {
				foreach (object v in ((IDictionary)value).Values) CollectPointers(v, found);
			} else if (value is IEnumerable && !(value is string)) {
				foreach (object v in (IEnumerable)value) CollectPointers(v, found);
			}
		}
	}
}
