/*
 * Moves the first-person player through a CharacterController and picks a weapon sway pose, a body
 * animation and a footstep sound from its state. Each Update reads input into the Button fields
 * from the keyboard or the on-screen joystick. MovePlayer then handles crouch height, fall damage,
 * ground movement, jumps and gravity, and sets the Jumping, Running and Crouching flags.
 * ChangeWCharacterMovement reads those flags, sets Falling, and lerps Weapons toward the fall,
 * jump, run, walk or stand pose, in that priority. When PlayerHealth reports death, the weapons
 * are hidden and the head camera sinks; they come back once the player is alive again.
 */
using UnityEngine;

public class PlayerMovemenet : MonoBehaviour {
	public static PlayerMovemenet instance;
	/// <summary>
	/// In joystick mode only the two movement axes are polled; sprint, jump and crouch change only
	/// through the OnButtonDown and OnButtonUp messages.
	/// </summary>
	public bool ActiveJoystickControl;
	public SJoystick MoveJoystick;

	public Transform Character;
	public Transform Weapons;
	public Transform HeadCamera;

	public bool DonotChangeCharacterMovement;
	public bool Stop;
	public bool DoNotMove;
	/// <summary>
	/// In PC mode all of these are overwritten every frame; in joystick mode the bool fields keep
	/// whatever the button callbacks last set.
	/// </summary>
	float ButtonVertical;
	float ButtonHorizontal;
	bool ButtonSprint;
	bool ButtonJump;
	bool ButtonCrouch;
	float MouseCursorX;
	public float WalkSpeed = 3.5f;
	public float RunSpeed = 5f;
	public float jumpSpeed = 6f;
	/// <summary>
	/// If a downward ray of this length hits nothing, the player counts as falling, which selects
	/// the fall pose.
	/// </summary>
	public float DistanceToFall = 2.5f;
	public bool isGrounded;
	public bool Falling;
	public bool Jumping;
	public bool Running;
	public bool Crouching;
	public float gravity = 15f;
	public float RotationY = 10f;
	/// <summary>
	/// When this is false, MovePlayer leaves the crouch flag, head height and collider heights
	/// exactly as they are.
	/// </summary>
	[HideInInspector]
	public bool AllowCrouch = true;

	public AudioClip RunningSound;
	public AudioClip WalkingSound;
	public AudioClip GroundedSound;
	
	[HideInInspector]
	public Stand_Animation StandAnimation;
	[HideInInspector]
	public Walk_Animation WalkAnimation;
	[HideInInspector]
	public Run_Animation RunAnimation;
	[HideInInspector]
	public Jump_Animation JumpAnimation;
	[HideInInspector]
	public Fall_Animation FallAnimation;

	[System.Serializable]
	public struct Stand_Animation 
	{
		public Vector3 Position;
		public Quaternion Rotation;
		public float PositionSpeed;
		/// <summary>
		/// The speed fields are multiplied by deltaTime and used as lerp fractions, so larger
		/// values settle the pose faster.
		/// </summary>
		public float RotaionSpeed;
	}
	[System.Serializable]
	public struct Walk_Animation 
	{
		public Vector3 Position;
		public Quaternion Right;
		public Quaternion Left;
		public Quaternion Front;
		public Quaternion Back;
		public float PositionSpeed;
		public float RotaionSpeed;
	}
	[System.Serializable]
	public struct Run_Animation 
	{
		public Vector3 Position;
		public Quaternion Rotation;
		public float PositionSpeed;
		public float RotaionSpeed;
	}
	[System.Serializable]
	public struct Jump_Animation 
	{
		public Vector3 Position;
		public Quaternion Rotation;
		public float PositionSpeed;
		public float RotaionSpeed;
	}
	[System.Serializable]
	public struct Fall_Animation 
	{
		public Vector3 Position;
		public Quaternion Rotation;
		public float PositionSpeed;
		public float RotaionSpeed;
	}
	Vector3 moveDirection = Vector3.zero;
	CharacterController controller;
	Animation anim;
	/// <summary>
	/// The standing height, captured in Start and restored when crouch is released.
	/// </summary>
	float ControllerHeight;
	public string currentAnimation;
	/// <summary>
	/// This edge flag makes the weapons toggle once at death and once at revival, instead of on
	/// every frame.
	/// </summary>
	bool PlayerDied;
	/// <summary>
	/// Pending fall damage: it is recorded once while high above the ground and applied on the next
	/// grounded frame.
	/// </summary>
	float GetFallingDamage;

