using System.Collections;
using UnityEngine;

namespace Host
{
	/// <summary>Plays an animation clip's events: each named method is sent to the object at its time.</summary>
	public class AnimationEvents : MonoBehaviour
	{
		public float[] times;
		public string[] functions;

		IEnumerator Start()
		{
			float elapsed = 0f;
			for (int i = 0; i < times.Length; i++) {
				yield return new WaitForSeconds(times[i] - elapsed);
				elapsed = times[i];
				SendMessage(functions[i]);
			}
		}
	}

	/// <summary>Scene 0, "Title": the intro with its two particle effects and the Start button.</summary>
	public static class TitleScene
	{
		public static void Build()
		{
			Transform root = Ui.Node("UI Root", null).transform;
			Intro intro = Ui.Add<Intro>("Intro", root);
			intro.particlesFx1 = Particles("ParticlesFx1", intro.transform);
			intro.particlesFx2 = Particles("ParticlesFx2", intro.transform);
			AnimationEvents clip = intro.gameObject.AddComponent<AnimationEvents>();
			clip.times = new float[] { 0.5f, 1.2f };
			clip.functions = new string[] { "StartParticlesFx1", "StartParticlesFx2" };
			Ui.Button("Start", root, () => Application.LoadLevel(1));
		}

		private static GameObject Particles(string name, Transform parent)
		{
			GameObject fx = Ui.Node(name, parent);
			fx.AddComponent<ParticleSystem>();
			Ui.Add<ParticleSystem>("Sparks", fx.transform);
			return fx;
		}
	}
}
