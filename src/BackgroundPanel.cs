using UnityEngine;

/// <summary>
/// The Game Play background: the default one with an overlay of a given alpha, or the other one.
/// </summary>
public class BackgroundPanel : MonoBehaviour
{
	public static BackgroundPanel instance;

	public GameObject defaultBackground;
	public UISprite overlay;
	public GameObject altBackground;

	void Awake()
	{
		instance = this;
	}

	public void SetDefaultBackground(float overlayAlpha)
	{
		defaultBackground.SetActive(true);
		altBackground.SetActive(false);

		Color color = overlay.color;
		color.a = overlayAlpha;
		overlay.color = color;
	}

	public void SetAltBackground()
	{
		defaultBackground.SetActive(false);
		altBackground.SetActive(true);
	}
}
