using UnityEngine;

/// <summary>
/// A virus on the game failed panel that taunts the player.
/// </summary>
public class Bug3 : MonoBehaviour {

	public void RunTaunt2Animation() {
		GetComponent<Animator>().SetTrigger("Taunt2");
	}
}
