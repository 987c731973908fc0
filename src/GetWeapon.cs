/*
 * Weapon pickup: when a collider tagged "Player" enters, it unlocks WeaponNumber for this stage
 * through the shooting singleton, optionally switching to it, then destroys the pickup.
 */
using UnityEngine;

public class GetWeapon : MonoBehaviour 
{
	////////////////////////////

	//	 ▀█▀  █ ▄▀▄
	//	  █   ▄ ▀▄▀

	////////////////////////////

	public int WeaponNumber;

	public bool SwitchToThisWeapon = true;

	////////////////////////////

	//	█▀▄▀█ ▄▀▄  ▄▀▀  ▄▀▄ ▀█▀
	//	█ ▀ █ █▀█ ▀▄▄▄ ▀▄▀  █ 

	////////////////////////////

	void OnTriggerEnter(Collider other)
	{
		//destroy it and allow user to Switch To this weapon
		if(other.tag == "Player")
		{
			PlayerShooting.instance.WeaponsAllowUserToUseInThisStage(WeaponNumber, SwitchToThisWeapon);
			Destroy(gameObject);
		}
	}
	
}
