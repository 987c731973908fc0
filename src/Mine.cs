using UnityEngine;

/// <summary>
/// Proximity mine that only the Player tag triggers.
/// </summary>
public class Mine : MonoBehaviour 
{
	////////////////////////////

	//	 ▀█▀  █ ▄▀▄
	//	  █   ▄ ▀▄▀

	////////////////////////////

	public Transform Explosion;

	////////////////////////////

	//	█▀▄▀█ ▄▀▄  ▄▀▀  ▄▀▄ ▀█▀
	//	█ ▀ █ █▀█ ▀▄▄▄ ▀▄▀  █ 

	////////////////////////////

	void OnTriggerEnter(Collider other)
	{
		//hit the player with the mine explosion
		if(other.tag == "Player")
		{

			//create the explosion effect
			Transform Explode = Instantiate(Explosion, transform.position, Quaternion.identity) as Transform;

			//damage effect
			other.transform.SendMessage("GetDamage", 1000, SendMessageOptions.DontRequireReceiver);

			//destroy the mine
			Destroy(gameObject);
		}
	}
}
