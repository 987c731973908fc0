/*
 * Drives one enemy soldier each frame. Update halts everything when Stop is set or the player is
 * dead, forces a reload when the magazine is empty, and otherwise moves toward a waypoint, shoots
 * at EnemyTarget, and then either cycles poses in place or waits at a reached waypoint before
 * choosing the next one. ChangeAnimation is the one path to the Animator, and it also keeps the
 * Crouch flag and the collider heights in step with the pose name. Reloading("start") blocks
 * moving and shooting until a later "finish" stage clears StartReloading. GetDamage handles death
 * once: it disables the colliders, schedules destruction and notifies StageManager.
 */
using UnityEngine;


public class DaeshSoilder : MonoBehaviour
{
	public int Health = 25 ;
	public bool Stop ;
	public Transform StageManager ;
	public Transform UseWeapon ;

	public float Speed = 6.0f ;
	private float TurningSpeed = 8.0f ;
	public float Gravity = 15.0f ;

	/// <summary>
	/// Range used by Shooting: a target farther than this is not fired at, and the soldier falls
	/// back to ChoseRandomNearEnemy when GroupEnemyTarget is active.
	/// </summary>
	public float DistanceToShoot = 60 ;
	public float ThrowingPower = 2000.0f ;
	public float FireRate = 0.15f ;
	public int Damage = 5 ;
	public float WrongShooting = 0.30f ;
	public int BulletsCount = 20 ;
	/// <summary>
	/// Radius within which DoActionsWithoutMoving switches the target to the player and forces the
	/// "stand_aim" pose.
	/// </summary>
	public int DirectlyShootDistance = 40 ;

	public GameObject Hat ;
	public GameObject mask ;
	public GameObject shal ;
	public GameObject BeltGear ;
	public GameObject BeltBags ;
	public GameObject BackBag ;
	public GameObject Head ;
	public GameObject Weapon ;
	public GameObject MainBulletsStore ;
	public GameObject ExternalBulletsStore ;
	public Transform ShootingPointer ;
	public Transform ShootingEffect ;

	public string StartingAnimation ;

	 public bool StartMoving ;
	 public bool StartShooting ;
	public bool StartReloading ;

	public bool RotateToTarget ;

	public bool Crouch ;

	private Animator anim ;

	private CharacterController controller ;
	/// <summary>
	/// x is the collider height while crouching and y is the collider centre height, so crouching
	/// halves the default 2.2 down to 1.1, centred at 0.55.
	/// </summary>
	private Vector2 CrouchControllerHeight = new Vector2( 1.1f, 0.55f ) ;
	/// <summary>
	/// Standing height and centre y, captured in Start and used by ChangeAnimation to restore the
	/// colliders after crouching.
	/// </summary>
	private Vector2 CurrentCrouchControllerHeight ;

	private float ReladingTimer ;

	public Transform GroupEnemyTarget ;
	public Transform EnemyTarget ;
	public Transform PlaceTarget ;

	private float FireTimer ;

	/// <summary>
	/// Time at which a stationary soldier next picks a new pose, set by DoActionsWithoutMoving.
	/// </summary>
	private float ShootingPeriodOfTime ;
	/// <summary>
	/// Magazine size remembered from Start; the "put" reload stage restores BulletsCount to it.
	/// </summary>
	private int StartingBulletsCount ;
	/// <summary>
	/// Time after which DoActionsWhenArrivedToNewPostion may send the soldier to another waypoint.
	/// </summary>
	private float StayAtPostionTime ;

	private Vector3 moveDirection = Vector3.zero;

	private bool DoArrivedAction ;
	/// <summary>
	/// Makes the "shoot" trigger and the shooting clip be set once per burst; Reloading("start")
	/// clears it so the next burst sets them again.
	/// </summary>
	private bool StartShootingEvent ;
	private bool reloading_progress ;
	/// <summary>
	/// Marks that the first stationary shooting period has been scheduled; Reloading("start")
	/// clears it so a new period starts after the reload.
	/// </summary>
	private bool event_DoActionsWithoutMoving ;

	/// <summary>
	/// MovingAnimation and ArrivedAnimation are pools of trigger names picked by Random.Range, so
	/// each must be non-empty wherever it is used. When StayRandomTime or ShootingRandomTime is
	/// above zero, the code overwrites StayTime or ShootingTime with a fresh random value.
	/// </summary>
	[System.Serializable]
	public struct SoilderPlan
	{
		public bool ChangePostion ;
		public Transform GroupTargets ;
		public float StayTime ;
		public float StayRandomTime ;
		public bool AllowShooting ;
		public float DistanceToShoot ;
		public float ShootingTime ;
		public float ShootingRandomTime ;
		public string[] MovingAnimation ;
		public string[] ArrivedAnimation ;
	}

