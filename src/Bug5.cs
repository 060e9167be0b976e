using UnityEngine;

/// <summary>
/// A virus on the game failed panel that taunts the player.
/// </summary>
public class Bug5 : MonoBehaviour {

	public void RunTauntAnimation() {
		GetComponent<Animator>().SetTrigger("Taunt");
	}
}
