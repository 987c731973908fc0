/*
 * Turns a minigun toward a target and fires a stream of bullets at it. Each frame, Update first
 * plays the end clip if firing has just stopped. Then, while the gun is enabled and the player is
 * alive, it yaws the Minigun transform toward a target in range. Once the gun is within 0.5° of
 * the target with a clear line for more than TimeToStartShooting seconds, looping fire begins and
 * runs until a line-of-sight check fails. StopShooting turns it off, and targets come from the
 * nearest GroupTargets child or the player.
 */
using UnityEngine;


public class Minigun_Soilder : MonoBehaviour
{
	public bool Stop = true ;
	public float TurningSpeed = 1.0f ;
	public float DistanceToShooting = 10.0f ;
	public float FireRate = 0.25f ;
	public int Power = 1500 ;
	public int Damage = 5 ;

	public Transform Minigun ;
	public Transform ShootingPointer ;
	public Transform Target ;
	public Transform ShootingEffect ;
	public Transform GroupTargets ;

	/// <summary>
	/// Seconds the gun must stay aligned, with a clear line of sight, before it opens fire.
	/// </summary>
	private float TimeToStartShooting = 1.0f ;
	public bool StartingShooting ;
	private bool WaitTimeEndStartShooting ;
	private float TimerStartShooting ;
	private float FireTimer ;
	private bool StartShooting ;

	/// <summary>
	/// Aim point for the bullets, refreshed each frame while the target is in range.
	/// </summary>
	private Vector3 CurrentTarget ;

	[System.Serializable]
	public struct MinigunSounds
	{
		public AudioClip Shooting ;
		public AudioClip EndShooting ;
	}

	public MinigunSounds Sounds ;

	/// <summary>
	/// Set while the looping clip should give way to the end clip; the first check in Update
	/// consumes it.
	/// </summary>
	private bool minigun_shooting ;

	void Start()
	{
		if( GroupTargets != null && GroupTargets.childCount > 0 )
		{
			Target = GroupTargets.GetChild( Random.Range( 0, GroupTargets.childCount ) ) ;
		}
		else
		{
			Target = GameObject.FindGameObjectWithTag( "Player" ).transform ;
		}

		// A minigun whose parent object is inactive starts disabled.
		if( Minigun.parent.gameObject.activeSelf == false )
		{
			Stop = true ;
		}
	}

	void StopShooting()
	{
		Stop = true ;
		StartShooting = false ;

		MeshCollider[] m = GetComponentsInChildren<MeshCollider>() ;

		foreach( MeshCollider mm in m )
		{
			mm.enabled = true ;
		}
	}