	[System.Serializable]
	public struct SoilderSounds
	{
		public AudioClip Shooting ;
		public AudioClip Reloading ;
		public AudioClip Die ;
	}

	public SoilderPlan Plans ;
	public SoilderSounds Sounds ;

	public string currentAnimation ;

	void Start()
	{
		anim = GetComponent<Animator>() ;

		// The CharacterController is only fetched when UseWeapon is null, and MoveCharacter and
		// the collider resizing in ChangeAnimation rely on it.
		if( UseWeapon == null )
		{
			controller = GetComponent<CharacterController>() ;
			CurrentCrouchControllerHeight = new Vector2( controller.height, controller.center.y ) ;
		}

		StartingBulletsCount = BulletsCount ;

		// Without a group of enemies the target is the object tagged "Player", which must exist or
		// FindWithTag returns null and .transform throws.
		if( GroupEnemyTarget == null )
		{
			EnemyTarget = GameObject.FindWithTag( "Player" ).transform ;
		}

		// The integer Random.Range excludes its upper bound, so with 4 children the index is 0 to
		// 3.
		if( Plans.ChangePostion == true && Plans.GroupTargets != null && Plans.GroupTargets.childCount > 0 )
		{
			PlaceTarget = Plans.GroupTargets.GetChild( Random.Range( 0, Plans.GroupTargets.childCount ) ) ;
			ChangeAnimation( Plans.MovingAnimation[ Random.Range( 0, Plans.MovingAnimation.Length ) ] ) ;
			StartMoving = true ;
		}

		// This runs after the moving animation, so when the two names differ both triggers are
		// sent and StartingAnimation ends up as currentAnimation.
		ChangeAnimation( StartingAnimation ) ;
	}


	void Update()
	{
		if( Stop == false && PlayerHealth.instance.PlayerAlive == true )
		{
			// This is checked every frame while the magazine is empty, so Reloading("start") keeps
			// resetting its timer until the "put" stage refills BulletsCount.
			if( BulletsCount <= 0 )
			{
				StartReloading = true ;
				Reloading( "start" ) ;
			}

			if( StartReloading == false )
			{
				if( StartMoving == true )
					MoveCharacter() ;

				if( StartShooting == true && currentAnimation != "reload" )
					Shooting() ;

				// A player closer than 7 units replaces any target picked from the group.
				if( Vector3.Distance( transform.position, GameObject.FindGameObjectWithTag( "Player" ).transform.position ) < 7 )
				{
					EnemyTarget = GameObject.FindGameObjectWithTag( "Player" ).transform ;
				}

				// Soldiers that stay in place cycle their poses on a timer. Moving soldiers act
				// only after arrival, once MoveCharacter has cleared StartMoving and set
				// DoArrivedAction.
				if( Plans.AllowShooting == true && Plans.ChangePostion == false )
				{
					DoActionsWithoutMoving() ;
				}
				else if( DoArrivedAction == true && Plans.ChangePostion == true && StartMoving == false )
				{
					DoActionsWhenArrivedToNewPostion() ;
				}
			}
		}
		else
		{
			// ChangeAnimation ignores a repeated name, so this trigger is sent once, not every
			// frame.
			ChangeAnimation( "shooting_stop" ) ;
		}
	}

	/// <summary>
	/// Each trigger is sent once per change of name. The crouch names shrink both colliders.
	/// "shoot" and "reload" leave the current crouch state alone, and any other name restores
	/// standing height. Colliders change only when UseWeapon is null.
	/// </summary>
	private void ChangeAnimation( string name )
	{
		if( name != currentAnimation )
		{
			currentAnimation = name ;

			anim.SetTrigger( name ) ;

			if( name == "crouch_aim" || name == "crouch_shooting" || name == "crouch_weapondown" )
			{
				Crouch = true ;

				if( UseWeapon == null )
				{
					controller.height = CrouchControllerHeight.x ;
					// The CapsuleCollider is kept the same as the controller so that hits line up
					// with the crouched pose.
					GetComponent<CapsuleCollider>().height = CrouchControllerHeight.x ;

					controller.center = new Vector3( controller.center.x, CrouchControllerHeight.y, controller.center.z ) ;
					GetComponent<CapsuleCollider>().center = controller.center ;
				}
			}
			else if( name != "shoot" && name != "reload" )
			{
				Crouch = false ;

				if( UseWeapon == null )
				{
					controller.height = CurrentCrouchControllerHeight.x ;
					GetComponent<CapsuleCollider>().height = CurrentCrouchControllerHeight.x ;

					controller.center = new Vector3( controller.center.x, CurrentCrouchControllerHeight.y, controller.center.z ) ;
					GetComponent<CapsuleCollider>().center = controller.center ;
				}
			}
		}
	}

