// Stand-in for the state-machine plug-in's (PlayMaker) Fsm, FsmEvent and FsmStateAction.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	// The running side of a PlayMakerFSM, as its actions see it.
	public class Fsm
	{
		public PlayMakerFSM Owner { get; private set; }
		public GameObject GameObject { get { return Owner.gameObject; } }

		public Fsm(PlayMakerFSM owner) { Owner = owner; }

		// Follows the current state's transition for the event; a null event or one without a transition is ignored.
		public void Event(FsmEvent fsmEvent)
		{
			if (fsmEvent != null)
			{
				Owner.SendEvent(fsmEvent.Name);
			}
		}

		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
		{
			if (ownerDefault == null || ownerDefault.GameObject == null)
			{
				return GameObject;
			}
			return ownerDefault.GameObject;
		}
	}

	[Serializable]
	public class FsmEvent
	{
		public string Name;

		public FsmEvent(string name) { Name = name; }
	}

	// One action of a state: OnEnter when the state is entered, then OnUpdate each frame until Finish.
	[Serializable]
	public abstract class FsmStateAction
	{
		[NonSerialized] Fsm fsm;
		[NonSerialized] bool finished;

		public Fsm Fsm { get { return fsm; } internal set { fsm = value; } }
		public bool Finished { get { return finished; } internal set { finished = value; } }

		public virtual void OnEnter()
		{
		}

		public virtual void OnUpdate()
		{
		}

		public void Finish()
		{
			finished = true;
		}
	}
}
