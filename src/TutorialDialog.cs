using UnityEngine;

/// <summary>
/// A level's dialog: a title, a message and a row of buttons; button 1 runs the handler that the
/// level sets.
/// </summary>
public class TutorialDialog : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UILabel button1Label;
	public GameObject buttons;

	private System.Action button1Handler;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void ShowButtons()
	{
		buttons.SetActive(true);
	}

	public void HideButtons()
	{
		buttons.SetActive(false);
	}

	public void SetButton1Handler(System.Action handler)
	{
		button1Handler = handler;
	}

	/// <summary>
	/// The message and button 1's text; the title shows only when one is given.
	/// </summary>
	public void ShowDialogMessage(string text, string buttonText, string title)
	{
		messageLabel.text = text;
		button1Label.text = buttonText;

		titleLabel.gameObject.SetActive(title != null);
		if (title != null)
		{
			titleLabel.text = title;
		}
	}

	public void ClickedButton1()
	{
		button1Handler();
	}
}
