/*
 * An AI soldier that Update drives every frame while it is not stopped and the player is alive.
 * Each frame it does one of two things: it walks toward place targets, fires at the nearest living
 * child of an enemy group and switches position or shooting on plan timers, or it runs a timed
 * reload. Shared flags (StartMoving, StartShooting, StartReloading, DoArrivedAction) pass control
 * between these methods. ChangeAnimation fires animator triggers and shrinks the
 * CharacterController for crouch poses. GetDamage and the Reloading steps other than "start" are
 * not called from this class; as private methods they are reachable by name through Unity messages
 * or animation events.
 */
using UnityEngine;

public class ArmySoilder : MonoBehaviour {

	public bool Stop;

	public Transform StageManager;
	public Transform UseWeapon;

	public GameObject Helmet;
	public GameObject Hat;
	public GameObject forhead_1;
	public GameObject forhead_2;
	public GameObject mask;
	public GameObject shal;
	public GameObject Head;
	public GameObject Weapon;
	public GameObject MainBulletsStore;
	public GameObject ExternalBulletsStore;
	public Transform ShootingPointer;
	public Transform ShootingEffect;
	
	/// <summary>
	/// x is the controller height and y is the controller center height used while a crouch
	/// animation is current.
	/// </summary>
	public Vector2 CrouchControllerHeight;
	public string StartingAnimation;
	public bool MoveToTargetPlace;
	public Transform GroupEnemyTarget;
	public Transform EnemyTarget;
	public Transform PlaceTarget;
	public SoilderPlan Plans;
	public SoilderSounds Sounds;
	public bool StartMoving;
	public bool StartShooting;
	public bool StartReloading;
	public bool RotateToTarget;
	public bool Crouch;

	public int Health=25;
	public float Speed = 6.0f;
	public float TurningSpeed = 4f;
	public float Gravity = 15.0f;
	public float DistanceToShoot=60f;
	public float ThrowingPower=2000f;
	public float FireRate=0.15f;
	public int Damage=5;
	public float WrongShooting=0.3f;
	public int BulletsCount=20;
	
	private string currentAnimation;
	private Vector3 moveDirection = Vector3.zero;
	private Animator anim;
	private CharacterController controller;
	/// <summary>
	/// Standing height (x) and center y, captured in Start and restored for every non-crouch
	/// animation.
	/// </summary>
	private Vector2 CurrentCrouchControllerHeight;
	/// <summary>
	/// Time.time deadline, set 4 seconds after a reload starts, after which Update ends the reload.
	/// </summary>
	private float ReladingTimer;
	/// <summary>
	/// Earliest Time.time at which the next bullet may be fired.
	/// </summary>
	private float FireTimer;
	private float ShootingPeriodOfTime;
	private int StartingBulletsCount;
	/// <summary>
	/// Time.time after which a patrolling soldier leaves its reached position.
	/// </summary>
	private float StayAtPostionTime;
	private bool DoArrivedAction;
	private bool ChoseNewEnemy;
	/// <summary>
	/// True once the shoot animation and clip have been set for the current burst, so they are not
	/// retriggered on every bullet.
	/// </summary>
	private bool StartShootingEvent;
	/// <summary>
	/// Set when a reload begins, so Reloading("start") runs only once per reload.
	/// </summary>
	private bool reloading_progress;

