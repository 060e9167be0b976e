// Stand-in for the Unity engine's built-in components and assets (particles, colliders, animator, sprites, textures, WWW); nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[NonSerialized] private bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play() { playing = true; }
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D { }

	public class Animator : Behaviour
	{
		/// <summary>Every trigger set, in order.</summary>
		[NonSerialized] public readonly List<string> Triggers = new List<string>();

		public void SetTrigger(string name) { Triggers.Add(name); }
	}

	public class Sprite : Object { }

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public int width, height;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
}
