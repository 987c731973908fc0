/*
 * Deactivates this object when a collider tagged Player enters its trigger.
 */
using UnityEngine;

public class HideWhenColliderWithPlayer : MonoBehaviour {

	void OnTriggerEnter (Collider other) {
		if (other.tag == "Player")
		transform.gameObject.SetActive (false);
	}
}
