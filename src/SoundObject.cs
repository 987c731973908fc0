/*
 * Plays its AudioSource now, or after TimeToStartThisSound seconds. Once playback has started and
 * then ended, it destroys its GameObject, unless DestroyWhenFininsh is false.
 */
using UnityEngine;

public class SoundObject : MonoBehaviour
{
	public float TimeToStartThisSound;
	bool SoundStartedPlaying;
	public bool DestroyWhenFininsh = true;
	
	public void StartSound () {
		if (TimeToStartThisSound > 0) {
			Invoke ("PlaySound", TimeToStartThisSound);
		}else {
			PlaySound ();
		}
	}
	void PlaySound () {
		SoundStartedPlaying = true;
		GetComponent<AudioSource> ().Play ();
	}

	void Update ()
	{
		if (DestroyWhenFininsh) {
			if (SoundStartedPlaying) {
				if (!GetComponent<AudioSource> ().isPlaying) {
					Destroy (gameObject);
				}
			}
		}

	}
}
