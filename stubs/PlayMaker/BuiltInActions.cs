// Stand-in for the state-machine plug-in's (PlayMaker) built-in actions that the prefabs use: call a method, load a scene.
using System;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	// Calls a method without arguments on a behaviour, public or private, as the plug-in's call-method action does.
	[Serializable]
	public class CallMethod : FsmStateAction
	{
		public MonoBehaviour behaviour;
		public string methodName;

		public override void OnEnter()
		{
			MethodInfo method = Engine.FindMethod(behaviour.GetType(), methodName);
			if (method == null)
			{
				throw new MissingMethodException(behaviour.GetType().Name, methodName);
			}
			method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
			Finish();
		}
	}

	[Serializable]
	public class LoadLevel : FsmStateAction
	{
		public string levelName;

		public override void OnEnter()
		{
			Application.LoadLevel(levelName);
			Finish();
		}
	}
}
