/*
 * A Unity component that displays one trophy entry. Its setters fill the title and description
 * labels, and one of three state methods swaps the icon sprite, toggles the new marker and tints
 * the background.
 */
using UnityEngine;

public class TrophyRow : MonoBehaviour {
	public UI2DSprite icon;
	public UILabel title;
	public UILabel description;
	public GameObject newIndicator;
	public UISprite background;

	public Sprite lockedIcon;
	public Sprite earnedIcon;
	public Sprite newIcon;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void setTitle(string newTitle){
		title.text = newTitle;
	}

	public void setDescription(string newDescription){
		description.text = newDescription;
	}

	/// <summary>
	/// Each state method sets icon, marker and tint together, so a later call fully replaces the
	/// earlier state.
	/// </summary>
	public void SetIsLocked(){
		icon.sprite2D = lockedIcon;
		newIndicator.SetActive(false);
		background.color = new Color32(204, 204, 204, 255);
	}

	public void SetPreviouslyEarned(){
		icon.sprite2D = earnedIcon;
		newIndicator.SetActive(false);
		background.color = new Color32(0, 171, 255, 255);
	}

	public void SetIsNew(){
		icon.sprite2D = newIcon;
		newIndicator.SetActive(true);
		// Same blue as previously earned; only the icon and the shown marker set a new trophy
		// apart.
		background.color = new Color32(0, 171, 255, 255);
	}

}
