// Stand-in for the Unity engine's player loop: scenes, prefabs, messages, frames, coroutines, invokes and destroys (no renderer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal object waitingFor;
		internal float resumeAt;
		internal int lastFrame;
		internal bool done;
	}

	/// <summary>The host's side of the engine: what the player does with scene files, prefabs and its frame loop.</summary>
	public static class Engine
	{
		/// <summary>
		/// Each frame adds this fixed step, scaled by Time.timeScale, to Time.time, unlike Unity,
		/// whose frame time varies with the real time each frame takes.
		/// </summary>
		public const float FrameTime = 1f / 45f;

		private class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
			public float repeat;
		}

		private static readonly List<GameObject> roots = new List<GameObject>();
		private static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Invocation> invokes = new List<Invocation>();
		private static readonly List<Object> pendingDestroy = new List<Object>();
		private static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
		private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static bool loading;
		private static int? pendingScene;

		/// <summary>Where Debug.Log and engine errors are written.</summary>
		public static TextWriter Log = Console.Error;

		/// <summary>Exceptions thrown by game code during messages, coroutines and invokes, as the engine's console would show them.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		public static int FrameCount { get; private set; }
		public static string SceneName { get; private set; }
		public static int SceneIndex { get; private set; }
		public static IList<GameObject> Roots { get { return roots.AsReadOnly(); } }

		public static void Reset(int seed)
		{
			foreach (GameObject go in roots.ToArray()) Discard(go);
			roots.Clear();
			live.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			scenes.Clear();
			prefabs.Clear();
			Errors.Clear();
			pendingScene = null;
			loading = false;
			FrameCount = 0;
			SceneName = null;
			SceneIndex = -1;
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.timeScale = 1f;
			Random.InitState(seed);
			PlayerPrefs.DeleteAll();
			Application.Reset();
		}

		public static void RegisterScene(int index, string name, Action setup)
		{
			scenes[index] = new KeyValuePair<string, Action>(name, setup);
		}

		/// <summary>A new inactive template kept out of the scene, returned by Resources.Load(name).</summary>
		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name, false);
			go.active = false;
			prefabs[name] = go;
			return go;
		}

		internal static GameObject LoadPrefab(string name)
		{
			GameObject go;
			return prefabs.TryGetValue(name, out go) ? go : null;
		}

		internal static void RequestScene(int index) { pendingScene = index; }

		internal static void RequestScene(string name)
		{
			foreach (var scene in scenes) {
				if (scene.Value.Key == name) { pendingScene = scene.Key; return; }
			}
			// An unregistered name throws here, whereas Unity's scene loading logs an error and
			// loads nothing.
			throw new ArgumentException("Scene '" + name + "' is not registered");
		}

		/// <summary>Loads a scene now: every object not kept by DontDestroyOnLoad goes, then the scene's set-up builds it and its objects wake.</summary>
		public static void LoadScene(int index)
		{
			pendingScene = null;
			foreach (GameObject go in roots.ToArray()) {
				if (!go.keepOnLoad) DestroyNow(go);
			}
			SceneIndex = index;
			SceneName = scenes[index].Key;
			List<GameObject> kept = new List<GameObject>(roots);
			loading = true;
			try {
				scenes[index].Value();
			} finally {
				loading = false;
			}
			foreach (GameObject go in roots.ToArray()) {
				if (!kept.Contains(go) && go.activeInHierarchy) Activated(go);
			}
		}

		public static void Run(float seconds)
		{
			int frames = Mathf.RoundToInt(seconds / FrameTime);
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>One frame: pending Starts, Updates, coroutines, invokes, destroys, then a pending scene load.</summary>
		public static void Frame()
		{
			// No FixedUpdate or LateUpdate message is sent in this loop, unlike Unity, which also
			// sends both.
			FrameCount++;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;

			RunStarts();
			foreach (MonoBehaviour mb in live.ToArray()) {
				if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) CallMessage(mb, "Update");
			}
			foreach (Coroutine c in coroutines.ToArray()) {
				if (!c.done && Ready(c)) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (Invocation inv in invokes.ToArray()) {
				if (!invokes.Contains(inv) || Time.time + 0.0001f < inv.due) continue;
				if (inv.repeat > 0f) inv.due += inv.repeat;
				else invokes.Remove(inv);
				Call(inv.owner, FindMethod(inv.owner.GetType(), inv.method));
			}
			foreach (Object o in pendingDestroy.ToArray()) DestroyNow(o);
			pendingDestroy.Clear();
			if (pendingScene.HasValue) LoadScene(pendingScene.Value);
		}

		private static void RunStarts()
		{
			bool any = true;
			while (any) {
				any = false;
				foreach (MonoBehaviour mb in live.ToArray()) {
					if (!mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) {
						mb.started = true;
						any = true;
						CallMessage(mb, "Start");
					}
				}
			}
		}

		// ---- scene roots and activation ----

		internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }

		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

		internal static bool IsRoot(GameObject go) { return roots.Contains(go); }

		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.awoken || loading) return;
			mb.awoken = true;
			live.Add(mb);
			CallMessage(mb, "Awake");
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) CallMessage(mb, "OnEnable");
		}

		internal static void Activated(GameObject go)
		{
			if (loading || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) {
				if (c.destroyed || !go.activeInHierarchy) continue;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				if (!mb.awoken) Awaken(mb);
				else if (mb.enabled) CallMessage(mb, "OnEnable");
			}
			foreach (Transform child in go.transform.children.ToArray()) Activated(child.gameObject);
		}

		/// <summary>The object has just left the active hierarchy: OnDisable and coroutines stopped, for it and its active children.</summary>
		internal static void Deactivated(GameObject go)
		{
			if (loading) return;
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !mb.awoken || mb.destroyed) continue;
				StopCoroutines(mb, x => true);
				if (mb.enabled) CallMessage(mb, "OnDisable");
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				if (child.gameObject.active) Deactivated(child.gameObject);
			}
		}

		// ---- destroy ----

		internal static void Destroy(Object obj)
		{
			if (!Object.IsNull(obj) && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
		}

		private static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = (Component)obj;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken) {
					if (mb.enabled && c.gameObject.activeInHierarchy) CallMessage(mb, "OnDisable");
					CallMessage(mb, "OnDestroy");
				}
				Forget(c);
				c.gameObject.components.Remove(c);
				return;
			}
			if (go.activeInHierarchy) Deactivated(go);
			Transform parent = go.transform.parent;
			if (parent != null) parent.children.Remove(go.transform);
			else roots.Remove(go);
			Discard(go);
		}

		private static void Discard(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray()) Discard(child.gameObject);
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken && !mb.destroyed) CallMessage(mb, "OnDestroy");
				Forget(c);
			}
			go.destroyed = true;
		}

		private static void Forget(Component c)
		{
			c.destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			live.Remove(mb);
			StopCoroutines(mb, x => true);
			invokes.RemoveAll(i => i.owner == mb);
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters().Length == 0) { found = m; break; }
				}
			}
			methods[key] = found;
			return found;
		}

		/// <summary>Sends a message as the engine does: the method runs when the type has it, and an IEnumerator Start runs as a coroutine.</summary>
		internal static void CallMessage(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return;
			object result = Call(mb, m);
			if (result is IEnumerator routine) StartCoroutine(mb, routine, null);
		}

		private static object Call(MonoBehaviour mb, MethodInfo m)
		{
			if (m == null) return null;
			try {
				return m.Invoke(mb, null);
			} catch (TargetInvocationException e) {
				Report(e.InnerException);
				return null;
			}
		}

		public static void Report(Exception e)
		{
			Errors.Add(e);
			Log.WriteLine("Exception: " + e);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, root = routine, methodName = methodName };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in coroutines) {
				if (c.owner == (object)owner && match(c)) c.done = true;
			}
		}

		private static bool Ready(Coroutine c)
		{
			if (c.waitingFor is Coroutine other) return other.done;
			if (c.waitingFor is WaitForSeconds) return c.lastFrame < FrameCount && Time.time + 0.0001f >= c.resumeAt;
			// Any other yielded value, null or not, resumes on the next frame here, whereas Unity
			// gives yield instructions such as WaitForEndOfFrame or an AsyncOperation their own
			// waits.
			return c.lastFrame < FrameCount;
		}

		/// <summary>Runs the coroutine to its next yield; one that waits for a coroutine resumes as soon as that one ends.</summary>
		private static void Step(Coroutine c)
		{
			while (true) {
				c.lastFrame = FrameCount;
				bool more;
				try {
					more = c.root.MoveNext();
				} catch (Exception e) {
					Report(e);
					more = false;
				}
				if (!more || c.done) {
					c.done = true;
					foreach (Coroutine waiting in coroutines.ToArray()) {
						if (!waiting.done && waiting.waitingFor == (object)c) Step(waiting);
					}
					return;
				}
				object current = c.root.Current;
				if (current is IEnumerator nested) current = StartCoroutine(c.owner, nested, null);
				if (current is WaitForSeconds wait) c.resumeAt = Time.time + wait.seconds;
				c.waitingFor = current;
				if (!(current is Coroutine other) || !other.done) return;
			}
		}

		// ---- invokes ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == owner && i.method == method);
		}

		// ---- instantiate ----

		/// <summary>Copies a GameObject with its children and components, their serialized fields copied and references into the original pointed at the copies.</summary>
		internal static Object Instantiate(Object original, Transform parent)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneStructure(source, map);
			foreach (var pair in new List<KeyValuePair<object, object>>(map)) {
				if (pair.Key is Component from) CopyFields(from, pair.Value, from.GetType(), map);
			}
			copy.name = source.name + "(Clone)";
			// The copy is made active whatever the original's state, so an inactive template from
			// Prefab gives an active clone, while Unity keeps the original's active state.
			copy.active = true;
			RemoveRoot(copy);
			if (parent != null) {
				copy.transform.parentT = parent;
				parent.children.Add(copy.transform);
			} else {
				roots.Add(copy);
			}
			Activated(copy);
			return (Object)map[original];
		}

		private static GameObject CloneStructure(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name, false);
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed) continue;
				Component made = (Component)Activator.CreateInstance(c.GetType(), true);
				made.go = copy;
				copy.components.Add(made);
				map[c] = made;
			}
			foreach (Transform child in source.transform.children) {
				GameObject childCopy = CloneStructure(child.gameObject, map);
				childCopy.transform.parentT = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		private static bool IsSerialized(FieldInfo f)
		{
			// Readonly (init-only) fields pass this test and are copied, unlike Unity, which does
			// not serialize them.
			if (f.IsStatic || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsLiteral || !CanSerialize(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		/// <summary>Values, strings, engine objects, [Serializable] classes, and arrays and lists of them.</summary>
		private static bool CanSerialize(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			// Every value type counts here, unlike Unity, where a custom struct needs
			// [Serializable].
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return CanSerialize(t.GetElementType());
			// A list or array of lists passes here too, though Unity does not serialize nested
			// lists.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CanSerialize(t.GetGenericArguments()[0]);
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (IsSerialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		private static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			object known;
			// A plain object reached twice maps to the same copy and a null stays null, unlike
			// Unity, which serializes [Serializable] classes by value, so shared references become
			// separate copies and a null field gets a new instance.
			if (map.TryGetValue(value, out known)) return known;
			if (value is Object) return value;
			if (value is Array array) {
				Array made = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				map[value] = made;
				for (int i = 0; i < array.Length; i++) made.SetValue(CopyValue(array.GetValue(i), map), i);
				return made;
			}
			if (value is IList list) {
				IList made = (IList)Activator.CreateInstance(value.GetType());
				map[value] = made;
				foreach (object item in list) made.Add(CopyValue(item, map));
				return made;
			}
			Type type = value.GetType();
			object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			map[value] = copy;
			CopyFields(value, copy, type, map);
			return copy;
		}
	}
}