	void Update()
	{
		// Runs only once per stop, because minigun_shooting is cleared here.
		if( StartShooting == false && minigun_shooting == true )
		{
			minigun_shooting = false ;

			GetComponent<AudioSource>().loop = false ;
			GetComponent<AudioSource>().clip = Sounds.EndShooting ;

			GetComponent<AudioSource>().Play() ;
		}

		// When the player dies during the firing loop, minigun_shooting is set so the next frame's
		// check plays the end clip after the loop is stopped.
		if( PlayerHealth.instance.PlayerAlive == false && GetComponent<AudioSource>().isPlaying == true && GetComponent<AudioSource>().clip == Sounds.Shooting )
		{
			StartShooting = false ;
			minigun_shooting = true ;

			GetComponent<AudioSource>().Stop() ;
		}

		if( Stop == false && PlayerHealth.instance.PlayerAlive == true )
		{
			if( Target != null && Vector3.Distance( transform.position, Target.position ) <= DistanceToShooting )
			{
				Vector3 targetPostion = ( Target.position - Minigun.position ) ;

				Vector3 dir = Vector3.RotateTowards( Minigun.forward, targetPostion, TurningSpeed * Time.deltaTime, 0.0f ) ;

				Minigun.rotation = Quaternion.LookRotation( dir ) ;

				Minigun.eulerAngles = new Vector3( 0, Minigun.eulerAngles.y, 0 ) ;

				Vector3 f = Minigun.forward ;
				Vector3 s = targetPostion ;
				// Alignment tolerance in degrees.
				float angleLimit = 0.5f ;

				// Giving the flat target vector the gun's own y means the angle test compares yaw
				// only.
				s.y = f.y ;

				CurrentTarget = Target.position ;

				if( Target.GetComponent<ArmySoilder>() && Target.GetComponent<ArmySoilder>().Health <= 0 )
				{
					Target = GameObject.FindWithTag( "Player" ).transform ;
					CurrentTarget = Target.position ;
				}
				if( StartShooting == false )
				{
					Vector3 direct = new Vector3( Target.position.x, Target.position.y + 1.1f, Target.position.z ) ;

					if( Vector3.Angle( f, s ) < angleLimit &&
					    Physics.Linecast( ShootingPointer.position, direct ) == false
					  )
					{
						// The first aligned frame starts the timer, and fire opens on a later
						// frame more than 1 s after that.
						if( WaitTimeEndStartShooting == false )
						{
							TimerStartShooting = Time.time + TimeToStartShooting ;

							WaitTimeEndStartShooting = true ;
						}
						else if( Time.time > TimerStartShooting )
						{
							CurrentTarget = Target.position ;
							FireTimer = Time.time + FireRate ;

							StartShooting = true ;
							minigun_shooting = true ;

							if( GetComponent<AudioSource>().clip != Sounds.Shooting )
							{
								GetComponent<AudioSource>().loop = true ;
								GetComponent<AudioSource>().clip = Sounds.Shooting ;
								GetComponent<AudioSource>().Play() ;
							}
						}
					}
				}
			}
			else if( GroupTargets != null )
			{
				ChoseRandomNearEnemy() ;
			}

			if( StartShooting == true )
			{
				if( WaitTimeEndStartShooting == true )
					WaitTimeEndStartShooting = false ;

				if( Time.time > FireTimer )
				{
					FireTimer = Time.time + FireRate ;

					Vector3 direct = new Vector3( Target.position.x, Target.position.y + 1.1f, Target.position.z ) ;

					// A blocked line ends the burst after this shot, but this bullet is still
					// fired.
					if( Physics.Linecast( ShootingPointer.position, direct ) == true )
					{
						StartShooting = false ;
					}

					if( ShootingEffect != null )
					{
						Transform shootingeffect = Instantiate( ShootingEffect, ShootingPointer.position, Quaternion.FromToRotation( -Vector3.forward, ShootingPointer.forward ) ) as Transform ;
						shootingeffect.parent = ShootingPointer.transform ;
					}

					Transform bullet = Instantiate( Resources.Load( "Weapons/Bullet", typeof( Transform ) ), ShootingPointer.position, transform.rotation ) as Transform ;

					Vector3 p ;

					float height = 1.0f ;
					if( PlayerMovemenet.instance.Crouching )
					{
						height = 0.5f ;
					}

					p = new Vector3( CurrentTarget.x, CurrentTarget.y + height, CurrentTarget.z ) ;

					Vector3 tp = p - bullet.position ;
					// A max angle of 20 radians lets the bullet face the aim point at once.
					Vector3 tdir = Vector3.RotateTowards( bullet.forward, tp, 20.0f, 0.0f ) ;

					bullet.rotation = Quaternion.LookRotation( tdir ) ;

					bullet.GetComponent<Bullet>().damage = Damage ;
					bullet.GetComponent<Bullet>().shootername = transform.tag ;
					bullet.GetComponent<Rigidbody>().AddForce( bullet.forward * Power ) ;
				}
			}
		}
	}

	private void ChoseRandomNearEnemy()
	{
		if( GroupTargets != null && GroupTargets.childCount > 0 )
		{
			// Only children closer than 100 units count; if none is that close, Target is left as
			// it was.
			float DistanceResult = 100f ;

			for( int i = 0 ; i < GroupTargets.childCount ; i ++ )
			{
				if( Vector3.Distance( transform.position, GroupTargets.GetChild( i ).transform.position ) < DistanceResult )
				{
					DistanceResult = Vector3.Distance( transform.position, GroupTargets.GetChild( i ).transform.position ) ;
					Target = GroupTargets.GetChild( i ) ;
				}
			}
		}
		else
		{
			Target = GameObject.FindGameObjectWithTag( "Player" ).transform ;
		}
	}
}
