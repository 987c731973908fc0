/*
 * Hides this object's renderer at start, but the object stays active.
 */
using UnityEngine;

public class HideWhenGameStart : MonoBehaviour {
		
	void Start () {
		transform.GetComponent<Renderer> ().enabled = false;
	}

}
