using UnityEngine;

/// <summary>
/// Projectile that damages what its trigger enters, or everything within damageRange, then always
/// destroys itself on a valid hit.
/// </summary>
public class Bullet : MonoBehaviour 
{
	////////////////////////////

	//	 ▀█▀  █ ▄▀▄
	//	  █   ▄ ▀▄▀

	////////////////////////////


	public float damageRange;

	public Transform Explosion;

	[HideInInspector]
	public int damage;

	[HideInInspector]
	public string shootername;

	public float life = 2.0f;

	////////////////////////////

	//	█ █ █▀▀ █▀▄▀█ ▄▀▄ █▀▄
	//	▀▄▀ ██▄ █ ▀ █ █▀█ █▄▀

	////////////////////////////

	void Start()
	{
		//destroy after the bullet life time
		Destroy(gameObject, life);
	}

	////////////////////////////

	//	█▀▄▀█ ▄▀▄  ▄▀▀  ▄▀▄ ▀█▀
	//	█ ▀ █ █▀█ ▀▄▄▄ ▀▄▀  █ 

	////////////////////////////


	void OnTriggerEnter(Collider other)
	{
		//do not hit with bullets or invisible object.
		//and do not hit the one who shot 
		
			bool _shoot = false;
			// An enemy's bullet entering the collider named "hull" is ignored, so it passes
			// through without damage or effect.
			if(shootername == "Enemy" && other.name == "hull"){
				_shoot = true;
			}
			// The shooter's own tag is skipped, so shootername must hold a tag ("Enemy", "Player")
			// for self-hits to be filtered.
			if(_shoot == false && other.tag != "bullet" && other.tag != "InvisibleBlock" && other.tag != shootername){
			//send a function to enemy that allows him to take some damage

			if(damageRange > 0) {
                // Splash damage reaches every collider in the sphere, including the shooter and
                // the object hit.
                Collider[] objectsInRange = Physics.OverlapSphere(transform.position, damageRange);
                foreach (Collider col in objectsInRange)
                {
                	if(!col)
                		continue;
                    col.SendMessage("GetDamage", damage, SendMessageOptions.DontRequireReceiver);
                }
            }else{
                other.SendMessage("GetDamage", damage, SendMessageOptions.DontRequireReceiver);
            }
			
			//create the explosion if exists, otherwise a bullet effect
			if(Explosion != null)
			{
				Transform Explode = Instantiate(Explosion, transform.position, Quaternion.identity) as Transform;
			}else
			{
				// With no Explosion assigned this relies on PlayerShooting.instance existing, even
				// for enemy bullets.
				PlayerShooting.instance.CreateABulletEffect(other.tag, transform.position, Quaternion.LookRotation(transform.forward, Vector3.up));
			}

			//always destroy the bullet anyway
			Destroy(gameObject);
		}
	}
	
}