	[System.Serializable]
	public struct SoilderPlan{
		public bool ChangePostion;
		public Transform GroupTargets;
		public float StayTime;
		public float StayRandomTime;
		public bool AllowShooting;
		public float DistanceToShoot;
		public float ShootingTime;
		public float ShootingRandomTime;
		public string[] MovingAnimation;
		public string[] ArrivedAnimation;
	}
	[System.Serializable]
	public struct SoilderSounds{
		public AudioClip Shooting;
		public AudioClip Reloading;
		public AudioClip Die;
	}
	
/////////////////////////////////////////////////////////////////
	///Start
	/////////////////////////////////////////////////////////////
	void Start () {
		
		anim=GetComponent<Animator>();
		controller = GetComponent<CharacterController>();
		// Must be captured before any ChangeAnimation call so that crouching can later be undone.
		CurrentCrouchControllerHeight=new Vector2(controller.height, controller.center.y);
		StartingBulletsCount=BulletsCount;
		
		if(GroupEnemyTarget!=null){
			ChoseRandomNearEnemy();
		}
		// Picks a random first destination among the group's children. Start then calls
		// ChangeAnimation(StartingAnimation), so both triggers fire and currentAnimation ends up
		// as StartingAnimation.
		if(Plans.ChangePostion && Plans.GroupTargets!=null && Plans.GroupTargets.childCount>0){
			PlaceTarget=Plans.GroupTargets.GetChild(Random.Range(0, Plans.GroupTargets.childCount));
			ChangeAnimation(Plans.MovingAnimation[Random.Range(0, Plans.MovingAnimation.Length)]);
			StartMoving=true;
		}
		
		ChangeAnimation(StartingAnimation);
		
	}
	
	
	
	
/////////////////////////////////////////////////////////////////
	///Update
	/////////////////////////////////////////////////////////////
	void Update () {
		// When stopped, or when the player is dead, ChangeAnimation's repeat guard makes
		// "shooting_stop" trigger only once.
		if(!Stop && PlayerHealth.instance.PlayerAlive){
			
			if(!StartReloading){
				if(StartMoving){
					MoveCharacter();
				}
				
				// No firing while the reload pose is current. Clearing StartShootingEvent lets the
				// next burst retrigger the shoot animation.
				if(StartShooting && currentAnimation!="reload"){
					Shooting();
				}else if(StartShootingEvent){
					StartShootingEvent=false;
				}

				// Stationary shooters cycle poses on a timer, while patrollers wait out their stay
				// time after arriving.
				if(Plans.AllowShooting && !Plans.ChangePostion && !StartMoving){
					DoActionsWithoutMoving();
				}else if(DoArrivedAction && Plans.ChangePostion && !StartMoving){
					DoActionsWhenArrivedToNewPostion();
				}
			}else{
				
				// Reload branch: the first frame marks progress and calls Reloading("start"),
				// which sets a 4 second deadline. Once the deadline passes, both flags clear and
				// normal behaviour resumes.
				if(Time.time>ReladingTimer && reloading_progress){
					reloading_progress=false;
					StartReloading=false;
				}
				if(!reloading_progress){
					reloading_progress=true;
					Reloading("start");
				}
			}
		}else{
			ChangeAnimation("shooting_stop");
		}
	}
	
	
	
	/// <summary>
	/// External command. A null place keeps the current target. Attacking sets ChoseNewEnemy so the
	/// nearest enemy is picked on arrival, and MoveToTargetPlace makes the next grounded
	/// MoveCharacter play a moving animation.
	/// </summary>
	public void MoveAndDoAction(Transform place, bool attacking, Transform groupEnemy){
		
		if(place!=null){
			PlaceTarget=place;
		}
		GroupEnemyTarget=groupEnemy;
		if(attacking){
			ChoseNewEnemy=true;
		}
		MoveToTargetPlace=true;
		Plans.AllowShooting=attacking;
		StartMoving=true;
	}
	
	
	
	
	
	
	
	
	
	
	
	
	
	
/////////////////////////////////////////////////////////////////
///Actions related to shooting
/////////////////////////////////////////////////////////////////
	
	private void ChangeAnimation(string name){
		// Triggers are set only when the name changes. The three crouch names resize the
		// controller to CrouchControllerHeight, and all other names restore the standing size.
		if(name!=currentAnimation){
			currentAnimation=name;
			anim.SetTrigger(name);
			if(name=="crouch_aim" || name=="crouch_shooting" || name=="crouch_weapondown"){
				Crouch=true;
				controller.height=CrouchControllerHeight.x;
				controller.center = new Vector3(controller.center.x, CrouchControllerHeight.y, controller.center.z);
			}else{
				Crouch=false;
				controller.height=CurrentCrouchControllerHeight.x;
				controller.center = new Vector3(controller.center.x, CurrentCrouchControllerHeight.y, controller.center.z);
			}
		}
	}
	
