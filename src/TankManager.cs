/*
 * Runs a tank that turns its cannon toward the player. When the cannon is within 1.5° of the
 * player with a clear line of sight, the tank locks the player's position, waits FireRate seconds
 * and launches one missile at that locked point. It takes only hits of 200 or more, at most once
 * per second. When health runs out it notifies StageManager, hides Wall_Block and hands every
 * child rigidbody to physics.
 */
using UnityEngine;


public class TankManager : MonoBehaviour
{
	public bool Stop = true ;
	public int Health = 600 ;
	public float TurningSpeed = 2.0f ;
	public float DistanceToShooting = 3.0f ;
	public float FireRate = 2.0f ;
	public int Power = 2500 ;
	public int Damage = 200 ;
	public Transform StageManager ;

	public GameObject Wall_Block ;

	public Transform Cannon ;
	public Transform ShootingPointer ;
	public Transform Target ;
	public Transform ShootingEffect ;

	public bool StartingShooting ;

	public AudioClip ShootSound ;

	private float FireTimer ;
	private bool StartShooting ;
	private Vector3 CurrentTarget ;

	private float WaitToReGetDamageTimer ;

	void Start()
	{
		Target = GameObject.FindGameObjectWithTag( "Player" ).transform ;
	}

	void Update()
	{
		if( Stop == false && PlayerHealth.instance.PlayerAlive == true )
		{
			// The cannon only turns while no shot is pending.
			if( Vector3.Distance( transform.position, Target.position ) <= DistanceToShooting && StartShooting == false )
			{
				Vector3 targetPostion = ( Target.position - Cannon.position ) ;

				Vector3 dir = Vector3.RotateTowards( Cannon.forward, targetPostion, TurningSpeed * Time.deltaTime, 0.0f ) ;

				Cannon.rotation = Quaternion.LookRotation( dir ) ;
				Cannon.eulerAngles = new Vector3( 0, Cannon.eulerAngles.y, 0 ) ;

				Vector3 f = Cannon.forward ;
				Vector3 s = targetPostion ;
				float angleLimit = 1.5f ;
				float height = 1.0f ;

				if( Target.GetComponent<PlayerMovemenet>() &&
				    PlayerMovemenet.instance.Crouching )
				{
					height = 0.5f ;
				}

				Vector3 direct = new Vector3( Target.position.x, Target.position.y + height, Target.position.z ) ;

				s.y = f.y ;

				if( Vector3.Angle( f, s ) < angleLimit &&
				    Physics.Linecast( Cannon.position, direct ) == false
				  )
				{
					// The snapshot means the missile flies at where the player stood at lock-on,
					// not where the player is when it fires.
					CurrentTarget = Target.position ;
					FireTimer = Time.time + FireRate ;

					StartShooting = true ;
				}
			}

			// With FireRate 2, the missile leaves 2 s after lock-on, and aiming resumes after
			// that.
			if( StartShooting == true && Time.time > FireTimer )
			{
				FireTimer = Time.time + FireRate ;

				StartShooting = false ;

				if( ShootingEffect != null )
				{
					Transform shootingeffect = Instantiate( ShootingEffect, ShootingPointer.position, Quaternion.FromToRotation( -Vector3.forward, transform.forward ) ) as Transform ;
					shootingeffect.parent = ShootingPointer.transform ;

					// The shot sound plays only when a ShootingEffect is assigned.
					SoundManager.instance.CreateNewSound( ShootingPointer.position, ShootSound, 1f, false, true, 0f ) ;
				}

				Transform bullet = Instantiate( Resources.Load( "Weapons/Tank_Missile", typeof( Transform ) ), ShootingPointer.position, transform.rotation ) as Transform ;

				Vector3 Direction = ( CurrentTarget - bullet.position ) ;
				Vector3 tdir = Vector3.RotateTowards( bullet.forward, Direction, 20.0f, 0.0f ) ;

				bullet.rotation = Quaternion.LookRotation( tdir ) ;

				bullet.GetComponent<Bullet>().damage = Damage ;
				bullet.GetComponent<Bullet>().shootername = transform.tag ;

				bullet.GetComponent<Rigidbody>().AddForce( bullet.forward * Power ) ;
			}
		}
	}

	private void GetDamage( int damage )
	{
		// Hits below 200 are ignored. With Health 600 and Damage 200 the tank needs three
		// qualifying hits, each at least 1 s apart.
		if( damage >= 200 && Time.time > WaitToReGetDamageTimer )
		{
			WaitToReGetDamageTimer = Time.time + 1.0f ;

			Health -= damage ;

			if( Health > 0 )
			{
				return ;
			}

			if( Stop == false )
			{
				Stop = true ;

				DestroyTank() ;
			}
		}
	}

	private void DestroyTank()
	{
		Stop = true ;

		StageManager.SendMessage( "OneOfEnemyMembersKilled", SendMessageOptions.DontRequireReceiver ) ;

		if( Wall_Block != null )
		{
			Wall_Block.SetActive( false ) ;
		}

		Rigidbody[] b ;

		// Inactive children are included; turning off isKinematic lets every part fall and
		// scatter.
		b = transform.GetComponentsInChildren<Rigidbody>( true ) ;

		foreach( Rigidbody bn in b )
		{
			bn.isKinematic = false ;
		}
	}
}
