/*
 * Plays the game's stages through the GameTest helpers and checks the behaviour of enemy and
 * allied soldiers, minigun posts, the truck gun, the tank, bullets, mines, scheduled sounds and
 * scene effects. Each test loads a stage, sometimes pauses soldiers by setting Stop, advances time
 * with "wait" commands, and then asserts on component fields, counts of spawned clones and
 * on-screen text. Shot spawns a projectile directly. SaveStep writes a save entry before LoadStage
 * so that the stage starts at a later step.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
	/// <summary>
	/// Loads the prefab from the Weapons resource folder and orients it along its velocity. The
	/// prefab must carry Bullet and Rigidbody components, or the assignments below throw.
	/// </summary>
	static Transform Shot(string prefab, Vector3 from, Vector3 velocity, string shooter, int damage)
	{
		Transform b = Object.Instantiate(Resources.Load<Transform>("Weapons/" + prefab), from, Quaternion.LookRotation(velocity));
		b.GetComponent<Bullet>().shootername = shooter;
		b.GetComponent<Bullet>().damage = damage;
		b.GetComponent<Rigidbody>().velocity = velocity;
		return b;
	}

	/// <summary>
	/// Builds seven pipe-joined slots plus a trailing pipe, and fills only slot stage - 1. For
	/// example, SaveStep(5, 2) fills index 4 and leaves the rest empty. A stage outside 1 to 7
	/// throws IndexOutOfRangeException.
	/// </summary>
	static void SaveStep(int stage, int step)
	{
		string[] entries = { "", "", "", "", "", "", "" };
		entries[stage - 1] = step + ";1;0^4^30/1^3^12/5^0^1/";
		PlayerPrefs.SetString(MainMenuManager.saveGameName, string.Join("|", entries) + "|");
	}

	[Fact]
	public void W1_EnemySoldierPatrolsShootsReloadsAndDies()
	{
		LoadStage(1);
		DaeshSoilder post = Get<DaeshSoilder>("Enemy_1_1"), patrol = Get<DaeshSoilder>("Enemy_1_2");
		Assert.Contains(patrol.PlaceTarget.name, new[] { "PatrolPoint_A", "PatrolPoint_B" });
		Run("wait 2.2");
		Assert.False(patrol.StartMoving);
		Assert.True(Vector3.Distance(patrol.PlaceTarget.position, patrol.transform.position) < 0.7f);
		// A precision of 0 rounds the remainder to an integer, so the post must have turned away
		// from facing 0 or 180 degrees.
		Assert.NotEqual(0, post.transform.eulerAngles.y % 180, 0);
		Assert.True(post.BulletsCount < 20);
		Assert.True(Count("Bullet(Clone)") > 0);
		Assert.True(PlayerHealth.instance.Health < 1000);

		// Emptying the magazine forces the reload path, which the next assertions time: it starts
		// within 0.6 s and the magazine is refilled to 20 by 1.9 s.
		post.BulletsCount = 0;
		Run("wait 0.6");
		Assert.Equal("reload", post.currentAnimation);
		Assert.True(post.ExternalBulletsStore.activeSelf);
		Run("wait 1.3");
		Assert.Equal(20, post.BulletsCount);
		Assert.False(post.StartReloading);
		Run("wait 2");
		Assert.True(post.BulletsCount < 20);

		Find("Head").SendMessage("GetDamage", 2);
		Assert.Equal(23, Find("Head").transform.parent.GetComponent<DaeshSoilder>().Health);
		post.SendMessage("GetDamage", 30);
		Assert.Equal("die_ff", post.currentAnimation);
		Assert.False(post.GetComponent<CapsuleCollider>().enabled);
		Assert.Equal("1 / 2", Text("EnemiesCount"));
		Run("wait 6.1");
		// Unity's overloaded == reports destroyed objects as null, so this checks the corpse was
		// removed.
		Assert.True(post == null);
	}

	[Fact]
	public void W2_MinigunPostFiresBurstsUntilBlockedAndStopsWithItsGunner()
	{
		Host.LoadScene("Stage_6");
		// This is set before the first frame runs, so the gunner starts out crouched.
		Get<DaeshSoilder>("Gunner").StartingAnimation = "crouch_aim";
		Host.RunFrame();
		Assert.True(Get<DaeshSoilder>("Gunner").Crouch);
		// Pausing the other soldier keeps its bullets out of the counts that follow.
		Get<DaeshSoilder>("Enemy_1_2").Stop = true;
		Minigun_Soilder gun = Get<Minigun_Soilder>("MinigunPost_1");
		Run("wait 0.8");
		Assert.Equal(0, Count("Bullet(Clone)"));
		Run("wait 0.5");
		Assert.True(Get<AudioSource>("MinigunPost_1").isPlaying);
		Assert.Equal("MinigunLoop", Get<AudioSource>("MinigunPost_1").clip.name);
		Assert.True(Count("Bullet(Clone)") > 0);

		// A wall at z = 8 blocks the line of fire. The gun must then switch to its end clip, and
		// all of its bullets must be gone within 2.5 s.
		StageScene.Box("Cover", null, new Vector3(0, 1, 8), new Vector3(4, 4, 1));
		Run("wait 0.5");
		Assert.Equal("MinigunEnd", Get<AudioSource>("MinigunPost_1").clip.name);
		int bullets = Count("Bullet(Clone)");
		Run("wait 2.5");
		Assert.Equal(0, Count("Bullet(Clone)"));

		// The gunner gets a CharacterController so the test can check that its death disables it.
		CharacterController gunner = Find("Gunner").AddComponent<CharacterController>();
		Find("Gunner").SendMessage("GetDamage", 100);
		Assert.False(gunner.enabled);
		Assert.True(gun.Stop);
		Assert.True(Find("Minigun").GetComponent<MeshCollider>().enabled);
		Assert.Equal("1 / 2", Text("EnemiesCount"));

		LoadStage(6);
		Get<DaeshSoilder>("Enemy_1_2").Stop = true;
		Run("wait 1.3");
		Assert.Equal("MinigunLoop", Get<AudioSource>("MinigunPost_1").clip.name);
		Find("Player").SendMessage("GetDamage", 5000);
		Run("wait 0.1");
		Assert.Equal("MinigunEnd", Get<AudioSource>("MinigunPost_1").clip.name);
		Assert.True(Get<AudioSource>("MinigunPost_1").isPlaying);
	}

	[Fact]
	public void W3_TruckMinigunFiresWithinItsDistance()
	{
		// The save is written first, so stage 5 loads at step 2.
		SaveStep(5, 2);
		LoadStage(5);
		Get<DaeshSoilder>("Enemy_2_2").Stop = true;
		// At z = -5 the player is out of the truck's range. At z = 23 it is within range.
		Teleport(0, 1.2f, -5);
		Run("wait 3");
		Assert.Equal(0, Count("Bullet(Clone)"));
		Teleport(0, 1.2f, 23);
		Run("wait 1.5");
		Assert.True(Count("Bullet(Clone)") > 0);
		Assert.Equal("MinigunLoop", Get<AudioSource>("Truck").clip.name);
		Find("Player").SendMessage("GetDamage", 5000);
		Run("wait 0.7");
		Assert.Equal("MinigunEnd", Get<AudioSource>("Truck").clip.name);
		Assert.False(Get<AudioSource>("Truck").isPlaying);
		Get<DaeshSoilder>("Gunner").SendMessage("GetDamage", 100);
		Assert.True(Get<TruckWithMinigun>("Truck").Stop);
	}

	[Fact]
	public void W4_TankFiresMissilesAndBreaksUnderHeavyHits()
	{
		SaveStep(4, 2);
		LoadStage(4);
		TankManager tank = Get<TankManager>("Tank");
		// The missile must not appear by 1.9 s but must be spawned by 2.1 s.
		Run("wait 1.9");
		Assert.Equal(0, Count("Tank_Missile(Clone)"));
		Run("wait 0.2");
		Assert.Equal(1, Count("Tank_Missile(Clone)"));
		Run("wait 0.5");
		Assert.True(PlayerHealth.instance.Health < 1000);
		Assert.Equal(1, Count("Explosion(Clone)"));

		tank.SendMessage("GetDamage", 150);
		Assert.Equal(600, tank.Health);
		tank.SendMessage("GetDamage", 300);
		tank.SendMessage("GetDamage", 300);
		Assert.Equal(300, tank.Health);
		Run("wait 1.1");
		// The hatch height is recorded before the final hit. Once the hit makes the hatch
		// non-kinematic, it must drop within 0.3 s.
		float hatch = Find("Hatch").transform.position.y;
		tank.SendMessage("GetDamage", 300);
		Assert.True(tank.Stop);
		Assert.Equal("1 / 2", Text("EnemiesCount"));
		Assert.False(Find("TankWall").activeSelf);
		Assert.False(Get<Rigidbody>("Hatch").isKinematic);
		Run("wait 0.3");
		Assert.True(Find("Hatch").transform.position.y < hatch);
	}

	[Fact]
	public void W5_AlliedSoldierWalksItsPathShootsReloadsAndDies()
	{
		LoadStage(2);
		ArmySoilder ally = Get<ArmySoilder>("Ally_1"), chained = Get<ArmySoilder>("Ally_2");
		Assert.True(ally.StartMoving);
		// With one round left, the ally empties its magazine and starts reloading within 3.5 s.
		// The reload refills it to 10.
		ally.BulletsCount = 1;
		Run("wait 3.5");
		Assert.True(ally.StartReloading);
		Run("wait 2.2");
		Assert.Equal(10, ally.BulletsCount);
		Assert.False(ally.StartReloading);
		Assert.False(ally.StartMoving);
		Assert.True(Vector3.Distance(Find("Place_1_1").transform.position, ally.transform.position) < 0.75f);
		Assert.Equal("Place_1_2b", chained.PlaceTarget.name);
		Assert.True(ally.StartShooting);
		Assert.True(Get<DaeshSoilder>("Enemy_1_1").Health < 25);
		// After its target is killed, the ally must pick the minigun post as its next target
		// within 0.1 s.
		Kill("Enemy_1_1");
		Run("wait 0.1");
		Assert.Equal("MinigunPost_1", ally.EnemyTarget.name);
		ally.SendMessage("GetDamage", 200);
		Assert.Equal(0, ally.Health);
		Assert.False(ally.GetComponent<CharacterController>().enabled);
		Run("wait 10.1");
		Assert.True(ally == null);
	}

	[Fact]
	public void W6_BulletsHitTheOtherSidePassHullsAndMinesExplode()
	{
		LoadStage(1);
		DaeshSoilder enemy = Get<DaeshSoilder>("Enemy_1_1");
		enemy.Stop = true;
		Get<DaeshSoilder>("Enemy_1_2").Stop = true;
		// A bullet fired by the "Enemy" side at 40 units/s must leave the soldier at 25 health. It
		// must hit concrete and leave one effect facing +z within 1 degree.
		Transform own = Shot("Bullet", new Vector3(3, 1.1f, 10), new Vector3(0, 0, 40), "Enemy", 10);
		Run("wait 0.1");
		Assert.Equal(25, enemy.Health);
		Assert.True(own != null);
		Run("wait 0.2");
		Assert.True(own == null);
		Assert.Equal(1, Count("Effect_Concrete(Clone)"));
		Assert.Equal(0, Vector3.Angle(Vector3.forward, Find("Effect_Concrete(Clone)").transform.forward), 1);

		// At 40 units/s for 0.2 s, this bullet would travel about 8 units, from z = 10 to about
		// 18. It must pass through the hull, so its z must exceed 16.
		Transform hull = Shot("Bullet", new Vector3(14, 1, 10), new Vector3(0, 0, 40), "Enemy", 10);
		Run("wait 0.2");
		Assert.True(hull != null);
		Assert.True(hull.position.z > 16);

		Shot("Bullet", new Vector3(0, 1.2f, -3), new Vector3(0, 0, 40), "Enemy", 10);
		Run("wait 0.1");
		// One 10-damage hit takes the player from 1000 to 990.
		Assert.Equal(990, PlayerHealth.instance.Health);

		Shot("Tank_Missile", new Vector3(3, 1.1f, 5), new Vector3(0, 0, 40), "Metal", 10);
		Run("wait 0.2");
		Assert.Equal(1, Count("Explosion(Clone)"));
		Assert.True(enemy.Health < 25);

		// Teleporting onto the mine kills the player, removes the mine and adds a second
		// explosion.
		Teleport(8, 1.2f, 12);
		Assert.Equal(0, PlayerHealth.instance.Health);
		Assert.Equal(0, Count("Mine"));
		Assert.Equal(2, Count("Explosion(Clone)"));
	}

	[Fact]
	public void W7_SoundObjectsStartAfterTheirDelayAndVanishWhenDone()
	{
		LoadStage(1);
		// Returns the first spawned sound object playing the named clip, or null if there is none.
		AudioSource Sound(string clip) => Host.SceneObjects().Where(g => g.name == "Sound(Clone)").Select(g => g.GetComponent<AudioSource>()).FirstOrDefault(a => a.clip.name == clip);
		Run("wait 0.5");
		Assert.False(Sound("Horn").isPlaying);
		Assert.True(Sound("Wind").isPlaying);
		Assert.True(Sound("Wind").loop);
		Run("wait 0.6");
		Assert.True(Sound("Horn").isPlaying);
		Run("wait 1");
		Assert.Null(Sound("Horn"));
		Assert.Null(Sound("Birds"));
		Run("wait 2");
		Assert.NotNull(Sound("Birds"));
		Assert.InRange(Sound("Birds").volume, 0.1f, 1);
		Run("wait 20");
		Assert.True(Sound("Wind").isPlaying);
		Assert.Equal(1, Get<BackgroundSoundManager>("BackgroundSoundManager").Sounds[2].MaxValume);

		LoadStage(1);
		BackgroundSoundManager background = Get<BackgroundSoundManager>("BackgroundSoundManager");
		float due = background.Sounds[3].PlayAtTime;
		Assert.InRange(due - Time.time, 1.9f, 6);
		// Invariant culture keeps the decimal point as '.' in the wait command. The first wait
		// stops 0.05 s before the scheduled time. The second is measured from the new Time.time,
		// so it lasts about 0.1 s.
		Run("wait " + (due - Time.time - 0.05f).ToString(System.Globalization.CultureInfo.InvariantCulture));
		Assert.Null(Sound("Gunfire"));
		Run("wait " + (due - Time.time + 0.05f).ToString(System.Globalization.CultureInfo.InvariantCulture));
		Assert.NotNull(Sound("Gunfire"));
		// After the sound plays, it must be rescheduled between 2 and 6.1 s later.
		Assert.InRange(background.Sounds[3].PlayAtTime - due, 2, 6.1f);
	}

	[Fact]
	public void W8_EventsHidersFlagSeaAndFPSLabel()
	{
		LoadStage(1);
		Assert.False(Get<Renderer>("SpawnMarker").enabled);
		Teleport(0, 1.2f, 6);
		Assert.False(Find("HintArrow").activeSelf);
		Get<Animation>("FlagPole_3").Play();
		Run("wait 1.6");
		Assert.Equal("WhiteFlag", Get<Renderer>("Flag_3").material.mainTexture.name);
		// Only the second Sea material scrolls. The first must keep a zero offset.
		Assert.True(Get<Renderer>("Sea").materials[1].mainTextureOffset.y > 0.01f);
		Assert.Equal(0, Get<Renderer>("Sea").materials[0].mainTextureOffset.y);
		Assert.Contains(Host.Labels, l => l.EndsWith(" fps)"));

		LoadStage(3);
		// Entering the area at z = 25 must clear the player's StopShooting flag.
		PlayerShooting.instance.StopShooting = true;
		Teleport(0, 1.2f, 25);
		Assert.False(PlayerShooting.instance.StopShooting);
	}
}
