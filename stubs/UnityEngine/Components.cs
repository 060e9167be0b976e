// Stand-in for the Unity engine's built-in components and assets (particles, colliders, animator, sprites, textures, WWW); nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class ParticleSystem : Component
	{
		[NonSerialized] private bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play() { playing = true; }

		public void Stop() { playing = false; }
	}

	public partial class Collider2D : Behaviour { }

	public partial class BoxCollider2D : Collider2D { }

	public partial class Animator : Behaviour
	{
		/// <summary>Every trigger set, in order.</summary>
		[NonSerialized] public readonly List<string> Triggers = new List<string>();

		public void SetTrigger(string name) { Triggers.Add(name); }
	}

	public partial class Sprite : Object { }

	public partial class Texture : Object { }

	public partial class Texture2D : Texture
	{
		public int width, height;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
}
