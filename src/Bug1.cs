using UnityEngine;

/// <summary>
/// A virus on the game failed panel that taunts the player.
/// </summary>
public class Bug1 : MonoBehaviour {

	public void RunTauntAnimation() {
		GetComponent<Animator>().SetTrigger("Taunt");
	}
}
