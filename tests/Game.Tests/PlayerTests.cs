/*
 * Exercises the player in Stage_1 by feeding the host simulated axes, held and tapped keys, mouse
 * buttons and touches, with time advanced by wait commands. The facts then read back position,
 * animation and clip names, HUD text, and the movement and shooting singletons. The Bullets text
 * reads "magazine/stores", so most weapon facts check it after each shot, reload or pickup.
 * Teleport targets either stand on a pickup or face Enemy_1_1 from a known spot. After a load or a
 * switch the facts wait 0.6 seconds before firing.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : GameTest
{
	static PlayerMovemenet Movement => PlayerMovemenet.instance;
	static Camera Camera => Get<Camera>("HeadCamera");
	static string Current => PlayerShooting.instance.CurrentWeapon.name;
	static DaeshSoilder Enemy => Get<DaeshSoilder>("Enemy_1_1");

	/// <summary>
	/// Sounds are spawned as "Sound(Clone)" objects, each with one AudioSource, so a clip counts as
	/// sounding while such an object carrying it exists.
	/// </summary>
	static bool Sounding(string clip) => Host.SceneObjects().Exists(g => g.name == "Sound(Clone)" && g.GetComponent<AudioSource>().clip.name == clip);

	[Fact]
	public void P1_WalkRunJumpAndCrouch()
	{
		LoadStage(1);
		float z = Player.position.z;
		// Vertical 1 for 0.5 seconds covers 1.6 to 1.8 units, about 3.4 units per second. Holding
		// LeftShift raises this to 2.3 to 2.6 units in the same time.
		Run("axis Vertical 1", "wait 0.5");
		Assert.InRange(Player.position.z - z, 1.6f, 1.8f);
		Assert.Equal("walk", Movement.currentAnimation);
		Assert.Equal("Walking", Get<AudioSource>("Player").clip.name);
		Assert.True(Get<AudioSource>("Player").isPlaying);
		// While walking, the weapons holder moves away from its rest offset of (0, -1.2, 0).
		Assert.NotEqual(new Vector3(0, -1.2f, 0), Find("Weapons").transform.localPosition);

		z = Player.position.z;
		Run("hold LeftShift", "wait 0.5");
		Assert.InRange(Player.position.z - z, 2.3f, 2.6f);
		Assert.Equal("run", Movement.currentAnimation);
		Assert.Equal("Running", Get<AudioSource>("Player").clip.name);

		// After 0.3 seconds the player is 0.8 to 1.4 units above the standing height of 1.2. By 1
		// second they are back at 1.2, with the Landing clip set.
		Run("release LeftShift", "axis Vertical 0", "key Space", "wait 0.3");
		Assert.True(Movement.Jumping);
		Assert.InRange(Player.position.y, 2.0f, 2.6f);
		Run("wait 0.7");
		Assert.False(Movement.Jumping);
		Assert.Equal(1.2f, Player.position.y, 2);
		Assert.Equal("Landing", Get<AudioSource>("Player").clip.name);

		// Crouching shrinks both colliders from 2.4 to 2 and lowers the head camera from about 1.2
		// to 1. Releasing restores both without sinking the player.
		Run("hold LeftControl", "wait 0.5");
		Assert.True(Movement.Crouching);
		Assert.Equal(2, Get<CharacterController>("Player").height);
		Assert.Equal(2, Get<CapsuleCollider>("Player").height);
		Assert.Equal(1, Find("HeadCamera").transform.localPosition.y, 1);
		Run("release LeftControl", "wait 0.5");
		Assert.Equal(2.4f, Get<CharacterController>("Player").height);
		Assert.Equal(1.2f, Find("HeadCamera").transform.localPosition.y, 1);
		Assert.Equal(1.2f, Player.position.y, 1);
	}

	[Fact]
	public void P2_AFallOfMoreThanTenUnitsHurtsOnLanding()
	{
		LoadStage(1);
		// Holding jump while walking from this spot lifts the player above 16 units within 14
		// seconds.
		Teleport(-20, 1.2f, -18.5f);
		Run("hold Space", "axis Vertical 1", "wait 14");
		Assert.True(Player.position.y > 16);
		// Single frames run until the player passes z 7 and drops off; the 200-frame cap ends the
		// loop even if that never happens.
		for (int frame = 0; frame < 200 && Player.position.z < 7; frame++) Host.RunFrame();
		// Health is read at the top. During the fall it drops by at most 20, and the full loss of
		// 320 to 360 arrives only on landing.
		int top = PlayerHealth.instance.Health;
		Run("wait 0.8");
		Assert.True(Player.position.y < 10);
		Assert.InRange(PlayerHealth.instance.Health, top - 20, top);
		Run("wait 0.5");
		Assert.InRange(top - PlayerHealth.instance.Health, 320, 360);
	}

	[Fact]
	public void P3_TheMouseTurnsThePlayerAndPitchesTheCamera()
	{
		LoadStage(1);
		// One frame of Mouse X 2 turns the body 10 degrees at sensitivity 5. Mouse Y 1 pitches the
		// camera up 5 degrees, which reads as 355.
		Run("axis Mouse X 2", "axis Mouse Y 1", "wait 0.02");
		Assert.Equal(10, Player.eulerAngles.y, 1);
		Assert.Equal(355, Find("HeadCamera").transform.localEulerAngles.x, 1);
		Assert.True(Find("Character").transform.localPosition.x > 0);
		// Mouse Y -30 would pitch the camera 150 degrees down, but the pitch stops at 60.
		Run("axis Mouse Y -30", "wait 0.02");
		Assert.Equal(60, Find("HeadCamera").transform.localEulerAngles.x, 1);
		// In MouseX-only mode the yaw goes to the head camera's local rotation, reaching 20 after
		// another Mouse X 2.
		MouseLook.instance.axes = MouseLook.RotationAxes.MouseX;
		Run("axis Mouse X 2", "wait 0.02");
		Assert.Equal(20, Find("HeadCamera").transform.localEulerAngles.y, 1);
	}

	[Fact]
	public void P4_DamageTintsTheScreenAndAMedicalPickupHeals()
	{
		LoadStage(1);
		// The medical pickup is still there after visiting it at full health, so it is not taken
		// then.
		Teleport(8, 1.2f, 7);
		Assert.True(Find("MedicalPickup").activeSelf);
		Teleport(0, 1.2f, 0);
		Find("Player").SendMessage("GetDamage", 600);
		// 600 damage leaves 400 health, and the HUD shows it divided by ten as "40".
		Assert.Equal("40", Text("Health"));
		Assert.Equal(0.2f, Get<RawImage>("BloodScreenEffect").color.a);
		Assert.True(Get<Image>("BloodScreen").enabled);
		Assert.True(Get<Animation>("BloodScreen").isPlaying);
		Teleport(8, 1.2f, 7);
		// The pickup raises health from 400 to 700, shown as "70", then removes itself and plays
		// Pickup.
		Assert.Equal(700, PlayerHealth.instance.Health);
		Assert.Equal("70", Text("Health"));
		Assert.Equal(0, Count("MedicalPickup"));
		Assert.True(Sounding("Pickup"));

		// Health is set before the first frame runs Start, and at 100 the blood tint starts at
		// alpha 0. Hits of 600 and of 60 both set the tint to 0.2.
		Host.LoadScene("Stage_1");
		Get<PlayerHealth>("Player").Health = 100;
		Host.RunFrame();
		Assert.Equal(0, Get<RawImage>("BloodScreenEffect").color.a);
		Find("Player").SendMessage("GetDamage", 60);
		Assert.Equal(0.2f, Get<RawImage>("BloodScreenEffect").color.a);
	}

	[Fact]
	public void P5_GunsShootFromTheCamera()
	{
		LoadStage(1);
		Run("wait 0.6");
		Teleport(3, 1.2f, 0);
		// Pitching down 1.268 x 5 = 6.34 degrees puts the camera ray on Enemy_1_1 from (3, 1.2,
		// 0). One machine gun round takes its health from 25 to 15 and the magazine from 30 to 29.
		Run("axis Mouse Y -1.268", "wait 0.02", "key Mouse0");
		Assert.Equal(15, Enemy.Health);
		Assert.Equal("29/4", Text("Bullets"));
		Assert.Equal(1, Count("Effect_Blood(Clone)"));
		Assert.True(Count("Muzzle(Clone)") > 0);
		Assert.True(Sounding("Shoot_MachineGun"));

		// Alpha2 selects the Gun. After pitching back, its round takes the remaining 15 and drops
		// its magazine from 12 to 11.
		Run("key Alpha2", "wait 0.6", "axis Mouse Y 1.268", "wait 0.02", "key Mouse0");
		Assert.Equal("Gun", Current);
		Assert.Equal(0, Enemy.Health);
		Assert.Equal("11/3", Text("Bullets"));

		// This spot holds the sniper pickup, which equips the sniper at "5/2". Pitching 50 degrees
		// down sends the shot into the ground, where it spawns one dirt effect.
		Teleport(-8, 1.2f, 4);
		Run("wait 0.6", "axis Mouse Y -10", "wait 0.02", "key Mouse0");
		Assert.Equal("Sniper", Current);
		Assert.Equal("4/2", Text("Bullets"));
		Assert.Equal(1, Count("Effect_Dirt(Clone)"));
		// With both the magazine and the stores empty, firing plays NoBullets and does not start a
		// reload.
		Weapon(2).currentBullets = 0;
		Weapon(2).ShootingOptions.BulletsStores = 0;
		Run("wait 0.02", "key Mouse0");
		Assert.True(Sounding("NoBullets"));
		Assert.False(PlayerShooting.instance.Reloading);
	}

	[Fact]
	public void P6_ReloadTakesAStoreAndRefillsTheMagazine()
	{
		LoadStage(1);
		// A reload takes one store, so the text reads "30/3" after 1.1 seconds with the PutStore
		// sound. Reloading stays true until about 2 seconds.
		Run("wait 0.6", "key Mouse0", "key R");
		Assert.True(PlayerShooting.instance.Reloading);
		Run("wait 1.1");
		Assert.Equal("30/3", Text("Bullets"));
		Assert.True(Sounding("PutStore"));
		Run("wait 1");
		Assert.False(PlayerShooting.instance.Reloading);

		// An empty magazine makes the fire button itself play NoBullets and reload, which drops
		// the stores from 3 to 2.
		Weapon(0).currentBullets = 0;
		Run("key Mouse0");
		Assert.True(PlayerShooting.instance.Reloading);
		Assert.True(Sounding("NoBullets"));
		Run("wait 2");
		Assert.Equal("30/2", Text("Bullets"));
	}

	[Fact]
	public void P7_TheRightButtonZooms()
	{
		LoadStage(1);
		// Holding Mouse1 narrows the field of view from 60 to about 40 over 0.5 seconds and drops
		// X sensitivity from 5 to 1. Releasing eases both back.
		Run("wait 0.6", "hold Mouse1", "wait 0.5");
		Assert.True(PlayerShooting.instance.Zooming);
		Assert.InRange(Camera.fieldOfView, 39, 41);
		Assert.Equal(1, MouseLook.instance.sensitivityX);
		Run("release Mouse1", "wait 0.5");
		Assert.False(PlayerShooting.instance.Zooming);
		Assert.InRange(Camera.fieldOfView, 60, 61.5f);
		Assert.Equal(5, MouseLook.instance.sensitivityX);

		Teleport(-8, 1.2f, 4);
		// The sniper zooms at once to a field of view of 15. It shows the 1280-wide scope and
		// hides the crosshair and the weapon model, and release restores all of these within one
		// 0.02-second frame.
		Run("wait 0.6", "hold Mouse1", "wait 0.1");
		Assert.True(Find("SniperScope").activeSelf);
		Assert.False(Find("Pointer").activeSelf);
		Assert.Equal(15, Camera.fieldOfView);
		Assert.Equal(1280, Get<GUITexture>("SniperScope").pixelInset.width);
		Renderer model = Weapon(2).transform.GetChild(0).GetComponent<Renderer>();
		Assert.False(model.enabled);
		Run("release Mouse1", "wait 0.02");
		Assert.False(Find("SniperScope").activeSelf);
		Assert.Equal(60, Camera.fieldOfView);
		Assert.True(model.enabled);
	}

	[Fact]
	public void P8_TheKnifeHurtsOnlyWithinReach()
	{
		LoadStage(1);
		// The knife has no ammo, so its Bullets text is empty.
		Run("key Alpha6", "wait 0.6");
		Assert.Equal("knife", Current);
		Assert.Equal("", Text("Bullets"));
		Teleport(3, 1.2f, 0);
		// From (3, 0) the enemy is out of the knife's reach and keeps all 25 health. From (3, 9.5)
		// one stab takes all 25.
		Run("key Mouse0", "wait 0.7");
		Assert.Equal(25, Enemy.Health);
		Teleport(3, 1.2f, 9.5f);
		Run("key Mouse0", "wait 0.5");
		Assert.Equal(0, Enemy.Health);
	}

	[Fact]
	public void P9_AGrenadeExplodesThreeSecondsLater()
	{
		LoadStage(1);
		// The grenade pickup here adds slot 4 to the allowed list but leaves the machine gun
		// equipped.
		Teleport(-8, 1.2f, 10);
		Assert.Contains(4, PlayerShooting.instance.WeaponAllowToUse);
		Assert.Equal("MachineGun", Current);
		Teleport(3, 1.2f, 5);
		Run("key Alpha5", "wait 0.6");
		Assert.Equal("1/2", Text("Bullets"));
		// The throw drops the stores from 2 to 1, and within 0.9 seconds the player is back on the
		// machine gun.
		Run("key Mouse0", "wait 0.4");
		Assert.Equal(1, Count("Grenade(Clone)"));
		Assert.Equal("1/1", Text("Bullets"));
		Run("wait 0.5");
		Assert.Equal("MachineGun", Current);
		// The grenade still exists 2.8 seconds after the throw and has exploded by 3.5 seconds,
		// killing the enemy.
		Run("wait 1.9");
		Assert.Equal(1, Count("Grenade(Clone)"));
		Assert.Equal(25, Enemy.Health);
		Run("wait 0.7");
		Assert.Equal(0, Count("Grenade(Clone)"));
		Assert.Equal(1, Count("Explosion(Clone)"));
		Assert.True(Enemy.Health <= 0);
	}

	[Fact]
	public void P10_TheRPGMissileSplashesOnImpact()
	{
		LoadStage(1);
		// Stepping here picks up and equips the RPG at "1/3".
		Teleport(-8, 1.2f, 7);
		Assert.Equal("RPG", Current);
		Assert.Equal("1/3", Text("Bullets"));
		Teleport(3, 1.2f, 0);
		Run("wait 0.6", "key Mouse0");
		Assert.Equal(1, Count("RPG_Missile(Clone)"));
		// While the fired missile flies, the missile model on the launcher is hidden.
		Assert.False(Find("Missile").activeSelf);
		Run("wait 0.3");
		Assert.Equal(0, Count("RPG_Missile(Clone)"));
		Assert.Equal(1, Count("Explosion(Clone)"));
		Assert.True(Enemy.Health <= 0);
		// After impact the launcher reloads, using a store, so the text reads "1/2".
		Assert.True(PlayerShooting.instance.Reloading);
		Run("wait 2");
		Assert.Equal("1/2", Text("Bullets"));
	}

	[Fact]
	public void P11_SwitchingGoesOnlyToAllowedWeapons()
	{
		LoadStage(1);
		// Scrolling cycles only through the allowed slots, MachineGun, Gun and knife, and wraps in
		// both directions.
		Run("wait 0.6", "axis Mouse ScrollWheel 1", "wait 0.02");
		Assert.Equal("Gun", Current);
		Assert.True(Find("Gun").activeSelf);
		Assert.False(Find("MachineGun").activeSelf);
		Run("axis Mouse ScrollWheel 1", "wait 0.02");
		Assert.Equal("knife", Current);
		Run("axis Mouse ScrollWheel 1", "wait 0.02");
		Assert.Equal("MachineGun", Current);
		Run("axis Mouse ScrollWheel -1", "wait 0.02");
		Assert.Equal("knife", Current);
		// Alpha3 picks a slot that is not allowed, so it is ignored.
		Run("key Alpha3");
		Assert.Equal("knife", Current);
		Run("key Alpha2");
		Assert.Equal("Gun", Current);
		Assert.Equal("Icon_Gun", Get<RawImage>("WeaponIcon").texture.name);
		// During a reload Alpha1 is ignored, and scrolling works again once the reload ends.
		Run("wait 0.6", "key Mouse0", "wait 0.02", "key R", "key Alpha1");
		Assert.Equal("Gun", Current);
		Run("wait 2.5", "axis Mouse ScrollWheel 1", "wait 0.02");
		Assert.Equal("knife", Current);
	}

	[Fact]
	public void P12_PickupsUnlockWeaponsAndAddAmmo()
	{
		LoadStage(1);
		Run("wait 0.6");
		Teleport(8, 1.2f, 4);
		// The ammo pickup changes the machine gun display from "30/4" to "40/6" and vanishes.
		Assert.Equal("40/6", Text("Bullets"));
		Assert.Equal(0, Count("AmmoPickup"));
		Teleport(-8, 1.2f, 4);
		Assert.Equal("Sniper", Current);
		Assert.Equal("5/2", Text("Bullets"));
		Teleport(-8, 1.2f, 10);
		// Pickups append their slots in the order taken, and a new pickup does not replace the
		// sniper as current weapon.
		Assert.Equal(new[] { 0, 1, 5, 2, 4 }, PlayerShooting.instance.WeaponAllowToUse);
		Assert.Equal("Sniper", Current);
		// Adding a store to slot 3 leaves the display unchanged, because it shows only the current
		// sniper's counts.
		PlayerShooting.instance.IncreaseBulletsCount(3, 1, 0);
		Assert.Equal(4, Weapon(3).ShootingOptions.BulletsStores);
		Assert.Equal("5/2", Text("Bullets"));
	}

	[Fact]
	public void P13_TouchJoystickAndButtons()
	{
		// Registering the scenes with true sets them up with touch controls, which turns on the
		// joystick.
		Scenes.Register(true);
		LoadStage(1);
		Run("wait 0.6");
		Assert.True(Movement.ActiveJoystickControl);
		float z = Player.position.z;
		// A touch that begins at (213, 213) and drags to (213, 300) walks the player forward. Once
		// it ends, movement stops.
		Run("touch 213 213 Began", "wait 0.02", "touch 213 300 Moved", "wait 0.02", "touch 213 300 Stationary", "wait 0.02", "touch 213 300 Stationary", "wait 0.02");
		Assert.True(Player.position.z - z > 0.1f);
		Run("touch 213 300 Ended", "wait 0.1");
		z = Player.position.z;
		Run("wait 0.2");
		Assert.Equal(z, Player.position.z, 3);

		// Each on-screen button fires on a Began touch at its position: jump, crouch toggle, run,
		// fire, reload, zoom toggle, then next and previous weapon.
		Run("touch 1168 476 Began", "wait 0.1");
		Assert.True(Movement.Jumping);
		Run("touch 1168 476 Ended", "wait 1");
		Run("touch 976 116 Began", "wait 0.02", "touch 976 116 Ended", "wait 0.5");
		Assert.True(Movement.Crouching);
		Run("touch 976 116 Began", "wait 0.02", "touch 976 116 Ended", "wait 0.5");
		Assert.False(Movement.Crouching);
		Run("touch 784 116 Began", "wait 0.02", "touch 784 116 Ended", "wait 0.02");
		Assert.True(Movement.Running);

		Run("touch 1168 296 Began", "wait 0.02");
		Assert.Equal("29/4", Text("Bullets"));
		Run("touch 1168 296 Ended", "wait 0.02");
		Run("touch 1168 116 Began", "wait 0.02", "touch 1168 116 Ended", "wait 0.02");
		Assert.True(PlayerShooting.instance.Reloading);
		Run("wait 2.2", "touch 976 296 Began", "wait 0.02", "touch 976 296 Ended", "wait 0.3");
		Assert.True(PlayerShooting.instance.Zooming);
		Run("touch 976 296 Began", "wait 0.02", "touch 976 296 Ended", "wait 0.5");
		Assert.False(PlayerShooting.instance.Zooming);

		Run("touch 976 476 Began", "wait 0.02", "touch 976 476 Ended", "wait 0.6");
		Assert.Equal("Gun", Current);
		Run("touch 784 476 Began", "wait 0.02", "touch 784 476 Ended", "wait 0.6");
		Assert.Equal("MachineGun", Current);
		// From the knife, the previous-weapon button goes back to the Gun, following the allowed
		// order.
		Run("key Alpha6", "wait 0.6", "touch 784 476 Began", "wait 0.02", "touch 784 476 Ended", "wait 0.6");
		Assert.Equal("Gun", Current);
	}
}