	void Awake () {
		instance = this;
	}
	void Start()
	{
		controller = GetComponent<CharacterController>();
		anim = Character.GetComponent<Animation>();
		ControllerHeight = controller.height;
	}
	void PCControllersButtons()
	{
		ButtonVertical = Input.GetAxis ("Vertical");
		ButtonHorizontal = Input.GetAxis ("Horizontal");
		ButtonSprint = Input.GetKey(KeyCode.LeftShift);
		ButtonJump = Input.GetButton("Jump");
		ButtonCrouch = Input.GetKey(KeyCode.LeftControl);
		MouseCursorX = Input.GetAxis("Mouse X");
	}
	void PhoneControllersButtons()
	{
		Vector2 MovingArray = MoveJoystick.GetAxis();
		ButtonVertical = MovingArray.y;
		ButtonHorizontal = MovingArray.x;
	}
	/// <summary>
	/// Crouch toggles on each press, while jump stays held until the matching button-up message.
	/// </summary>
	void OnButtonDown(string ButtonName)
	{
		if (ButtonName == "SButton_Jump") ButtonJump = true;
		else if (ButtonName == "SButton_Crouch") ButtonCrouch = !ButtonCrouch;
	}
	void OnButtonUp(string ButtonName)
	{
		if (ButtonName == "SButton_Jump") ButtonJump = false;
		else if (ButtonName == "SButton_Run") ButtonSprint = !ButtonSprint;
	}
	void Update() {
		if (!Stop && PlayerHealth.instance.PlayerAlive) {
			if (PlayerDied) {
				PlayerDied = false;
				Weapons.gameObject.SetActive(true);
			}
			// The on-screen joystick and buttons drive the player when active, else the PC input.
			if (ActiveJoystickControl) PhoneControllersButtons();
			else PCControllersButtons();
			if (!DoNotMove) MovePlayer();
			if (!DonotChangeCharacterMovement) ChangeWCharacterMovement();
		}
		else if (!Stop && !PlayerHealth.instance.PlayerAlive) {
			if (!PlayerDied) {
				PlayerDied = true;
				Weapons.gameObject.SetActive(false);
			}
			// A fixed factor of 0.2 moves the camera 20% of the remaining distance each frame, so
			// it settles in fewer seconds at higher frame rates.
			HeadCamera.localPosition = Vector3.Lerp(HeadCamera.localPosition, new Vector3(0.15f,-1f,-1f), 0.2f);
		}
	}
	void MovePlayer()
	{
		if (ButtonSprint) Running = true;
		else Running = false;

		if (AllowCrouch) {
			if (ButtonCrouch) {
				Crouching = true;
				HeadCamera.localPosition = Vector3.Lerp(HeadCamera.localPosition, new Vector3(StandAnimation.Position.x,1f,StandAnimation.Position.z), 0.2f);
				// The heights are only shrunk when taller than 2, so they are not reassigned on
				// every crouched frame; the controller and the CapsuleCollider are kept equal.
				if (controller.height > 2) {
					controller.height = 2;
					GetComponent<CapsuleCollider>().height = 2;
				}
			}
			else {
				Crouching = false;
				HeadCamera.localPosition = Vector3.Lerp(HeadCamera.localPosition, new Vector3(StandAnimation.Position.x,-StandAnimation.Position.y,StandAnimation.Position.z), 0.2f);
				if (controller.height != ControllerHeight) {
					controller.height = ControllerHeight;
					GetComponent<CapsuleCollider>().height = ControllerHeight;
				}
			}
		}
		RaycastHit hit;
		// Example: ground 12 units below records 24; on landing, (int)24*10 deals 240 damage,
		// which is more than the default 100 Health. Drops of 10 units or less record nothing.
		if (Physics.Raycast(transform.position, -Vector3.up, out hit, 20)) {
			if (hit.distance > 10 && GetFallingDamage == 0f) GetFallingDamage = hit.distance*2f;
		}
		// isGrounded reflects the previous Move call, so this block sees the result of last
		// frame's motion.
		if (controller.isGrounded) {
			if (GetFallingDamage > 0) {
				GetComponent<PlayerHealth>().GetDamage((int)GetFallingDamage*10);
				GetFallingDamage = 0f;
			}
			if (Jumping) {
				GetComponent<AudioSource>().clip = GroundedSound;
				GetComponent<AudioSource>().loop = false;
				GetComponent<AudioSource>().Play();
			}
			Jumping = false;
			Falling = false;
			moveDirection = new Vector3(ButtonHorizontal, 0, ButtonVertical);
			// Input is converted from local to world space, so movement follows this body's
			// facing.
			moveDirection = transform.TransformDirection(moveDirection);
			if (Running) moveDirection *= RunSpeed;
			else moveDirection *= WalkSpeed;
			if (ButtonJump) {
				GetComponent<AudioSource>().Stop();
				// The stand clip is crossfaded, and then currentAnimation is marked "jump" without
				// playing a jump clip, so after landing the walk, run or stand check sees a change
				// and restarts its clip and sound.
				currentAnimation = "stand";
				anim.CrossFade(currentAnimation,0.5f);
				moveDirection.y = jumpSpeed;
				Jumping = true;
				currentAnimation = "jump";
			}
		}
		// Gravity is applied even on the ground so Move keeps the controller pressed down.
		// Horizontal velocity set at takeoff carries through the air because airborne frames skip
		// the input block.
		moveDirection.y -= gravity * Time.deltaTime;
		controller.Move(moveDirection * Time.deltaTime);
	}
	void ChangeWCharacterMovement()
	{
		// While zooming, all pose, animation and sound choices here are skipped.
		if (!PlayerShooting.instance.Zooming) {
			RaycastHit hit;
			if (!Physics.Raycast(transform.position, -Vector3.up, out hit, DistanceToFall)) {
				currentAnimation = "fall";
				Falling = true;
				if (!PlayerShooting.instance.Attacking && !PlayerShooting.instance.Zooming) {
					Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, FallAnimation.Position, FallAnimation.PositionSpeed*Time.deltaTime);
					Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, FallAnimation.Rotation , FallAnimation.RotaionSpeed*Time.deltaTime);
				}
			}
			// The branches are exclusive in priority order jump, run, walk, stand; attacking
			// blocks all of them, leaving the weapons to the shooting code.
			if (Jumping && !Falling && !PlayerShooting.instance.Attacking && !PlayerShooting.instance.Zooming) {
				Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, JumpAnimation.Position, JumpAnimation.PositionSpeed*Time.deltaTime);
				Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, JumpAnimation.Rotation , JumpAnimation.RotaionSpeed*Time.deltaTime);
			}
			else if (ButtonSprint && !Jumping && !Falling && !Crouching && !PlayerShooting.instance.Attacking && !PlayerShooting.instance.Zooming && (ButtonVertical != 0 || ButtonHorizontal != 0)) {
				if (currentAnimation != "run") {
					// The sound and clip restart only when the state first changes, because
					// currentAnimation gates this block.
					if (GetComponent<AudioSource>().clip != RunningSound) {
						GetComponent<AudioSource>().clip = RunningSound;
					}
					GetComponent<AudioSource>().loop = true;
					GetComponent<AudioSource>().Play();
					currentAnimation = "run";
					anim.CrossFade(currentAnimation,0.5f);
				}
				Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, RunAnimation.Rotation , RunAnimation.RotaionSpeed*Time.deltaTime);
				Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, RunAnimation.Position, RunAnimation.PositionSpeed*Time.deltaTime);
			}
			else if (!PlayerShooting.instance.Attacking && !Falling && !Jumping && (ButtonVertical != 0 || ButtonHorizontal != 0)) {
				Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, WalkAnimation.Position, WalkAnimation.PositionSpeed*Time.deltaTime);
				if (currentAnimation != "walk") {
					if (GetComponent<AudioSource>().clip != WalkingSound) {
						GetComponent<AudioSource>().clip = WalkingSound;
					}
					GetComponent<AudioSource>().loop = true;
					GetComponent<AudioSource>().Play();
					currentAnimation = "walk";
					anim.CrossFade(currentAnimation,0.5f);
				}
				if (ButtonVertical > 0) {
					Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, WalkAnimation.Front , WalkAnimation.RotaionSpeed*Time.deltaTime);
				}
				else if (ButtonVertical < 0) {
					Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, WalkAnimation.Back , WalkAnimation.RotaionSpeed*Time.deltaTime);
				}
				// The vertical and sideways lerps can both run in one frame; the sideways pose is
				// applied last, so it pulls harder on diagonals beyond ±0.2.
				if (ButtonHorizontal > 0.2) {
					Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, WalkAnimation.Right , WalkAnimation.RotaionSpeed*Time.deltaTime);
				}
				else if (ButtonHorizontal < -0.2) {
					Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, WalkAnimation.Left , WalkAnimation.RotaionSpeed*Time.deltaTime);
				}
			}
			else if (!Falling && !PlayerShooting.instance.Attacking) {
				if (currentAnimation != "stand") {
					// The grounded landing clip is left to finish; any looping footstep sound is
					// stopped.
					if (GetComponent<AudioSource>().clip != GroundedSound) {
						GetComponent<AudioSource>().Stop();
					}
					currentAnimation = "stand";
					anim.CrossFade(currentAnimation,0.5f);
				}
				Weapons.localRotation = Quaternion.Lerp(Weapons.localRotation, StandAnimation.Rotation , StandAnimation.RotaionSpeed*Time.deltaTime);
				Weapons.localPosition = Vector3.Lerp(Weapons.localPosition, StandAnimation.Position, StandAnimation.PositionSpeed*Time.deltaTime);
			}
		}
	}
}
