/*
 * Drives the host: the constructor parses option pairs, Start resets the engine and services,
 * loads the named files, registers the scenes, loads scene 0 and runs one frame. Each Execute call
 * handles one typed command, advances one frame, writes prefs and server data back to their files,
 * and returns the screen. Screen and FindTappable both walk Engine.Roots with
 * GetComponentsInChildren, so the print order matches the order in which taps find targets.
 */
using System;
using System.Globalization;
using System.Text;
using DarkTonic.MasterAudio;
using Parse;
using UnityEngine;

namespace Host
{
	/// <summary>The start: options, scene and prefab set-up, the frame loop driven by typed commands, and the screen print.</summary>
	public class Session
	{
		private readonly string prefsFile;
		private readonly string serverFile;
		private readonly string facebookFile;
		private readonly int seed;

		public Session(string[] args, int seed)
		{
			this.seed = seed;
			// Options come in pairs. A trailing argument with no value is ignored, and an unknown
			// option throws.
			for (int i = 0; i + 1 < args.Length; i += 2) {
				if (args[i] == "--prefs") prefsFile = args[i + 1];
				else if (args[i] == "--server") serverFile = args[i + 1];
				else if (args[i] == "--facebook") facebookFile = args[i + 1];
				else throw new ArgumentException("unknown option " + args[i]);
			}
		}

		/// <summary>Fresh engine and stand-ins, the files named by the options, every scene and prefab registered, then the Title scene.</summary>
		public string Start()
		{
			Engine.Reset(seed);
			FB.Reset();
			MasterAudio.Reset();
			ParseServer.Reset();
			if (prefsFile != null) PlayerPrefs.LoadFile(prefsFile);
			if (serverFile != null) ParseServer.Load(serverFile);
			if (facebookFile != null) FB.LoadAccount(facebookFile);
			// Prefabs are registered before the scene builders that read them.
			RegisterScenes();
			Engine.LoadScene(0);
			Engine.Frame();
			return Screen();
		}

		public static void RegisterScenes()
		{
			LevelsScene.RegisterPrefabs();
			GamePlayScene.RegisterPrefabs();
			Engine.RegisterScene(0, "Title", TitleScene.Build);
			Engine.RegisterScene(1, "Levels", LevelsScene.Build);
			Engine.RegisterScene(2, "Game Play", GamePlayScene.Build);
		}

		/// <summary>Runs one command, then one frame; returns the screen, or null for quit.</summary>
		public string Execute(string line)
		{
			// Blank or space-only input runs no frame and just returns the screen.
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return Screen();
			string note = null;
			switch (words[0]) {
				case "quit":
					return null;
				case "fb":
					// Both fb and wait read words[1], so they expect an argument.
					note = FacebookActionRunner.Run(words[1]);
					break;
				case "wait":
					Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
					break;
				case "tap":
					int times = 1;
					// Everything after "tap " is the name, which may contain spaces. A trailing
					// integer is the count: "tap Play 3" taps Play three times, and "tap Sign In"
					// taps "Sign In" once.
					string name = line.Trim().Substring(4).Trim();
					int last = name.LastIndexOf(' ');
					if (last > 0 && int.TryParse(name.Substring(last + 1), out times)) name = name.Substring(0, last);
					else times = 1;
					for (int i = 0; i < times; i++) {
						// The target is searched again on each pass, because a tap can change what
						// is on screen.
						GameObject target = FindTappable(name);
						if (target == null) { note = "Nothing to tap: " + name; break; }
						try {
							UICamera.Tap(target);
						} catch (Exception e) {
							// An exception from a tap is reported instead of ending the session.
							Engine.Report(e);
						}
						// A frame runs between taps but not after the last one, because the frame
						// after the switch covers it.
						if (i + 1 < times) Engine.Frame();
					}
					break;
				default:
					note = "Unknown command: " + words[0];
					break;
			}
			Engine.Frame();
			// Files are saved after every command, including unknown ones.
			Save();
			return note == null ? Screen() : note + "\n" + Screen();
		}

		private void Save()
		{
			if (prefsFile != null) PlayerPrefs.SaveFile(prefsFile);
			if (serverFile != null) ParseServer.Save(serverFile);
		}

		/// <summary>The first active button (or click listener) whose name, or whose label's text, is the name.</summary>
		public static GameObject FindTappable(string name)
		{
			foreach (GameObject root in Engine.Roots) {
				foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>()) {
					// Only active objects are found, since GetComponentsInChildren skips inactive
					// ones by default.
					if (!(mb is UIButton) && !(mb is UIEventListener)) continue;
					GameObject go = mb.gameObject;
					UILabel label = go.GetComponentInChildren<UILabel>();
					// The label checked is the first UILabel in the object or its children.
					if (go.name == name || (label != null && label.text == name)) return go;
				}
			}
			return null;
		}

		private static int CountStars(Stars stars)
		{
			int count = 0;
			foreach (UISprite star in stars.stars) {
				// A star counts as lit only when its sprite name is "star".
				if (star.spriteName == "star") count++;
			}
			return count;
		}

		/// <summary>The scene, the active labels' texts and the active buttons' names in hierarchy order.</summary>
		public static string Screen()
		{
			StringBuilder screen = new StringBuilder("== " + Engine.SceneName + " ==\n");
			foreach (GameObject root in Engine.Roots) {
				foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>()) {
					// Labels with empty text are skipped, and newlines print as " / " so each
					// label stays on one line.
					if (mb is UILabel label && label.text.Length > 0) screen.Append(label.text.Replace("\n", " / ")).Append('\n');
					else if (mb is UIButton button) screen.Append('[').Append(mb.name).Append(button.isEnabled ? "]\n" : " (disabled)]\n");
					else if (mb is Stars stars) screen.Append('(').Append(CountStars(stars)).Append(" stars)\n");
				}
			}
			// The board text is added only in the Game Play scene.
			if (Engine.SceneName == "Game Play") screen.Append(GamePlayScene.BoardText());
			return screen.ToString();
		}
	}
}
