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
			ResetStatics();
		}

		/// <summary>The game's static state, which a new process would start without.</summary>
		protected static void ResetStatics()
		{
			foreach (Type type in typeof(LevelSelectDirector).Assembly.GetTypes()) {
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (f.IsLiteral || f.IsInitOnly) continue;
					if (f.Name == "instance" || f.Name == "_instance" || f.Name == "IsSignInPromptShown" || type == typeof(PlayerGameData) || type.Name == "GameSceneDirector") {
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

		/// <summary>A game record as the Game Play scene leaves it; stars below 0 leave it not completed.</summary>
		protected static void Play(int level, int score, int stars)
		{
			PlayerGameData.instance.StartNewGame(level);
			PlayerGameData.instance.GetCurrentLevelData().score = score;
			if (stars >= 0) PlayerGameData.instance.SetLevelCompleted(stars);
		}

		/// <summary>Plays and saves a game, then drops the record so that the Levels scene opens on the grid.</summary>
		protected static void Saved(int level, int score, int stars)
		{
			Play(level, score, stars);
			PlayerGameData.instance.SaveFinishedGame();
			PlayerGameData.instance.ClearAll(true);
		}

		/// <summary>From the title to the level grid, past the first run's sign-in prompt.</summary>
		protected string ToGrid()
		{
			Do("tap Start", "wait 1");
			return Do("tap Not Now");
		}

		protected static int Count(string screen, string line)
		{
			int count = 0;
			foreach (string l in screen.Split('\n')) {
				if (l == line) count++;
			}
			return count;
		}

		protected static T Find<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}
	}
}