	private void Shooting() {
		
		 // A dead target is dropped so a living one can be chosen below.
		 if(EnemyTarget!=null && EnemyTarget.GetComponent<DaeshSoilder>() && EnemyTarget.GetComponent<DaeshSoilder>().Health<=0){
				EnemyTarget=null;
		 }
		
		 if(EnemyTarget==null && GroupEnemyTarget!=null && GroupEnemyTarget.childCount>0){
		 	ChoseRandomNearEnemy();
		 }
		 // The soldier turns by at most TurningSpeed*deltaTime radians per frame toward the
		 // target, then its x tilt is zeroed so it stays upright.
		 if(EnemyTarget!=null && Vector3.Distance(transform.position, EnemyTarget.position)<DistanceToShoot){
			
			Vector3 Difference=EnemyTarget.position- transform.position;
			Vector3 newDir = Vector3.RotateTowards(transform.forward, Difference, TurningSpeed * Time.deltaTime, 0.0f);
			transform.rotation = Quaternion.LookRotation(newDir);
			transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
			 
			 
			// Aims 1.3 units above the target's pivot.
			Vector3 ShootTarget=new Vector3(EnemyTarget.position.x, EnemyTarget.position.y+1.3f, EnemyTarget.position.z);
			 RaycastHit ShootToPlayer;
			 // The shot proceeds only if the first collider on the line from the weapon is tagged
			 // Enemy, so anything in between blocks firing.
			 if (Physics.Linecast (Weapon.transform.position, ShootTarget, out ShootToPlayer)){
			 	if(ShootToPlayer.collider.tag=="Enemy"){
			 		if(!StartShootingEvent){
			 			StartShootingEvent=true;
						ChangeAnimation("shoot");
						GetComponent<AudioSource>().clip=Sounds.Shooting;
					}
					// With FireRate 0.15, at most about 6.7 bullets per second are fired.
					if(Time.time>FireTimer){		
						if(ShootingEffect!=null){
							Transform shooteff=Instantiate(ShootingEffect, ShootingPointer.position, Quaternion.FromToRotation (-Vector3.forward, transform.forward)) as Transform;
							shooteff.parent=ShootingPointer.transform;
						}
						Transform newBullet=Instantiate(Resources.Load("Weapons/Bullet", typeof(Transform)), ShootingPointer.position, transform.rotation) as Transform;
						
						if(!GetComponent<AudioSource>().isPlaying){
							GetComponent<AudioSource>().Play();
						}
						
						if(EnemyTarget!=null){
							Vector3 launchVelocity = ShootTarget - newBullet.position;
							// A maxRadiansDelta of 100 snaps the bullet fully toward the aim
							// point.
							Vector3 launchDirection = Vector3.RotateTowards(newBullet.forward, launchVelocity, 100, 0f);
							newBullet.rotation = Quaternion.LookRotation(launchDirection);
						}
						// Spread: a random value in [-WrongShooting, WrongShooting] is added to
						// the quaternion's y component. The bullet's forward after this change
						// sets the direction of the force.
						newBullet.rotation=new Quaternion(newBullet.rotation.x, newBullet.rotation.y+Random.Range(-WrongShooting, WrongShooting), newBullet.rotation.z, newBullet.rotation.w);
						
						newBullet.GetComponent<Bullet>().damage=Damage;
						newBullet.GetComponent<Bullet>().shootername=transform.tag;
						newBullet.GetComponent<Rigidbody>().AddForce(newBullet.forward*ThrowingPower);
						FireTimer = Time.time + FireRate;
						
						// With 20 bullets, the 20th shot sets StartReloading and Update enters the
						// reload branch on the next frame.
						BulletsCount--;
						if(BulletsCount<=0){
							StartReloading=true;
						}
						if(EnemyTarget.GetComponent<DaeshSoilder>()){
							if(EnemyTarget.GetComponent<DaeshSoilder>().Health<=0){
								ChoseRandomNearEnemy();
							}
						}else if(EnemyTarget==null){
							ChoseRandomNearEnemy();
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Despite its name, this picks the nearest living child rather than a random one. If every
	/// child is dead or the group is empty, EnemyTarget is left unchanged. GroupEnemyTarget must be
	/// non-null.
	/// </summary>
	private void ChoseRandomNearEnemy(){
		float distance=0;
		for(int i=0; i<GroupEnemyTarget.childCount; i++){
			// Distance 0 marks the start of the search, so the first living child wins at first.
			// Dead enemies are skipped.
			if(GroupEnemyTarget.GetChild(i).GetComponent<DaeshSoilder>() && GroupEnemyTarget.GetChild(i).GetComponent<DaeshSoilder>().Health<=0){
				continue;
			}
			if(distance==0 || Mathf.Abs(Vector3.Distance(transform.position, GroupEnemyTarget.GetChild(i).transform.position))<distance){
			   distance=Vector3.Distance(transform.position, GroupEnemyTarget.GetChild(i).transform.position);
			   EnemyTarget=GroupEnemyTarget.GetChild(i);
			}
		}
	}
	
	/// <summary>
	/// The direction is reset to forward and steered only while the controller is grounded. In the
	/// air, the last direction is kept and gravity keeps accumulating in y.
	/// </summary>
	private void MoveCharacter(){
		if (controller.isGrounded) {
			moveDirection = transform.forward;
			
			if(PlaceTarget!=null){
				Vector3 Difference=PlaceTarget.position- transform.position;
				 Vector3 newDir = Vector3.RotateTowards(transform.forward, Difference, TurningSpeed * Time.deltaTime, 0.0f);
				 transform.rotation = Quaternion.LookRotation(newDir);
				transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
				// Within 0.7 units of the target: if the place has a child, that first child
				// becomes the next waypoint. Otherwise the soldier has arrived.
				if(Vector3.Distance(transform.position, PlaceTarget.position)<0.7f){
					if(PlaceTarget.childCount>0){
						PlaceTarget=PlaceTarget.GetChild(0);
						MoveToTargetPlace=true;
						StartMoving=true;
					}else{
						StartMoving=false;
						ChangeAnimation(Plans.ArrivedAnimation[Random.Range(0, Plans.ArrivedAnimation.Length)]);
						// The random stay time is written back into Plans.StayTime.
						if(Plans.StayRandomTime>0){
							Plans.StayTime=Random.Range(0, Plans.StayRandomTime);
						}
						StayAtPostionTime=Time.time+Plans.StayTime;
						DoArrivedAction=true;
						if(ChoseNewEnemy){
							ChoseNewEnemy=false;
							if(GroupEnemyTarget!=null){
								ChoseRandomNearEnemy();
							}
						}
						if(Plans.AllowShooting){
							// Shooting starts on arrival only when the chosen arrival pose is an
							// aim pose.
							if(currentAnimation=="stand_aim" || currentAnimation=="crouch_aim"){
								StartShooting=true;
							}
						}
						
						// Without an enemy, the soldier copies the place's rotation. With one,
						// TurningSpeed*100 radians effectively snaps it to face the enemy.
						if(RotateToTarget && EnemyTarget==null){
							transform.rotation=PlaceTarget.rotation;
						}
						
						
						if(RotateToTarget && EnemyTarget!=null){
							Vector3 EnemyDifference=EnemyTarget.position- transform.position;
							 Vector3 enemyDir = Vector3.RotateTowards(transform.forward, EnemyDifference, TurningSpeed * 100, 0.0f);
							 transform.rotation = Quaternion.LookRotation(enemyDir);
							transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, transform.eulerAngles.z);
						}
					}
				}
			}
			
			if(MoveToTargetPlace){
				MoveToTargetPlace=false;
				ChangeAnimation(Plans.MovingAnimation[Random.Range(0, Plans.MovingAnimation.Length)]);
			}
			
			if(StartMoving){
				// Speed is applied only while moving.
				moveDirection *= Speed;
			}
		}
		moveDirection.y -= Gravity * Time.deltaTime;
		controller.Move(moveDirection * Time.deltaTime);
	}
	
	private void DoActionsWhenArrivedToNewPostion(){
		// Once the stay ends, the loop re-rolls until the new place differs from the old one. With
		// a single child, that child is reused.
		if(Time.time>StayAtPostionTime && Plans.GroupTargets!=null && Plans.GroupTargets.childCount>0){
			DoArrivedAction=false;
			Transform oldTarget=PlaceTarget;
			while(PlaceTarget==oldTarget && Plans.GroupTargets.childCount>1){
				PlaceTarget=Plans.GroupTargets.GetChild(Random.Range(0, Plans.GroupTargets.childCount));
			}
			ChangeAnimation(Plans.MovingAnimation[Random.Range(0, Plans.MovingAnimation.Length)]);
			StartMoving=true;
			StartShooting=false;
		}
	}
	
	private void DoActionsWithoutMoving(){
		// Each period picks a new duration and a random arrival pose. Aim poses turn shooting on;
		// other poses turn it off and end an active shoot animation.
		if(Time.time>ShootingPeriodOfTime){
			if(Plans.ShootingRandomTime>0){
				Plans.ShootingTime=Random.Range(0, Plans.ShootingRandomTime);
			}
			ShootingPeriodOfTime=Time.time+Plans.ShootingTime;
			ChangeAnimation(Plans.ArrivedAnimation[Random.Range(0, Plans.ArrivedAnimation.Length)]);

			if(currentAnimation!="stand_aim" && currentAnimation!="crouch_aim"){
				StartShooting=false;
				if(currentAnimation=="shoot"){
					ChangeAnimation("shooting_stop");
				}
			}else{
				StartShooting=true;
			}
		}
	}

	/// <summary>
	/// Death is handled once, guarded by Stop. It disables the controller, destroys the object
	/// after 10 seconds and notifies the weapon and the stage manager, neither of which needs a
	/// receiver.
	/// </summary>
	private void GetDamage(int damage){
			Health-=damage;
			if(Health>0){
			}else if(!Stop){
				Health=0;
				ChangeAnimation("die_ff");
				controller.enabled=false;
				Stop=true;
				Destroy(gameObject, 10f);
				
				if(UseWeapon!=null){
					UseWeapon.SendMessage("StopShooting", SendMessageOptions.DontRequireReceiver);
				}
				if(StageManager!=null){
					StageManager.SendMessage("OneOfSoildersMembersKilled", SendMessageOptions.DontRequireReceiver);
				}
			}
	}

	/// <summary>
	/// "start" comes from Update. "pull", "throw", "show" and "put" toggle the magazine objects,
	/// and "put" refills BulletsCount. "finish" ends the reload before the 4 second deadline.
	/// </summary>
	private void Reloading(string name){
		if(name=="start"){
			ReladingTimer=Time.time+4f;
			StartShooting=false;
			StartShootingEvent=false;
			StartReloading=true;
			ChangeAnimation("reload");
		}

		if(name=="pull"){
			MainBulletsStore.SetActive(false);
			ExternalBulletsStore.SetActive(true);
		}else if(name=="throw"){
			ExternalBulletsStore.SetActive(false);
		}else if(name=="show"){
			ExternalBulletsStore.SetActive(true);
		}else if(name=="put"){
			MainBulletsStore.SetActive(true);
			ExternalBulletsStore.SetActive(false);
			BulletsCount=StartingBulletsCount;
		}else if(name=="reload"){

		}else if(name=="finish"){
			reloading_progress=false;
			StartReloading=false;
		}
	}

}
