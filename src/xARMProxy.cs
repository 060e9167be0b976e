using UnityEngine;

// Proxy for xARM.
[ExecuteInEditMode]
public class xARMProxy : MonoBehaviour {
}
