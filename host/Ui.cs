using System;
using UnityEngine;

namespace Host
{
	/// <summary>Builds scene objects in code, as the engine would load them from a scene or prefab file.</summary>
	public static class Ui
	{
		public static GameObject Node(string name, Transform parent, bool active = true)
		{
			GameObject go = new GameObject(name);
			go.SetActive(active);
			if (parent != null) go.transform.parent = parent;
			return go;
		}

		public static T Add<T>(string name, Transform parent, bool active = true) where T : Component
		{
			return Node(name, parent, active).AddComponent<T>();
		}

		public static UILabel Label(string name, Transform parent, string text = "")
		{
			UILabel label = Add<UILabel>(name, parent);
			label.text = text;
			return label;
		}

		/// <summary>A button calling a method by name on its target, as the inspector wires UIButton.onClick.</summary>
		public static UIButton Button(string name, Transform parent, MonoBehaviour target, string method)
		{
			UIButton button = Add<UIButton>(name, parent);
			button.gameObject.AddComponent<BoxCollider2D>();
			if (target != null) button.onClick.Add(new EventDelegate(target, method));
			return button;
		}

		public static UIButton Button(string name, Transform parent, Action call)
		{
			UIButton button = Button(name, parent, null, null);
			button.onClick.Add(new EventDelegate(() => call()));
			return button;
		}

		public static Stars Stars(Transform parent)
		{
			Stars stars = Add<Stars>("Stars", parent);
			stars.stars = new UISprite[3];
			for (int i = 0; i < 3; i++) stars.stars[i] = Add<UISprite>("Star" + (i + 1), stars.transform);
			return stars;
		}
	}
}
