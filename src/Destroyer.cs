using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Removes the children of a transform (the engine takes them away at the end of the frame).
/// </summary>
public class Destroyer {

	public static void DestroyAllChildren(Transform parent) {
		// Collected first so the loop does not walk a list that changes under it.
		List<GameObject> children = new List<GameObject>();
		for (int i = 0; i < parent.childCount; i++) {
			children.Add(parent.GetChild(i).gameObject);
		}
		foreach (GameObject child in children) {
			Object.Destroy(child);
		}
	}
}