	private void Shooting()
	{
		// A soldier target that is already dead is dropped before the range check, so the else
		// branch can pick a new one.
		if( EnemyTarget != null && EnemyTarget.GetComponent<ArmySoilder>() && EnemyTarget.GetComponent<ArmySoilder>().Health <= 0 )
		{
			EnemyTarget = null ;
		}

		if( EnemyTarget != null && Vector3.Distance( transform.position, EnemyTarget.position ) < DistanceToShoot )
		{
			Vector3 targetPostion = ( EnemyTarget.position - transform.position ) ;

			// The turn per frame is capped at TurningSpeed × deltaTime radians, e.g. 8 × 0.02 =
			// 0.16 rad.
			Vector3 dir = Vector3.RotateTowards( transform.forward, targetPostion, TurningSpeed * Time.deltaTime, 0.0f ) ;

			transform.rotation = Quaternion.LookRotation( dir ) ;
			// Pitch is zeroed so the soldier only yaws and stays upright.
			transform.eulerAngles = new Vector3( 0, transform.eulerAngles.y, transform.eulerAngles.z ) ;

			Vector3 direct = new Vector3( EnemyTarget.position.x, EnemyTarget.position.y + 1.4f, EnemyTarget.position.z ) ;

			// Fires only when nothing lies between the head and a point 1.4 units above the
			// target's origin; any collider on that line blocks the shot.
			if( Physics.Linecast( Head.transform.position, direct ) == false )
			{
				if( StartShootingEvent == false && StartReloading == false )
				{
					StartShootingEvent = true ;
					ChangeAnimation( "shoot" ) ;
					GetComponent<AudioSource>().clip = Sounds.Shooting ;
				}

				// FireRate 0.15 allows at most one bullet every 0.15 s, so a full 20-round
				// magazine lasts about 3 s.
				if( Time.time > FireTimer && StartReloading == false )
				{
					if( ShootingEffect != null )
					{
						Transform shootingeffect = Instantiate( ShootingEffect, ShootingPointer.position, Quaternion.FromToRotation( -Vector3.forward, transform.forward ) ) as Transform ;
						shootingeffect.parent = ShootingPointer.transform ;
					}

					Transform bullet = Instantiate( Resources.Load( "Weapons/Bullet", typeof( Transform ) ), ShootingPointer.position, transform.rotation ) as Transform ;

					if( GetComponent<AudioSource>().isPlaying == false )
						GetComponent<AudioSource>().Play() ;

					if( EnemyTarget != null )
					{
						Vector3 p ;

						// Aims 1.2 units above the target's origin, or 0.5 when the target is the
						// player and the player is crouching.
						float height = 1.2f ;
						if( EnemyTarget.GetComponent<PlayerMovemenet>() &&
						    PlayerMovemenet.instance.Crouching )
						{
							height = 0.5f ;
						}

						p = new Vector3( EnemyTarget.position.x, EnemyTarget.position.y + height, EnemyTarget.position.z ) ;

						Vector3 tp = p - bullet.position ;
						// A max angle of 500 radians lets the bullet face the aim point in a
						// single step.
						Vector3 tdir = Vector3.RotateTowards( bullet.forward, tp, 500.0f, 0.0f ) ;

						bullet.rotation = Quaternion.LookRotation( tdir ) ;
					}

					bullet.GetComponent<Bullet>().damage = Damage ;
					bullet.GetComponent<Bullet>().shootername = transform.tag ;
					bullet.GetComponent<Rigidbody>().AddForce( bullet.forward * ThrowingPower ) ;

					FireTimer = Time.time + FireRate ;
					BulletsCount -- ;

					// If this shot's target is a soldier already at zero health, fire switches to
					// the player.
					if( EnemyTarget.GetComponent<ArmySoilder>() && EnemyTarget.GetComponent<ArmySoilder>().Health <= 0 )
					{
						EnemyTarget = GameObject.FindWithTag( "Player" ).transform ;
					}
				}
			}
		}
		else if( GroupEnemyTarget != null && GroupEnemyTarget.gameObject.activeSelf == true )
		{
			ChoseRandomNearEnemy() ;
		}
	}

