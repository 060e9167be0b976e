// Stand-in for the NGUI UI kit's widgets, buttons, tables, grids and click handlers (no renderer, no layout).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>A text label: holds the text.</summary>
public class UILabel : MonoBehaviour
{
	public string text = "";
}

/// <summary>An atlas sprite: holds its sprite name and tint.</summary>
public class UISprite : MonoBehaviour
{
	public string spriteName;
	public Color color = Color.white;
}

/// <summary>A sprite widget: holds its sprite.</summary>
public class UI2DSprite : MonoBehaviour
{
	public Sprite sprite2D;
}

/// <summary>A texture widget: holds its texture.</summary>
public class UITexture : MonoBehaviour
{
	public Texture mainTexture;
}

/// <summary>A button's colour states: records the state last set.</summary>
public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	[NonSerialized] public State state = State.Normal;

	public virtual void SetState(State state, bool instant) { this.state = state; }
}

/// <summary>A button: click handlers run on a tap while it is enabled.</summary>
public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] private bool buttonEnabled = true;

	public bool isEnabled
	{
		get { return enabled && buttonEnabled; }
		set {
			buttonEnabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}
}

/// <summary>A call wired as the inspector does (a method with no argument on a target, by name) or given in code.</summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	[NonSerialized] private Callback call;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public EventDelegate(Callback call) { this.call = call; }

	public void Execute()
	{
		if (call != null) {
			call();
			return;
		}
		if (target == null || methodName == null) return;
		MethodInfo m = Engine.FindMethod(target.GetType(), methodName);
		if (m != null) m.Invoke(target, null);
	}
}

/// <summary>A table: re-positioning has nothing to lay out; it clears repositionNow.</summary>
public class UITable : MonoBehaviour
{
	public bool repositionNow;

	public void Reposition()
	{
		repositionNow = false;
	}

	private void Update()
	{
		if (repositionNow) Reposition();
	}
}

/// <summary>A grid: re-positioning has nothing to lay out.</summary>
public class UIGrid : MonoBehaviour
{
	public int maxPerLine;

	public void Reposition() { }
}

/// <summary>Click handlers added in code.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}
}

public static class NGUITools
{
	/// <summary>Copies the prefab under the parent, keeping the prefab's name.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab, parent.transform);
		go.name = prefab.name;
		return go;
	}
}

/// <summary>The touch input: a tap on an object.</summary>
public static class UICamera
{
	/// <summary>Runs the object's click handlers unless it is inactive, its button is disabled or its collider is disabled.</summary>
	public static void Tap(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return;
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled) return;
		Collider2D col = go.GetComponent<Collider2D>();
		if (col != null && !col.enabled) return;
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener != null && listener.onClick != null) listener.onClick(go);
		if (button != null) {
			foreach (EventDelegate d in button.onClick.ToArray()) d.Execute();
		}
	}
}
