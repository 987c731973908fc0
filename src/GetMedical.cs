/*
 * Health pickup: when a collider tagged "Player" enters the trigger, it adds Health through the
 * player health singleton, plays the optional sound, then destroys the pickup.
 */
using UnityEngine;

public class GetMedical : MonoBehaviour 
{
	////////////////////////////

	//	 ▀█▀  █ ▄▀▄
	//	  █   ▄ ▀▄▀

	////////////////////////////

	public int Health;

	public AudioClip Sound;

	////////////////////////////

	//	█▀▄▀█ ▄▀▄  ▄▀▀  ▄▀▄ ▀█▀
	//	█ ▀ █ █▀█ ▀▄▄▄ ▀▄▀  █ 

	////////////////////////////

	void OnTriggerEnter(Collider other)
	{
		//Increase player Health
		if(other.tag == "Player" && PlayerHealth.instance.Health < PlayerHealth.instance.starting_health)
		{
			// Reached only below starting_health, so at full health the pickup stays in the world.
			PlayerHealth.instance.IncreaseHealth(Health);

			//play the sound here
			if(Sound != null)
				SoundManager.instance.CreateNewSound(transform.position, Sound, 1.0f, false, true, 0.0f);
			
			Destroy(gameObject);
		}
	}
}
