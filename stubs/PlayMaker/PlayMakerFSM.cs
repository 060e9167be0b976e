// Stand-in for the state-machine plug-in's (PlayMaker) FSM component, its states and transitions.
using System;
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

// Named states built by the prefab; starts in startState on Start. Events sent while a state is being
// entered or updated wait until that is done, then each is followed from the state the FSM is in then.
public class PlayMakerFSM : MonoBehaviour
{
	public string startState;
	public List<FsmState> states = new List<FsmState>();

	[NonSerialized] Fsm fsm;
	[NonSerialized] FsmState current;
	[NonSerialized] bool busy;
	[NonSerialized] List<string> pending = new List<string>();

	public Fsm Fsm { get { if (fsm == null) fsm = new Fsm(this); return fsm; } }

	public string ActiveStateName { get { return current == null ? "" : current.name; } }

	// The first state added is the start state unless startState is set.
	public FsmState AddState(string name)
	{
		FsmState state = new FsmState { name = name };
		states.Add(state);
		if (startState == null)
		{
			startState = name;
		}
		return state;
	}

	public void SendEvent(string eventName)
	{
		pending.Add(eventName);
		if (!busy)
		{
			Process(null);
		}
	}

	void Start()
	{
		if (startState != null)
		{
			Process(() => Enter(startState));
		}
	}

	void Update()
	{
		FsmState state = current;
		if (state == null)
		{
			return;
		}
		Process(() => {
			foreach (FsmStateAction action in state.actions)
			{
				if (!action.Finished)
				{
					action.OnUpdate();
				}
			}
		});
	}

	void Process(Action work)
	{
		busy = true;
		try
		{
			try
			{
				if (work != null)
				{
					work();
				}
			}
			catch (Exception e)
			{
				// The engine logs an action's exception; events it sent before that are still followed.
				Engine.Report(e);
			}
			while (pending.Count > 0)
			{
				string eventName = pending[0];
				pending.RemoveAt(0);
				FsmTransition transition = current == null ? null : current.transitions.Find(t => t.eventName == eventName);
				if (transition != null)
				{
					Enter(transition.toState);
				}
			}
		}
		finally
		{
			busy = false;
			pending.Clear();
		}
	}

	void Enter(string stateName)
	{
		current = states.Find(s => s.name == stateName);
		if (current == null)
		{
			throw new ArgumentException("PlayMakerFSM " + name + " has no state " + stateName);
		}
		foreach (FsmStateAction action in current.actions)
		{
			action.Fsm = Fsm;
			action.Finished = false;
		}
		FsmState entered = current;
		foreach (FsmStateAction action in entered.actions)
		{
			action.OnEnter();
			// an event that leaves the state ends its entry, as the plug-in does
			if (pending.Exists(e => entered.transitions.Exists(t => t.eventName == e)))
			{
				break;
			}
		}
	}
}

namespace HutongGames.PlayMaker
{
	// A state: its actions in order (plain calls are CallMethod actions) and its transitions.
	[Serializable]
	public class FsmState
	{
		public string name;
		public List<FsmStateAction> actions = new List<FsmStateAction>();
		public List<FsmTransition> transitions = new List<FsmTransition>();

		public FsmState AddAction(FsmStateAction action)
		{
			actions.Add(action);
			return this;
		}

		public FsmState AddCall(MonoBehaviour target, string method)
		{
			return AddAction(new CallMethod { behaviour = target, methodName = method });
		}

		public FsmState AddTransition(string eventName, string toState)
		{
			transitions.Add(new FsmTransition { eventName = eventName, toState = toState });
			return this;
		}
	}

	[Serializable]
	public class FsmTransition
	{
		public string eventName;
		public string toState;
	}
}
