/*
 * When anything enters this trigger, sends Command to Callfunction on ReceiverObject, and a
 * missing receiver is ignored.
 */
using UnityEngine;

public class EventCollider : MonoBehaviour {
	public Transform  ReceiverObject;
	public string Callfunction, Command;
	
	void OnTriggerEnter (Collider other) {
		ReceiverObject.SendMessage (Callfunction, Command, SendMessageOptions.DontRequireReceiver);
	}
}
