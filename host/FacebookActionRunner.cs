/*
 * Runs one named FSM action by reflection on a temporary game object, then reports what the action
 * left behind. The type is looked up in the assembly that holds facebookGetScore. Its public
 * fields are wired by type: each FsmEvent field becomes an event and a transition to an end state
 * of the same name, FsmOwnerDefault fields point at the new object, and other Fsm-typed fields are
 * created when null and kept for the report. Frames then run until the FSM leaves the action
 * state, the action finishes or the frame limit is reached. The object is destroyed before the
 * text is returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

namespace Host
{
	// The `fb ACTION` command: runs one Facebook action in a one-state FSM whose events lead to end
	// states named after them, then reports the action's variables, the hash table and the event sent.
	public static class FacebookActionRunner
	{
		const string ActionState = "action";
		const int MaxFrames = 225; // about 5 s of 1/45 s frames

		public static string Run(string actionName)
		{
			// Only types in that assembly and namespace match, and the name must match exactly as
			// typed, so "fb facebookgetscore" finds nothing.
			Type type = typeof(facebookGetScore).Assembly.GetType("HutongGames.PlayMaker.Actions." + actionName);
			if (type == null || !type.IsSubclassOf(typeof(FsmStateAction)))
			{
				return "fb: no action named " + actionName;
			}

			GameObject go = new GameObject("fb " + actionName);
			// The proxy's hash table is listed in the report, so anything written to it during the
			// run shows up there.
			PlayMakerHashTableProxy proxy = go.AddComponent<PlayMakerHashTableProxy>();
			PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
			FsmStateAction action = (FsmStateAction)Activator.CreateInstance(type);
			FsmState state = fsm.AddState(ActionState).AddAction(action);

			List<FieldInfo> variables = new List<FieldInfo>();
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type fieldType = field.FieldType;
				if (fieldType == typeof(FsmEvent))
				{
					// Naming the event, the transition and the target state after the field means
					// ActiveStateName afterwards names the event that fired; for example, a field
					// called successEvent leads to a state called successEvent.
					field.SetValue(action, new FsmEvent(field.Name));
					state.AddTransition(field.Name, field.Name);
					fsm.AddState(field.Name);
				}
				else if (fieldType == typeof(FsmOwnerDefault))
				{
					field.SetValue(action, new FsmOwnerDefault { GameObject = go });
				}
				else if (fieldType.Name.StartsWith("Fsm"))
				{
					// A value the action's initialiser already set is kept; only null fields are
					// filled, so that Value can be read in the report.
					if (field.GetValue(action) == null)
					{
						field.SetValue(action, Activator.CreateInstance(fieldType));
					}
					variables.Add(field);
				}
			}
			// A userID string field is seeded with FB.UserId so the action sees the current
			// account.
			FieldInfo userID = type.GetField("userID");
			if (userID != null && userID.FieldType == typeof(FsmString))
			{
				((FsmString)userID.GetValue(action)).Value = FB.UserId;
			}

			// The do-while runs at least one frame. The loop stops when 225 frames have run, when
			// a transition has left the action state, or when the action reports Finished.
			int frames = 0;
			do
			{
				Engine.Frame(); // the FSM enters its start state on its first frame
				frames++;
			}
			while (frames < MaxFrames && fsm.ActiveStateName == ActionState && !action.Finished);

			StringBuilder text = new StringBuilder("fb " + actionName + "\n");
			foreach (FieldInfo field in variables)
			{
				// The public Value field is read by reflection from each collected Fsm object.
				object value = field.FieldType.GetField("Value").GetValue(field.GetValue(action));
				text.Append("  " + field.Name + " = " + Show(value) + "\n");
			}
			FieldInfo preview = type.GetField("infoPreview");
			if (preview != null)
			{
				text.Append("  infoPreview = " + Show(preview.GetValue(action)) + "\n");
			}
			// The entries are sorted by key text with ordinal comparison so the report lists them
			// in a fixed order.
			foreach (DictionaryEntry pair in proxy.hashTable.Cast<DictionaryEntry>().OrderBy(p => p.Key.ToString(), StringComparer.Ordinal))
			{
				text.Append("  hashTable[" + pair.Key + "] = " + Show(pair.Value) + "\n");
			}
			string left = fsm.ActiveStateName;
			// Still being in the action state means no event was sent, either because the action
			// finished quietly or because the frame limit was reached.
			text.Append(left == ActionState ? "no event" : "event " + left);

			UnityEngine.Object.Destroy(go);
			return text.ToString();
		}

		static string Show(object value)
		{
			// A destroyed Unity object compares equal to null only through UnityEngine.Object's
			// own ==, so the cast is needed. Newlines are escaped so each entry stays on one line.
			if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null))
			{
				return "null";
			}
			return value.ToString().Replace("\n", "\\n");
		}
	}
}
