// Stand-in for the state-machine plug-in's (PlayMaker) FSM variables.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public class FsmString
	{
		public string Value;
	}

	[Serializable]
	public class FsmInt
	{
		public int Value;
		public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; }
	}

	[Serializable]
	public class FsmBool
	{
		public bool Value;
	}

	[Serializable]
	public class FsmFloat
	{
		public float Value;
	}

	[Serializable]
	public class FsmTexture
	{
		public Texture Value;
	}

	// The object an action works on: the FSM's own object unless GameObject is set.
	[Serializable]
	public class FsmOwnerDefault
	{
		public GameObject GameObject;
	}
}
