/*
 * Ammo pickup: when a collider tagged "Player" enters the trigger, it hands WeaponNumber,
 * StoresCount and BulleltsCount to the shooting singleton, plays the optional sound, then destroys
 * the pickup.
 */
using UnityEngine;

public class GetBullets : MonoBehaviour 
{
	////////////////////////////

	//	 ▀█▀  █ ▄▀▄
	//	  █   ▄ ▀▄▀

	////////////////////////////

	public int WeaponNumber;

	public int StoresCount;

	public int BulleltsCount;

	public AudioClip Sound;

	////////////////////////////

	//	█▀▄▀█ ▄▀▄  ▄▀▀  ▄▀▄ ▀█▀
	//	█ ▀ █ █▀█ ▀▄▄▄ ▀▄▀  █ 

	////////////////////////////

	void OnTriggerEnter(Collider other)
	{
		//Increase weapon bullets store count
		if(other.tag == "Player")
		{
			PlayerShooting.instance.IncreaseBulletsCount(WeaponNumber, StoresCount, BulleltsCount);

			//play the sound here
			if(Sound != null)
				SoundManager.instance.CreateNewSound(transform.position, Sound, 1.0f, false, true, 0.0f);
			
			// Any other tag leaves the pickup in place.
			Destroy(gameObject);
		}
	}
}
