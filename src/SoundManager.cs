/*
 * Spawns sound objects from the PlaySound prefab. Each call clones the prefab at a position, sets
 * up its AudioSource and SoundObject, and starts it. The static instance is set in Awake, so
 * callers reach the manager through SoundManager.instance, and the last manager to wake is the one
 * they get.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;
	public Transform PlaySound;

	void Awake () {
		instance = this;
	}
	
	void Start () {
	
	}

	public void CreateNewSound (Vector3 pos, AudioClip clip, float volume, bool loop, bool destroy, float timeToStart) {
		Transform NewSoundObject = Instantiate (PlaySound, pos, Quaternion.identity) as Transform;
		NewSoundObject.GetComponent<AudioSource> ().clip = clip;
		NewSoundObject.GetComponent<AudioSource> ().volume = volume;
		NewSoundObject.GetComponent<AudioSource> ().loop = loop;
		NewSoundObject.GetComponent<SoundObject> ().DestroyWhenFininsh = destroy;
		NewSoundObject.GetComponent<SoundObject> ().TimeToStartThisSound = timeToStart;
		// Called last, so the delay and the destroy flag are already set when playback begins.
		NewSoundObject.GetComponent<SoundObject>().StartSound();

	}
}
