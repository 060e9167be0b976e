using System;
using System.IO;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Each test: a fresh engine, PlayerPrefs, stand-ins and game statics, a fixed seed, and the host's scenes.</summary>
	public abstract class GameTest
	{
		protected Session session;

		protected GameTest()
		{
			Engine.Log = TextWriter.Null;
			ResetGameStatics();
		}

		/// <summary>The game's static state, which a new process would start without.</summary>
		private static void ResetGameStatics()
		{
			foreach (Type type in typeof(LevelSelectDirector).Assembly.GetTypes()) {
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (f.IsLiteral || f.IsInitOnly) continue;
					if (f.Name == "instance" || f.Name == "IsSignInPromptShown" || type == typeof(PlayerGameData) || type.Name == "GameSceneDirector") {
						f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
					}
				}
			}
		}

		protected string Start(params string[] args)
		{
			session = new Session(args, 1);
			return session.Start();
		}

		/// <summary>Runs the commands; returns the last screen.</summary>
		protected string Do(params string[] commands)
		{
			string screen = null;
			foreach (string command in commands) screen = session.Execute(command);
			return screen;
		}

		protected static T Find<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}
	}
}
