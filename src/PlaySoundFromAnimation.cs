/*
 * Receives animation events: PlaySound plays the clip for "moved", "website" or "pointer" through
 * SoundManager and ignores other names, and CallFunction forwards a method name to Manager through
 * SendMessage.
 */
using UnityEngine;

public class PlaySoundFromAnimation : MonoBehaviour {

	public Transform Manager;
	public AudioClip buttonMoved;
	public AudioClip websiteMoved;
	public AudioClip pointerSound;

	private void CallFunction(string functionName)
	{
		Manager.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
	}

	public void PlaySound(string name){
		if(name=="moved"){
			SoundManager.instance.CreateNewSound (transform.position, buttonMoved, 1f, false, true, 0);
		}else if(name=="website"){
			SoundManager.instance.CreateNewSound (transform.position, websiteMoved, 1f, false, true, 0);
		}else if(name=="pointer"){
			SoundManager.instance.CreateNewSound (transform.position, pointerSound, 1f, false, true, 0);
		}
	}

}
