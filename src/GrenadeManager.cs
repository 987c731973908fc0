/*
 * Timed explosive: Start schedules DestroySelf after ExplosionTime seconds. DestroySelf spawns the
 * explosion effect, sends GetDamage with Damage to each collider within DamageRange, then destroys
 * the grenade.
 */
using UnityEngine;

public class GrenadeManager : MonoBehaviour 
{
	////////////////////////////

	//	 ▀█▀  █ ▄▀▄
	//	  █   ▄ ▀▄▀

	////////////////////////////

	public int ExplosionTime = 3;

	public Transform ExplostionEffect;

	public int ThrowingPower;

	public int Damage;

	public int DamageRange;

	public string shooterTag;

	////////////////////////////

	//	█ █ █▀▀ █▀▄▀█ ▄▀▄ █▀▄
	//	▀▄▀ ██▄ █ ▀ █ █▀█ █▄▀

	////////////////////////////

	void Start()
	{
		// Invoke takes seconds, so with the default of 3 the grenade detonates three seconds after
		// it spawns.
		Invoke("DestroySelf", ExplosionTime);
	}

	////////////////////////////

	//	  ▀ ▀█ █▀█ █   █▀▀   ██▀ █ █ █▄ █ █▀▀ ▀█▀ ▄▀▄ █▄ █
	//	  █ ▄█ █▀▀ █▄▄ ██▄   █▄▄ █▄█ █ ▀█ █▄▄  █  █▀█ █ ▀█

	////////////////////////////

	void DestroySelf()
	{
		Transform Explode = Instantiate(ExplostionEffect, transform.position, Quaternion.identity) as Transform;

		// A DamageRange of zero or less skips the damage pass and leaves only the effect.
		if(DamageRange > 0) {
            Collider[] objectsInRange = Physics.OverlapSphere(transform.position, DamageRange);
            foreach (Collider col in objectsInRange)
            {
            	if(!col)
            		continue;
                col.SendMessage("GetDamage", Damage, SendMessageOptions.DontRequireReceiver);
            }
        }

		Destroy(gameObject);
	}
}