	/// <summary>
	/// Despite the name, this picks the nearest child. DistanceResult 0 means "nothing chosen yet",
	/// so the first child is always taken, and a child at exactly distance 0 is replaced by the
	/// next one.
	/// </summary>
	private void ChoseRandomNearEnemy()
	{
		if( GroupEnemyTarget != null && GroupEnemyTarget.childCount > 0 )
		{
			EnemyTarget = null ;

			float DistanceResult = 0.0f ;

			for( int i = 0 ; i < GroupEnemyTarget.childCount ; i ++ )
			{
				if( DistanceResult == 0 ||
				   Mathf.Abs( Vector3.Distance( transform.position, GroupEnemyTarget.GetChild( i ).transform.position ) ) < DistanceResult )
				{
					DistanceResult = Vector3.Distance( transform.position, GroupEnemyTarget.GetChild( i ).transform.position ) ;
					EnemyTarget = GroupEnemyTarget.GetChild( i ) ;
				}
			}
		}
		else
		{
			EnemyTarget = GameObject.FindGameObjectWithTag( "Player" ).transform ;
		}
	}

	private void MoveCharacter()
	{
		// Steering and horizontal speed are only set while grounded. In the air the previous
		// moveDirection is kept and gravity keeps adding to it.
		if( controller.isGrounded == true )
		{
			moveDirection = transform.forward ;

			if( PlaceTarget != null )
			{
				Vector3 targetPostion = ( PlaceTarget.position - transform.position ) ;

				Vector3 dir = Vector3.RotateTowards( transform.forward, targetPostion, TurningSpeed * Time.deltaTime, 0.0f ) ;

				transform.rotation = Quaternion.LookRotation( dir ) ;
				transform.eulerAngles = new Vector3( 0, transform.eulerAngles.y, transform.eulerAngles.z ) ;

				// The waypoint counts as reached within 0.7 units.
				if( Vector3.Distance( transform.position, PlaceTarget.position ) < 0.7f )
				{
					StartMoving = false ;
					string animation = Plans.ArrivedAnimation[ Random.Range( 0, Plans.ArrivedAnimation.Length ) ] ;

					if( Vector3.Distance( transform.position, GameObject.FindWithTag( "Player" ).transform.position ) < 7 )
					{
						EnemyTarget = GameObject.FindWithTag( "Player" ).transform ;

						animation = "stand_aim" ;
					}

					ChangeAnimation( animation ) ;

					// The random stay overwrites Plans.StayTime, e.g. StayRandomTime 5 gives a
					// wait of 0 to 5 s.
					if( Plans.StayRandomTime > 0 )
					{
						Plans.StayTime = Random.Range( 0, Plans.StayRandomTime ) ;
					}

					StayAtPostionTime = Time.time + Plans.StayTime ;
					DoArrivedAction = true ;

					// Shooting starts only from an aim pose; other arrived poses leave the soldier
					// idle.
					if( Plans.AllowShooting == true )
					{
						if( currentAnimation == "stand_aim" || currentAnimation == "crouch_aim" )
							StartShooting = true ;
					}

					if( RotateToTarget == true && EnemyTarget == null )
					{
						transform.rotation = PlaceTarget.rotation ;
					}

					if( RotateToTarget == true && EnemyTarget != null )
					{
						Vector3 ttargetPostion = ( EnemyTarget.position - transform.position ) ;

						// TurningSpeed × 100 (800 rad) turns the soldier fully toward the enemy at
						// once.
						Vector3 tdir = Vector3.RotateTowards( transform.forward, ttargetPostion, TurningSpeed * 100, 0.0f ) ;

						transform.rotation = Quaternion.LookRotation( tdir ) ;
						transform.eulerAngles = new Vector3( 0, transform.eulerAngles.y, transform.eulerAngles.z ) ;
					}
				}
			}

			if( StartMoving == true )
				moveDirection *= Speed ;
		}

		// The downward speed grows by Gravity × deltaTime each frame, e.g. 15 × 0.02 = 0.3. It is
		// replaced when grounded because moveDirection is reassigned there.
		moveDirection.y -= Gravity * Time.deltaTime ;
		controller.Move( moveDirection * Time.deltaTime ) ;
	}

