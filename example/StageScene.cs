// The example's stage scenes, part one: the builder for what every stage shares (floor, player,
// weapons, HUD, windows, touch controls, managers, prefabs) and the pieces stages are made of.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class StageScene
{
	/// <summary>
	/// All four are set in the constructor before any piece builder runs. Soldier, Ally, Tank and
	/// Event copy StageManager into what they build.
	/// </summary>
	public Transform Canvas, Player, World, StageManager;
	public StagesManager Manager;
	public Text EnemiesCount;
	/// <summary>
	/// A single texture per StageScene, shared by every step's ChangeFlagTexture and by the
	/// manager's FlagTexture through Wire.
	/// </summary>
	public Texture2D WhiteFlag = Build.Tex("WhiteFlag");

	/// <summary>
	/// Rotates about the vertical axis only. A yaw of 180 turns forward from +z to -z, towards the
	/// player's start at z 0.
	/// </summary>
	public static Quaternion Facing(float yaw) => Quaternion.Euler(0, yaw, 0);

	/// <summary>Builds the shared part of Stage_number; the stage adds its steps after.</summary>
	public StageScene(int number, bool touch)
	{
		// Must run first, because it fills effect, which ImpactEffects, Weapons and the soldier
		// builders read later.
		Prefabs();
		World = Build.Obj("World").transform;
		// The floor is centred at y -0.5 with height 1, so its top is at y 0, and it spans x -60
		// to 60 and z -60 to 140.
		Box("Floor", World, new Vector3(0, -0.5f, 40), new Vector3(120, 1, 200)).tag = "Dirt";
		Canvas = Build.Obj("Canvas").transform;
		// The joystick and its back are root objects with GUITextures, not children of Canvas.
		GameObject joystick = Build.Obj("Joystick");
		joystick.AddComponent<GUITexture>().texture = Build.Tex("JoystickHandle");
		Build.Obj("JoystickBack", joystick.transform).AddComponent<GUITexture>().texture = Build.Tex("JoystickBack");
		SJoystick stick = joystick.AddComponent<SJoystick>();
		stick.Alignment = SJoystick.Align.LeftBottom;
		stick.StopIfOutOfJoustick = true;
		string[] buttons = { "Shoot", "Zoom", "Reload", "Jump", "Crouch", "Run", "NextWeapon", "PreviousWeapon" };
		// One {x, y} pair per button name in the same order, passed as Obj's x and y. The pairs
		// form a grid of x 0.55, 0.7 and 0.85 by y 0.05, 0.3 and 0.55.
		float[,] places = { { 0.85f, 0.3f }, { 0.7f, 0.3f }, { 0.85f, 0.05f }, { 0.85f, 0.55f }, { 0.7f, 0.05f }, { 0.55f, 0.05f }, { 0.7f, 0.55f }, { 0.55f, 0.55f } };
		SButton[] sbuttons = new SButton[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			GameObject b = Build.Obj("SButton_" + buttons[i], null, places[i, 0], places[i, 1]);
			b.AddComponent<GUITexture>().texture = Build.Tex("ButtonUp");
			sbuttons[i] = b.AddComponent<SButton>();
			// upState reads back the texture assigned just above, so both refer to the same
			// ButtonUp texture.
			sbuttons[i].upState = (Texture2D)b.GetComponent<GUITexture>().texture;
			sbuttons[i].downState = Build.Tex("ButtonDown");
			// AllowDown is true only for Zoom, Crouch and Run.
			sbuttons[i].AllowDown = buttons[i] == "Zoom" || buttons[i] == "Crouch" || buttons[i] == "Run";
		}

		Text health = Build.Text("Health", Canvas);
		Text bullets = Build.Text("Bullets", Canvas);
		EnemiesCount = Build.Text("EnemiesCount", Canvas);
		RawImage pointer = Build.Image("Pointer", Canvas, null);
		RawImage icon = Build.Image("WeaponIcon", Canvas, null);
		GameObject blood = Build.Obj("BloodScreen", Canvas);
		// The blood screen Image starts disabled.
		blood.AddComponent<Image>().enabled = false;
		Build.Animation(blood, Build.Clip("Blood", 0.5f));
		RawImage bloodEffect = Build.Image("BloodScreenEffect", Canvas, Build.Tex("Blood"));

		// The player's centre is at y 1.2, half of the 2.4 controller height. With the
		// controller's default zero centre, the capsule spans y 0 to 2.4 and rests on the floor.
		Player = Build.Obj("Player", null, 0, 1.2f, 0).transform;
		Player.tag = "Player";
		// Layer 2, the Ignore Raycast layer named in Trigger's summary, is also used for the head
		// camera.
		Player.gameObject.layer = 2;
		CharacterController controller = Player.gameObject.AddComponent<CharacterController>();
		controller.height = 2.4f;
		Player.gameObject.AddComponent<CapsuleCollider>().height = 2.4f;
		Player.gameObject.AddComponent<AudioSource>();
		PlayerMovemenet movement = Player.gameObject.AddComponent<PlayerMovemenet>();
		PlayerShooting shooting = Player.gameObject.AddComponent<PlayerShooting>();
		PlayerHealth playerHealth = Player.gameObject.AddComponent<PlayerHealth>();
		// The head sits 1.2 above the player's centre and 0.3 forward, at world y 2.4.
		Transform head = Build.Obj("HeadCamera", Player, 0, 1.2f, 0.3f).transform;
		head.gameObject.layer = 2;
		head.gameObject.AddComponent<Camera>();
		Transform character = Build.Obj("Character", head).transform;
		// Five clips, of which "stand" comes first and so becomes the default.
		Build.Animation(character.gameObject, Build.Clip("stand", 1), Build.Clip("walk", 1), Build.Clip("run", 1), Build.Clip("jump", 1), Build.Clip("fall", 1));
		Transform weapons = Build.Obj("Weapons", character, 0, -1.2f, 0).transform;

		MouseLook look = head.gameObject.AddComponent<MouseLook>();
		look.Target = Player;
		look.LimitY = true;
		look.TurningTarget = new MouseLook.Turn_Target { Target = character, MovingSpeed = 5, MoveToRight = new Vector3(0.05f, 0, 0), MoveToLeft = new Vector3(-0.05f, 0, 0) };
		TouchLook touchLook = head.gameObject.AddComponent<TouchLook>();
		touchLook.Target = Player;
		touchLook.TurningTarget = new TouchLook.Turn_Target { Target = character, MovingSpeed = 0.1f };

		// The touch flag reaches the player only here, by switching on joystick control.
		movement.ActiveJoystickControl = touch;
		movement.MoveJoystick = stick;
		movement.Character = character;
		movement.Weapons = weapons;
		movement.HeadCamera = head;
		movement.RunningSound = Build.Sound("Running", 0.6f);
		movement.WalkingSound = Build.Sound("Walking", 0.8f);
		movement.GroundedSound = Build.Sound("Landing", 0.3f);
		movement.currentAnimation = "";

		playerHealth.GUI_Health = health;
		playerHealth.BloodScreen = blood.transform;
		playerHealth.BloodScreenEffect = bloodEffect.transform;
		playerHealth.Health = 1000;

		shooting.PlayerCamera = head;
		shooting.Character = character;
		shooting.Weapons = weapons;
		shooting.GUIPointer = pointer;
		shooting.GUIWeaponIcon = icon;
		shooting.GUIBullets = bullets;
		shooting.XSensetive = 5;
		shooting.YSensetive = 5;
		shooting.SoilderLogo = new[] { Build.Tex("Team1"), Build.Tex("Team2"), Build.Tex("Team3") };
		// Every effect looked up here was created by Prefabs under the same key.
		shooting.ImpactEffects = new PlayerShooting.ImpactsEffectsTypes
		{
			Effect_Concrete = effect["Effect_Concrete"], Effect_Dirt = effect["Effect_Dirt"], Effect_Sand = effect["Effect_Sand"],
			Effect_Metal = effect["Effect_Metal"], Effect_Wood = effect["Effect_Wood"], Effect_SoftBody = effect["Effect_SoftBody"], Effect_Blood = effect["Effect_Blood"],
		};
		// Weapons returns seven slots, of which only slot 0 is active, and that slot becomes the
		// current weapon.
		shooting.WeaponsCarried = Weapons(weapons);
		shooting.CurrentWeapon = shooting.WeaponsCarried[0];
		shooting.WeaponAllowToUse = new[] { 0, 1, 5 };
		// Every on-screen button targets the Player.
		foreach (SButton b in sbuttons) b.Target = Player;

		GameObject win = Build.Inactive("WinWindow", Canvas);
		Build.Text("WinText", win.transform, "Stage complete");
		GameObject lose = Build.Inactive("LoseWindow", Canvas);
		Build.Text("LoseText", lose.transform, "You lost");
		GameObject splash = Build.Inactive("NextStageSplash", Canvas);
		// Math.Min caps the number at 7, so stage 7 shows its own loading image.
		Build.Image("NextStageImage", splash.transform, Build.Tex("Loading_Stage_" + Math.Min(number + 1, 7)));
		GameObject menu = Build.Inactive("GamePlayMenu", Canvas);
		Build.Text("GamePlayMenuText", menu.transform, "Paused");
		Build.Obj("GamePlayMenuManager").AddComponent<GamePlayMenuManager>().GamePlayMenu = menu;
		Build.Obj("FPSDisplay").AddComponent<FPSDisplay>();
		Build.SoundManager();
		Build.BackgroundSounds(
			new BackgroundSoundManager.BackgoroundSounds { Loop = true, MaxValume = 0.4f, Sound = Build.Sound("Wind", 10) },
			new BackgroundSoundManager.BackgoroundSounds { OnceTime = true, EveryTime = 1, MaxValume = 1, Sound = Build.Sound("Horn", 1) },
			new BackgroundSoundManager.BackgoroundSounds { EveryTime = 4, MaxValume = 1, RandomValume = true, Sound = Build.Sound("Birds", 0.5f) },
			new BackgroundSoundManager.BackgoroundSounds { RandomTime = true, FromTime = 2, EveryTime = 6, MaxValume = 1, Sound = Build.Sound("Gunfire", 0.5f) });

		StageManager = Build.Obj("StageManager").transform;
		Manager = StageManager.gameObject.AddComponent<StagesManager>();
		Manager.NumberOfThisStage = number;
		Manager.SplashScreenOfNextStage = splash;
		// One empty string per stage, the same seven-entry layout as the main menu's SaveGameInfo.
		Manager.SaveGameInfo.Stage_Steps = new[] { "", "", "", "", "", "", "" };
		Manager.Window_WinStage = win;
		Manager.Window_LoseStage = lose;
		// Built after Manager exists, so the Next button can bind to Manager.NextStage.
		Build.Button("Next", win.transform, Manager.NextStage);
	}

	/// <summary>
	/// Field initializers run before the constructor body, so this dictionary exists when Prefabs
	/// fills it.
	/// </summary>
	readonly System.Collections.Generic.Dictionary<string, Transform> effect = new System.Collections.Generic.Dictionary<string, Transform>();

	void Prefabs()
	{
		// Each effect object is passed through Build.Prefab without a resource path and kept in
		// effect under its name.
		foreach (string name in new[] { "Effect_Concrete", "Effect_Dirt", "Effect_Sand", "Effect_Metal", "Effect_Wood", "Effect_SoftBody", "Effect_Blood", "Muzzle", "Explosion" })
			effect[name] = Build.Prefab<Transform>(Build.Obj(name));
		// Bullet has range 0, no explosion and life 2. The missiles have ranges 4 and 5, with the
		// Explosion made just above, and life 3.
		Projectile("Bullet", 0, null, 2);
		Projectile("Tank_Missile", 4, effect["Explosion"], 3);
		Projectile("RPG_Missile", 5, effect["Explosion"], 3);
		// The grenade has a non-trigger sphere and a Rigidbody with default gravity, unlike the
		// projectiles. It is registered under "Weapons/Grenade".
		GameObject grenade = Build.Obj("Grenade");
		grenade.layer = 2;
		grenade.AddComponent<SphereCollider>().radius = 0.1f;
		grenade.AddComponent<Rigidbody>();
		grenade.AddComponent<GrenadeManager>().ExplostionEffect = effect["Explosion"];
		Build.Prefab<Transform>(grenade, "Weapons/Grenade");
	}

	/// <summary>
	/// Each projectile is a 0.05-radius trigger sphere with a gravity-free Rigidbody and the tag
	/// "bullet", registered at "Weapons/" + name.
	/// </summary>
	static void Projectile(string name, float range, Transform explosion, float life)
	{
		GameObject g = Build.Obj(name);
		g.tag = "bullet";
		g.layer = 2;
		SphereCollider c = g.AddComponent<SphereCollider>();
		c.radius = 0.05f;
		c.isTrigger = true;
		g.AddComponent<Rigidbody>().useGravity = false;
		Bullet b = g.AddComponent<Bullet>();
		b.damageRange = range;
		b.Explosion = explosion;
		b.life = life;
		Build.Prefab<Transform>(g, "Weapons/" + name);
	}

	/// <summary>The seven weapons, slot by slot: machine gun, gun, sniper, RPG, grenade, knife,
	/// detonator.</summary>
	Transform[] Weapons(Transform parent)
	{
		// This order defines the slot indices. Every per-slot array below and the i == n tests
		// rely on it, so all must keep seven entries in this order.
		var kinds = new[] { WeaponDetails.TypeOfWeapon.MachineGun, WeaponDetails.TypeOfWeapon.Gun, WeaponDetails.TypeOfWeapon.Sniper, WeaponDetails.TypeOfWeapon.RPG, WeaponDetails.TypeOfWeapon.Grenade, WeaponDetails.TypeOfWeapon.knife, WeaponDetails.TypeOfWeapon.Detonator };
		// Values are read by slot; for example, slot 3 (RPG) has damage 300, max 1 and stores 3.
		int[] damage = { 10, 15, 50, 300, 200, 25, 0 }, max = { 30, 12, 5, 1, 1, 1, 1 }, stores = { 4, 3, 2, 3, 2, 0, 0 };
		// Only the machine gun (0.1) and the gun (0.3) have a nonzero fire rate.
		float[] rate = { 0.1f, 0.3f, 0, 0, 0, 0, 0 };
		// One inactive scope GUITexture is shared, and only the sniper slot refers to it.
		GameObject scope = Build.Inactive("SniperScope");
		scope.AddComponent<GUITexture>().texture = Build.Tex("Scope");
		Transform[] result = new Transform[kinds.Length];
		for (int i = 0; i < kinds.Length; i++)
		{
			// Named by the enum's ToString, for example "MachineGun" or "knife", which also names
			// its icon, pointer and shoot sound.
			GameObject w = Build.Obj(kinds[i].ToString(), parent);
			// Only slot 0 stays active.
			if (i > 0) w.SetActive(false);
			WeaponDetails d = w.AddComponent<WeaponDetails>();
			d.WeaponType = kinds[i];
			d.WeaponIcon = Build.Tex("Icon_" + kinds[i]);
			Renderer model = Build.Obj("Model", w.transform).AddComponent<MeshRenderer>();
			Transform pointer = Build.Obj("ShootingPointer", w.transform, 0, 0, 0.8f).transform;
			// The stand pose. The walk, run, jump, fall, shooting and hide poses are offsets from
			// it.
			Vector3 stand = new Vector3(0, -1.2f, 0.3f);
			d.StandAnimation = new PlayerMovemenet.Stand_Animation { Position = stand, Rotation = Quaternion.identity, PositionSpeed = 5, RotaionSpeed = 5 };
			d.WalkAnimation = new PlayerMovemenet.Walk_Animation { Position = stand + new Vector3(0, -0.05f, 0), Front = Quaternion.Euler(3, 0, 0), Back = Quaternion.Euler(-3, 0, 0), Right = Quaternion.Euler(0, 0, -3), Left = Quaternion.Euler(0, 0, 3), PositionSpeed = 5, RotaionSpeed = 5 };
			d.RunAnimation = new PlayerMovemenet.Run_Animation { Position = stand + new Vector3(0.1f, -0.1f, 0), Rotation = Quaternion.Euler(10, -20, 0), PositionSpeed = 5, RotaionSpeed = 5 };
			d.JumpAnimation = new PlayerMovemenet.Jump_Animation { Position = stand + new Vector3(0, -0.15f, 0), Rotation = Quaternion.Euler(-5, 0, 0), PositionSpeed = 5, RotaionSpeed = 5 };
			d.FallAnimation = new PlayerMovemenet.Fall_Animation { Position = stand + new Vector3(0, 0.1f, 0), Rotation = Quaternion.Euler(-10, 0, 0), PositionSpeed = 5, RotaionSpeed = 5 };
			// ThrowingDistance and DamageRadius are nonzero only for slot 3 (3000, 5) and slot 4
			// (600, 6). MuzzleEffect is set only for slots 0 to 2.
			d.ShootingOptions = new PlayerShooting.Shooting_Options
			{
				ShootingPointer = pointer, PointerTexture = Build.Tex("Pointer_" + kinds[i]), FireRate = rate[i], Damage = damage[i], MaxBullets = max[i], BulletsStores = stores[i],
				ThrowingDistance = i == 3 ? 3000 : i == 4 ? 600 : 0, DamageRadius = i == 3 ? 5 : i == 4 ? 6 : 0,
				MuzzleEffect = i < 3 ? effect["Muzzle"] : null, Position = stand + new Vector3(0, 0, -0.05f), Rotation = Quaternion.Euler(-2, 0, 0), PositionSpeed = 0.5f, RotaionSpeed = 0.5f,
			};
			// The zoom distance drops from 60 to 15 for the sniper and to 40 for the others. Only
			// the sniper hides its own model while zoomed.
			d.ZoomingOptions = new PlayerShooting.Zooming_Options
			{
				ScopeZoom = i == 2 ? scope.GetComponent<GUITexture>() : null, ZoomDistanceOrginal = 60, ZoomDistance = i == 2 ? 15 : 40, XSensetive = 1, YSensetive = 1,
				HideTheseObjects = i == 2 ? new[] { model } : new Renderer[0], Position = new Vector3(0, -1.1f, 0.2f), Rotation = Quaternion.identity, PositionSpeed = 0.2f, RotaionSpeed = 0.2f,
			};
			d.WeaponHide = new PlayerShooting.Weapon_Hide { Position = stand + new Vector3(0, -0.5f, 0), Rotation = Quaternion.Euler(30, 0, 0), PositionSpeed = 5, RotaionSpeed = 5 };
			d.WeaponSounds = new PlayerShooting.Weapon_Sounds
			{
				Show = Build.Sound("Show", 0.3f), Shoot = Build.Sound("Shoot_" + kinds[i], 0.2f), Zoom = Build.Sound("Zoom", 0.2f), NoBullets = Build.Sound("NoBullets", 0.2f),
				Reload_remove_store = Build.Sound("RemoveStore", 0.3f), Reload_put_store = Build.Sound("PutStore", 0.3f), Reload_pull_handle = Build.Sound("PullHandle", 0.3f),
			};
			// Only the machine gun gets a Sleeve renderer.
			if (i == 0) d.SiolderLogo = Build.Obj("Sleeve", w.transform).AddComponent<MeshRenderer>();
			// The RPG gets a Missile object and the grenade a GrenadeInHand, both children of the
			// weapon.
			if (i == 3 || i == 4) d.ShootingOptions.Missle_HideWhenShoot = Build.Obj(i == 3 ? "Missile" : "GrenadeInHand", w.transform);
			AnimationClip reload = Build.Clip("reload", 2, 0.4f, "ListenToAniamtionEvents", "reload_store_pullout", 1.0f, "ListenToAniamtionEvents", "reload_store_putin",
				1.4f, "ListenToAniamtionEvents", "reload_pull_handel", 1.9f, "ListenToAniamtionEvents", "reload_done");
			// The knife (5) gets one shoot clip and the grenade (4) gets ready and shoot clips.
			// Slots 0 to 3 get the reload clip, and the detonator (6) gets an Animation with no
			// clips.
			if (i == 5) Build.Animation(w, Build.Clip("shoot", 0.6f, 0.2f, "ListenToAniamtionEvents", "knife_kill", 0.5f, "ListenToAniamtionEvents", "knife_done"));
			else if (i == 4) Build.Animation(w, Build.Clip("ready", 0.5f), Build.Clip("shoot", 0.8f, 0.3f, "ListenToAniamtionEvents", "grenade_throwing", 0.7f, "ListenToAniamtionEvents", "grenade_throwing_done"));
			else if (i < 6) Build.Animation(w, reload);
			else Build.Animation(w);
			result[i] = w.transform;
		}
		return result;
	}

	/// <summary>
	/// The position is the box's centre, so a box resting on the floor needs y equal to half its
	/// height, as in Crates_1 at 0.5 with height 1.
	/// </summary>
	public static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, bool trigger = false)
	{
		GameObject g = Build.Obj(name, parent, position.x, position.y, position.z);
		BoxCollider c = g.AddComponent<BoxCollider>();
		c.size = size;
		c.isTrigger = trigger;
		g.AddComponent<MeshRenderer>();
		return g;
	}

	/// <summary>
	/// Reloading events "pull", "put" and "finish" fire at 0.5, 1.2 and 1.8 s of a 2-second clip.
	/// </summary>
	static AnimationClip ReloadClip() => Build.Clip("reload", 2, 0.5f, "Reloading", "pull", 1.2f, "Reloading", "put", 1.8f, "Reloading", "finish");

	/// <summary>A body of height 2.2 whose feet are at its position, with its head (HeadDamage) on top.</summary>
	static GameObject Body(string name, Transform parent, Vector3 position, float yaw, string tag, bool controller)
	{
		GameObject g = Build.Obj(name, parent, position.x, position.y, position.z);
		// Sets world rotation after parenting, so yaw does not depend on the parent's rotation.
		g.transform.rotation = Facing(yaw);
		g.tag = tag;
		if (controller)
		{
			// A centre of 1.1 with height 2.2 makes the capsule span 0 to 2.2 above the position,
			// which puts the feet at the position.
			CharacterController cc = g.AddComponent<CharacterController>();
			cc.height = 2.2f;
			cc.center = new Vector3(0, 1.1f, 0);
		}
		// Only bodies tagged "Enemy" get this extra capsule of the same size. Gunners pass false
		// for the controller, so this capsule is their only body collider.
		if (tag == "Enemy")
		{
			CapsuleCollider cap = g.AddComponent<CapsuleCollider>();
			cap.height = 2.2f;
			cap.center = new Vector3(0, 1.1f, 0);
		}
		g.AddComponent<AudioSource>();
		Animator animator = g.AddComponent<Animator>();
		animator.AddClip(ReloadClip());
		return g;
	}

	/// <summary>An enemy soldier: holding a post, or patrolling between the children of patrol.</summary>
	public DaeshSoilder Soldier(string name, Transform parent, Vector3 position, float yaw, Transform patrol = null)
	{
		GameObject g = Body(name, parent, position, yaw, "Enemy", true);
		// The head sits at 2.4 above the feet. With radius 0.2 its sphere spans 2.2 to 2.6,
		// resting on the body's top.
		GameObject headObject = Build.Obj("Head", g.transform, 0, 2.4f, 0);
		headObject.tag = "Head";
		headObject.AddComponent<SphereCollider>().radius = 0.2f;
		headObject.AddComponent<HeadDamage>().MainCharacter = g.transform;
		DaeshSoilder s = g.AddComponent<DaeshSoilder>();
		s.Head = headObject;
		s.StageManager = StageManager;
		s.Weapon = Build.Obj("Rifle", g.transform, 0.3f, 1.5f, 0.3f);
		s.ShootingPointer = Build.Obj("ShootingPointer", s.Weapon.transform, 0, 0, 0.4f).transform;
		s.ShootingEffect = effect["Muzzle"];
		s.MainBulletsStore = Build.Obj("MainBulletsStore", s.Weapon.transform);
		// The spare magazine object starts inactive, while the main one is a child of the rifle.
		s.ExternalBulletsStore = Build.Inactive("ExternalBulletsStore", g.transform);
		s.StartingAnimation = "stand";
		s.currentAnimation = "";
		s.FireRate = 0.5f;
		s.Damage = 5;
		s.DistanceToShoot = 40;
		s.DirectlyShootDistance = 30;
		s.Sounds = new DaeshSoilder.SoilderSounds { Shooting = Build.Sound("EnemyShot", 0.3f), Reloading = Build.Sound("EnemyReload", 1), Die = Build.Sound("EnemyDie", 1) };
		s.Plans = new DaeshSoilder.SoilderPlan { AllowShooting = true, ShootingTime = 1, DistanceToShoot = 40, MovingAnimation = new[] { "walk" }, ArrivedAnimation = new[] { "stand_aim" }, StayTime = 2 };
		// A patrol turns on ChangePostion, gives its points to GroupTargets, and sets Speed 2 and
		// RotateToTarget. Without a patrol those fields keep their defaults.
		if (patrol != null)
		{
			s.Plans.ChangePostion = true;
			s.Plans.GroupTargets = patrol;
			s.Speed = 2;
			s.RotateToTarget = true;
		}
		return s;
	}

	/// <summary>A gunner that works the weapon it stands by.</summary>
	public DaeshSoilder Gunner(Transform weapon, Vector3 position)
	{
		// The gunner is a child of the post or vehicle and is placed at a local offset. Unlike
		// Soldier's, its Head has no collider, tag or HeadDamage.
		GameObject g = Body("Gunner", weapon, Vector3.zero, 0, "Enemy", false);
		g.transform.localPosition = position;
		DaeshSoilder s = g.AddComponent<DaeshSoilder>();
		s.UseWeapon = weapon;
		s.StageManager = StageManager;
		s.Head = Build.Obj("Head", g.transform, 0, 2.4f, 0);
		s.StartingAnimation = "stand_aim";
		s.currentAnimation = "";
		s.Plans = new DaeshSoilder.SoilderPlan { MovingAnimation = new[] { "walk" }, ArrivedAnimation = new[] { "stand_aim" } };
		return s;
	}

	public Minigun_Soilder MinigunPost(string name, Transform parent, Vector3 position, float yaw)
	{
		GameObject post = Build.Obj(name, parent, position.x, position.y, position.z);
		post.transform.rotation = Facing(yaw);
		post.tag = "Enemy";
		post.AddComponent<AudioSource>();
		Minigun_Soilder m = post.AddComponent<Minigun_Soilder>();
		m.Stop = false;
		m.DistanceToShooting = 30;
		m.Damage = 3;
		m.Minigun = Build.Obj("Minigun", post.transform, 0, 1.2f, 0).transform;
		// The minigun's MeshCollider is added but disabled.
		m.Minigun.gameObject.AddComponent<MeshCollider>().enabled = false;
		m.ShootingPointer = Build.Obj("ShootingPointer", m.Minigun, 0, 0, 1.2f).transform;
		m.ShootingEffect = effect["Muzzle"];
		m.Sounds = new Minigun_Soilder.MinigunSounds { Shooting = Build.Sound("MinigunLoop", 1), EndShooting = Build.Sound("MinigunEnd", 0.5f) };
		// The gunner stands 1.5 behind the post's origin along its local z.
		Gunner(post.transform, new Vector3(0, 0, -1.5f));
		return m;
	}

	public TruckWithMinigun Truck(string name, Transform parent, Vector3 position, float yaw)
	{
		// The box centre is raised by 1 so that the 2-high truck spans 0 to 2 above its position.
		GameObject truck = Box(name, parent, position, new Vector3(2.5f, 2, 5));
		truck.GetComponent<BoxCollider>().center = new Vector3(0, 1, 0);
		truck.transform.rotation = Facing(yaw);
		truck.tag = "Metal";
		truck.AddComponent<AudioSource>();
		TruckWithMinigun t = truck.AddComponent<TruckWithMinigun>();
		t.Stop = false;
		t.DistanceToShooting = 25;
		t.Damage = 3;
		t.Minigun = Build.Obj("Minigun", truck.transform, 0, 3, 0.5f).transform;
		t.Minigun.gameObject.AddComponent<MeshCollider>().enabled = false;
		t.ShootingPointer = Build.Obj("ShootingPointer", t.Minigun, 0, 0, 1.2f).transform;
		t.ShootingEffect = effect["Muzzle"];
		t.Sounds = new TruckWithMinigun.MinigunSounds { Shooting = Build.Sound("MinigunLoop", 1), EndShooting = Build.Sound("MinigunEnd", 0.5f) };
		// The truck's gunner stands at local y 2, on top of the truck's box.
		Gunner(truck.transform, new Vector3(0, 2, -1.5f));
		return t;
	}

	public TankManager Tank(string name, Transform parent, Vector3 position, float yaw, GameObject wall)
	{
		GameObject tank = Box(name, parent, position, new Vector3(4, 2.5f, 6));
		// The centre is raised by 1.25 so that the 2.5-high tank rests on its position.
		tank.GetComponent<BoxCollider>().center = new Vector3(0, 1.25f, 0);
		tank.transform.rotation = Facing(yaw);
		tank.tag = "Metal";
		TankManager t = tank.AddComponent<TankManager>();
		t.Stop = false;
		t.DistanceToShooting = 50;
		t.Damage = 30;
		t.StageManager = StageManager;
		t.Wall_Block = wall;
		t.Cannon = Build.Obj("Cannon", tank.transform, 0, 2, 0).transform;
		t.ShootingPointer = Build.Obj("ShootingPointer", t.Cannon, 0, 0, 3.5f).transform;
		t.ShootingEffect = effect["Muzzle"];
		t.ShootSound = Build.Sound("TankShot", 1);
		// The two tracks (1×1×6) and the hatch (1×0.2×1) are child boxes with kinematic
		// Rigidbodies. Each is moved to its local spot after Box creates it at zero.
		foreach (var (part, at) in new[] { ("Track_L", new Vector3(-2.5f, 0.5f, 0)), ("Track_R", new Vector3(2.5f, 0.5f, 0)), ("Hatch", new Vector3(0, 3.5f, -2)) })
		{
			GameObject p = Box(part, tank.transform, Vector3.zero, part == "Hatch" ? new Vector3(1, 0.2f, 1) : new Vector3(1, 1, 6));
			p.transform.localPosition = at;
			p.AddComponent<Rigidbody>().isKinematic = true;
		}
		return t;
	}

	/// <summary>An allied soldier that waits for its orders.</summary>
	public ArmySoilder Ally(string name, Transform parent, Vector3 position, float yaw)
	{
		GameObject g = Body(name, parent, position, yaw, "Ally", true);
		// Allies share layer 2 with the player.
		g.layer = 2;
		ArmySoilder a = g.AddComponent<ArmySoilder>();
		a.StageManager = StageManager;
		a.Head = Build.Obj("Head", g.transform, 0, 2.4f, 0);
		a.Weapon = Build.Obj("Rifle", g.transform, 0.3f, 1.5f, 0.3f);
		a.ShootingPointer = Build.Obj("ShootingPointer", a.Weapon.transform, 0, 0, 0.4f).transform;
		a.ShootingEffect = effect["Muzzle"];
		a.MainBulletsStore = Build.Obj("MainBulletsStore", a.Weapon.transform);
		a.ExternalBulletsStore = Build.Inactive("ExternalBulletsStore", g.transform);
		a.CrouchControllerHeight = new Vector2(1.4f, 0.7f);
		a.StartingAnimation = "stand";
		a.Health = 100;
		a.Speed = 4;
		a.FireRate = 0.3f;
		a.Damage = 10;
		a.WrongShooting = 0.01f;
		a.BulletsCount = 10;
		a.Sounds = new ArmySoilder.SoilderSounds { Shooting = Build.Sound("AllyShot", 0.3f), Reloading = Build.Sound("AllyReload", 1), Die = Build.Sound("AllyDie", 1) };
		a.Plans = new ArmySoilder.SoilderPlan { StayTime = 1, MovingAnimation = new[] { "run" }, ArrivedAnimation = new[] { "stand_aim" } };
		return a;
	}

	public GameObject Place(string name, Transform parent, Vector3 position) => Build.Obj(name, parent, position.x, position.y, position.z);

	/// <summary>A trigger volume on the Ignore Raycast layer, so that sight lines pass it.</summary>
	public GameObject Trigger(string name, Vector3 position, Vector3 size)
	{
		// Every trigger is parented to World and made a trigger collider.
		GameObject g = Box(name, World, position, size, true);
		g.layer = 2;
		return g;
	}

	/// <summary>An event volume: a flat box lying on the floor at position, under the line of
	/// fire, that a walker still enters.</summary>
	public EventCollider Event(string name, Vector3 position, string function, string command)
	{
		// A volume 6×0.5×2 lifted by 0.25, so at (0, 0, 25) it spans x -3 to 3, y 0 to 0.5 and z
		// 24 to 26.
		EventCollider e = Trigger(name, position + new Vector3(0, 0.25f, 0), new Vector3(6, 0.5f, 2)).AddComponent<EventCollider>();
		e.ReceiverObject = StageManager;
		e.Callfunction = function;
		e.Command = command;
		return e;
	}

	/// <summary>One step's parts: its enemy group (filled by the caller), its wall at z, its flag
	/// and the player's place beyond the wall.</summary>
	public Step NewStep(int number, float z)
	{
		// For z = 20, the wall spans the whole floor width (x -60 to 60) and y 0 to 6. The pole
		// stands at (10, 0, 19) with the flag 4 above it, and the player's place is (0, 1.2, 23).
		Step s = new Step { StepNumber = number };
		s.EnemyGroup = Build.Inactive("EnemyGroup_" + number, World);
		s.BlockWall = Box("Wall_" + number, World, new Vector3(0, 3, z), new Vector3(120, 6, 1));
		s.BlockWall.tag = "Concret";
		GameObject pole = Build.Obj("FlagPole_" + number, World, 10, 0, z - 1);
		s.Flag = Build.Obj("Flag_" + number, pole.transform, 0, 4, 0).AddComponent<MeshRenderer>();
		s.Flag.material.mainTexture = Build.Tex("RedFlag");
		// The 2-second Raise clip calls ChangeFlag at 1.5 s on the pole, where ChangeFlagTexture
		// is attached.
		Build.Animation(pole, Build.Clip("Raise", 2, 1.5f, "ChangeFlag", ""));
		ChangeFlagTexture change = pole.AddComponent<ChangeFlagTexture>();
		change.Flag = s.Flag;
		change.FlagTexture = WhiteFlag;
		s.PlayerPos = Place("PlayerPos_" + number, World, new Vector3(0, 1.2f, z + 3)).transform;
		return s;
	}

	public class Step
	{
		public int StepNumber;
		/// <summary>
		/// SoildersGroup stays null unless the stage sets it, and Fill then leaves the manager's
		/// field at its default.
		/// </summary>
		public GameObject EnemyGroup, SoildersGroup, BlockWall;
		public Renderer Flag;
		public Transform PlayerPos;
		/// <summary>
		/// Empty arrays by default, so a step with no toggled objects still hands Fill non-null
		/// arrays.
		/// </summary>
		public GameObject[] ShowObjects = new GameObject[0], HideObjects = new GameObject[0];
	}

	public class Order
	{
		public int Step;
		public ArmySoilder Soilder;
		public Transform TargetPlace;
		/// <summary>
		/// Defaults to true, and the stages here do not change it.
		/// </summary>
		public bool Attacking = true;
	}

	/// <summary>Adds Stage_N_Manager to the StageManager object and sets its steps, support
	/// orders and shared fields, as the editor would.</summary>
	public T Wire<T>(Step[] steps, params Order[] orders) where T : MonoBehaviour, new()
	{
		// Shared fields are set by name, and Set skips any field T lacks. T must declare a public
		// nested LevelsSteps type, since a null type makes Array.CreateInstance throw.
		T m = StageManager.gameObject.AddComponent<T>();
		Set(m, "FlagTexture", WhiteFlag);
		Set(m, "EnemiesSoilderCount", EnemiesCount);
		Set(m, "FinalStepMusic", Build.Sound("FinalStep", 30));
		Set(m, "GameData", "");
		Type stepType = typeof(T).GetNestedType("LevelsSteps");
		Array levels = Array.CreateInstance(stepType, steps.Length);
		for (int i = 0; i < steps.Length; i++) levels.SetValue(Fill(stepType, steps[i]), i);
		Set(m, "LevelSteps", levels);
		Type teamSteps = typeof(T).GetNestedType("SupportTeamSteps");
		// Managers without a public SupportTeamSteps type return here, and any orders passed in
		// are ignored.
		if (teamSteps == null) return m;
		Type team = typeof(T).GetNestedType("SupportTeam");
		// SortedDictionary gives the support steps in ascending step order whatever order the
		// orders arrive in, while orders within a step keep their given order. Stage 2 yields {1:
		// [Ally_1, Ally_2], 2: [Ally_3]}, which becomes two entries.
		var byStep = new System.Collections.Generic.SortedDictionary<int, System.Collections.Generic.List<Order>>();
		foreach (Order o in orders)
		{
			if (!byStep.ContainsKey(o.Step)) byStep[o.Step] = new System.Collections.Generic.List<Order>();
			byStep[o.Step].Add(o);
		}
		Array all = Array.CreateInstance(teamSteps, byStep.Count);
		int n = 0;
		foreach (var pair in byStep)
		{
			Array soldiers = Array.CreateInstance(team, pair.Value.Count);
			for (int i = 0; i < pair.Value.Count; i++)
				soldiers.SetValue(Fill(team, new { StepNumber = pair.Key, Soilder = pair.Value[i].Soilder.gameObject, pair.Value[i].TargetPlace, pair.Value[i].Attacking }), i);
			all.SetValue(Fill(teamSteps, new { StepNumber = pair.Key, SupportSoilders = soldiers }), n++);
		}
		Set(m, "SupportSoildersSteps", all);
		return m;
	}

	/// <summary>A struct of that type with every field that the source has under the same name.</summary>
	static object Fill(Type type, object source)
	{
		// Creates a default instance, then copies each public instance field from a same-named
		// field or property of the source. Missing or null values leave the default, and a value
		// of the wrong type makes SetValue throw.
		object value = Activator.CreateInstance(type);
		foreach (FieldInfo f in type.GetFields())
		{
			object v = source.GetType().GetField(f.Name)?.GetValue(source) ?? source.GetType().GetProperty(f.Name)?.GetValue(source);
			if (v != null) f.SetValue(value, v);
		}
		return value;
	}

	/// <summary>
	/// Sets the public instance field with that name, and does nothing when no such field exists.
	/// </summary>
	public static void Set(object target, string field, object value) => target.GetType().GetField(field)?.SetValue(target, value);
}
