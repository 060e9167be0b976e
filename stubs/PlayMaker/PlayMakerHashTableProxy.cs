// Stand-in for the state-machine plug-in's hash table add-on (ArrayMaker's PlayMakerHashTableProxy).
using System.Collections;
using UnityEngine;

public class PlayMakerHashTableProxy : MonoBehaviour
{
	public Hashtable hashTable = new Hashtable();
}