	private void DoActionsWhenArrivedToNewPostion()
	{
		if( Time.time > StayAtPostionTime && Plans.GroupTargets != null && Plans.GroupTargets.childCount > 0 )
		{
			DoArrivedAction = false ;

			Transform temp = PlaceTarget ;

			// Rolls again until a different waypoint comes up; with only one child the loop is
			// skipped and the same waypoint is kept.
			while( PlaceTarget == temp && Plans.GroupTargets.childCount > 1 )
			{
				PlaceTarget = Plans.GroupTargets.GetChild( Random.Range( 0, Plans.GroupTargets.childCount ) ) ;
			}

			ChangeAnimation( Plans.MovingAnimation[ Random.Range( 0, Plans.MovingAnimation.Length ) ] ) ;

			StartMoving = true ;
			StartShooting = false ;
			// On leaving a waypoint the magazine is set to 5 and any reload block is lifted.
			BulletsCount = 5 ;
			StartReloading = false ;
		}
	}

	private void DoActionsWithoutMoving()
	{
		// The first call only schedules the first pose change, ShootingTime seconds from now.
		if( event_DoActionsWithoutMoving == false )
		{
			ShootingPeriodOfTime = Time.time + Plans.ShootingTime ;
			event_DoActionsWithoutMoving = true ;
		}

		if( Time.time > ShootingPeriodOfTime )
		{
			if( Plans.ShootingRandomTime > 0 )
			{
				// The random value replaces Plans.ShootingTime, so later periods vary.
				Plans.ShootingTime = Random.Range( 0, Plans.ShootingRandomTime ) ;
			}

			ShootingPeriodOfTime = Time.time + Plans.ShootingTime ;
			string animation = Plans.ArrivedAnimation[ Random.Range( 0, Plans.ArrivedAnimation.Length ) ] ;

			if( Vector3.Distance( transform.position, GameObject.FindWithTag( "Player" ).transform.position ) < DirectlyShootDistance )
			{
				EnemyTarget = GameObject.FindWithTag( "Player" ).transform ;

				animation = "stand_aim" ;
				currentAnimation = animation ;
			}

			ChangeAnimation( animation ) ;

			// Poses other than an aim pose stop fire, and a soldier still on "shoot" gets
			// "shooting_stop".
			if( currentAnimation != "stand_aim" && currentAnimation != "crouch_aim" )
			{
				StartShooting = false ;

				if( currentAnimation == "shoot" )
				{
					ChangeAnimation( "shooting_stop" ) ;
				}
			}
			else
			{
				StartShooting = true ;
			}
		}
	}

	private void GetDamage( int damage )
	{
		Health -= damage ;

		// Health at or below zero falls through to the death handling, and Stop makes it run only
		// once.
		if( Health > 0 )
		{
			return ;
		}

		if( Stop == false )
		{
			Health = 0 ;

			ChangeAnimation( "die_ff" ) ;

			if( GetComponent<CharacterController>() )
				GetComponent<CharacterController>().enabled = false ;

			if( GetComponent<CapsuleCollider>() )
				GetComponent<CapsuleCollider>().enabled = false ;

			Stop = true ;

			// The object is removed after 6 s, which leaves the "die_ff" animation time to play.
			Destroy( gameObject, 6.0f ) ;

			// Tells a mounted weapon to stop, e.g. Minigun_Soilder.StopShooting; the option means
			// a missing receiver is not an error.
			if( UseWeapon != null )
				UseWeapon.SendMessage( "StopShooting", SendMessageOptions.DontRequireReceiver ) ;

			StageManager.SendMessage( "OneOfEnemyMembersKilled", SendMessageOptions.DontRequireReceiver ) ;
		}
	}

	/// <summary>
	/// Handles reload stages by name. "start" blocks fire and movement, "pull", "throw" and "show"
	/// swap which magazine model is visible, "put" refills BulletsCount, and "finish" clears
	/// StartReloading so Update resumes.
	/// </summary>
	private void Reloading( string name )
	{
		if( name == "start" )
		{
			ReladingTimer = Time.time + 4 ;

			StartShooting = false ;
			StartShootingEvent = false ;

			StartReloading = true ;

			event_DoActionsWithoutMoving = false ;

			ChangeAnimation( "reload" ) ;
		}

		if( name == "pull" )
		{
			MainBulletsStore.SetActive( false ) ;
			ExternalBulletsStore.SetActive( true ) ;
		}
		else if( name == "throw" )
		{
			ExternalBulletsStore.SetActive( false ) ;
		}
		else if( name == "show" )
		{
			ExternalBulletsStore.SetActive( true ) ;
		}
		else if( name == "put" )
		{
			MainBulletsStore.SetActive( true ) ;
			ExternalBulletsStore.SetActive( false ) ;

			BulletsCount = StartingBulletsCount ;
		}
		else if( name == "finish" )
		{
			reloading_progress = false ;
			StartReloading = false ;
		}
	}
}
