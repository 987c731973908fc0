// The example's stage scenes, part two: what each of Stage_1 .. Stage_7 holds beyond the shared
// part (steps, enemy groups, allies and their orders, pickups, triggers).
using UnityEngine;

public static class StageContent
{
	/// <summary>
	/// Builds three steps, places their enemies, adds pickups and props, and calls Wire last so the
	/// manager receives steps whose parts already exist.
	/// </summary>
	public static void Stage1(bool touch)
	{
		StageScene s = new StageScene(1, touch);
		// NewStep puts each step's wall at the given z and the player's place 3 beyond it. Step
		// one's enemies stand before the wall at 20, and step two's (z 32 to 34) stand between the
		// walls at 20 and 40.
		StageScene.Step one = s.NewStep(1, 20), two = s.NewStep(2, 40), three = s.NewStep(3, 60);
		// The patrol points A and B sit at local x ±2, so they are at world (-6, 0, 14) and (-2,
		// 0, 14). Enemy_1_2 starts at the parent's spot and is passed the parent as its patrol.
		Transform patrol = s.Place("PatrolPoints_1", s.World, new Vector3(-4, 0, 14)).transform;
		s.Place("PatrolPoint_A", patrol, new Vector3(-2, 0, 0));
		s.Place("PatrolPoint_B", patrol, new Vector3(2, 0, 0));
		s.Soldier("Enemy_1_1", one.EnemyGroup.transform, new Vector3(3, 0, 12), 180);
		s.Soldier("Enemy_1_2", one.EnemyGroup.transform, new Vector3(-4, 0, 14), 180, patrol);
		s.Soldier("Enemy_2_1", two.EnemyGroup.transform, new Vector3(0, 0, 32), 180);
		s.Soldier("Enemy_2_2", two.EnemyGroup.transform, new Vector3(5, 0, 34), 180);
		s.Soldier("Enemy_3_1", three.EnemyGroup.transform, new Vector3(0, 0, 54), 180);

		// Weapon pickups run along x = -8 and the ammo and medical pickups along x = 8, at z 4, 7
		// and 10.
		Pickup<GetWeapon>(s, "SniperPickup", -8, 4).WeaponNumber = 2;
		Pickup<GetWeapon>(s, "RPGPickup", -8, 7).WeaponNumber = 3;
		GetWeapon grenades = Pickup<GetWeapon>(s, "GrenadePickup", -8, 10);
		grenades.WeaponNumber = 4;
		// The grenade pickup keeps SwitchToThisWeapon false, while the sniper and RPG pickups keep
		// their default.
		grenades.SwitchToThisWeapon = false;
		GetBullets ammo = Pickup<GetBullets>(s, "AmmoPickup", 8, 4);
		ammo.StoresCount = 2;
		ammo.BulleltsCount = 10;
		ammo.Sound = Build.Sound("Pickup", 0.3f);
		GetMedical medical = Pickup<GetMedical>(s, "MedicalPickup", 8, 7);
		medical.Health = 300;
		medical.Sound = Build.Sound("Pickup", 0.3f);
		// The mine takes its Explosion from the resource at "Weapons/RPG_Missile". That is the
		// path Projectile registers through Build.Prefab in the StageScene constructor, which has
		// already run at this point.
		s.Trigger("Mine", new Vector3(8, 0.1f, 12), new Vector3(1, 0.2f, 1)).AddComponent<Mine>().Explosion = Resources.Load<Transform>("Weapons/RPG_Missile").GetComponent<Bullet>().Explosion;
		s.Trigger("HintArrow", new Vector3(0, 1, 6), new Vector3(2, 2, 1)).AddComponent<HideWhenColliderWithPlayer>();
		// The marker sits 0.01 above the floor's top at y 0.
		GameObject marker = Build.Obj("SpawnMarker", s.World, 0, 0.01f, 0);
		marker.AddComponent<MeshRenderer>();
		marker.AddComponent<HideWhenGameStart>();
		GameObject sea = Build.Obj("Sea", s.World, 0, -2, 150);
		// The sea has two materials, Sand then Water. MaterialIndex 1 selects the second one.
		sea.AddComponent<MeshRenderer>().materials = new[] { new Material { mainTexture = Build.Tex("Sand") }, new Material { mainTexture = Build.Tex("Water") } };
		sea.AddComponent<Sea_animation>().MaterialIndex = 1;
		// The tower is centred at y 7.5 with height 15, so it spans y 0 to 15 and z 3 to 7. Step k
		// of the boxes that follow is centred at y 0.375k with height 0.75k, so its top is at
		// 0.75k. Step 20 tops out at 15 and sits at z 2.5, against the tower's face at z 3.
		StageScene.Box("Tower", s.World, new Vector3(-20, 7.5f, 5), new Vector3(4, 15, 4)).tag = "Concret";
		// Steps up to the tower's top from its north side, each 0.75 higher: a jump clears them.
		for (int k = 1; k <= 20; k++) StageScene.Box("TowerStep_" + k, s.World, new Vector3(-20, 0.375f * k, k - 17.5f), new Vector3(4, 0.75f * k, 1)).tag = "Concret";
		StageScene.Box("hull", s.World, new Vector3(14, 1, 14), new Vector3(3, 2, 4)).tag = "Metal";
		s.Wire<Stage_1_Manager>(new[] { one, two, three });
	}

	/// <summary>
	/// Makes a unit trigger cube centred at y 0.5, so it rests on the floor, and returns the new T
	/// component.
	/// </summary>
	static T Pickup<T>(StageScene s, string name, float x, float z) where T : Component, new() =>
		s.Trigger(name, new Vector3(x, 0.5f, z), new Vector3(1, 1, 1)).AddComponent<T>();

	public static void Stage2(bool touch)
	{
		StageScene s = new StageScene(2, touch);
		StageScene.Step one = s.NewStep(1, 20), two = s.NewStep(2, 40);
		// Each step's support group starts inactive, and its allies are placed inside it.
		one.SoildersGroup = Build.Inactive("SupportGroup_1", s.World);
		ArmySoilder a1 = s.Ally("Ally_1", one.SoildersGroup.transform, new Vector3(-2, 0, -2), 0);
		ArmySoilder a2 = s.Ally("Ally_2", one.SoildersGroup.transform, new Vector3(2, 0, -2), 0);
		Transform p1 = s.Place("Place_1_1", s.World, new Vector3(-3, 0, 8)).transform;
		Transform p2 = s.Place("Place_1_2", s.World, new Vector3(3, 0, 6)).transform;
		// A child of Place_1_2 at local (0, 0, 2), which puts it at world (3, 0, 8).
		s.Place("Place_1_2b", p2, new Vector3(0, 0, 2));
		s.Soldier("Enemy_1_1", one.EnemyGroup.transform, new Vector3(0, 0, 15), 180);
		s.MinigunPost("MinigunPost_1", one.EnemyGroup.transform, new Vector3(6, 0, 16), 180);
		// Crates_1 starts inactive and goes into step one's ShowObjects. Barrier_1 starts active
		// and goes into HideObjects. Step two keeps the empty defaults.
		GameObject crates = StageScene.Box("Crates_1", s.World, new Vector3(-10, 0.5f, 10), new Vector3(1, 1, 1));
		crates.SetActive(false);
		one.ShowObjects = new[] { crates };
		one.HideObjects = new[] { StageScene.Box("Barrier_1", s.World, new Vector3(10, 0.5f, 10), new Vector3(1, 1, 1)) };

		two.SoildersGroup = Build.Inactive("SupportGroup_2", s.World);
		ArmySoilder a3 = s.Ally("Ally_3", two.SoildersGroup.transform, new Vector3(0, 0, 24), 0);
		Transform p3 = s.Place("Place_2_1", s.World, new Vector3(-3, 0, 30)).transform;
		s.Soldier("Enemy_2_1", two.EnemyGroup.transform, new Vector3(0, 0, 35), 180);
		// Wire groups the orders by Step: step 1 gets Ally_1 and Ally_2, and step 2 gets Ally_3.
		s.Wire<Stage_2_Manager>(new[] { one, two },
			new StageScene.Order { Step = 1, Soilder = a1, TargetPlace = p1 }, new StageScene.Order { Step = 1, Soilder = a2, TargetPlace = p2 },
			new StageScene.Order { Step = 2, Soilder = a3, TargetPlace = p3 });
	}

	public static void Stage3(bool touch)
	{
		StageScene s = new StageScene(3, touch);
		StageScene.Step one = s.NewStep(1, 20), two = s.NewStep(2, 40);
		s.Soldier("Enemy_1_1", one.EnemyGroup.transform, new Vector3(0, 0, 14), 180);
		s.Soldier("Enemy_2_1", two.EnemyGroup.transform, new Vector3(4, 0, 34), 180);
		// The escort is placed directly under World rather than in an inactive group, so it is
		// active from the start.
		ArmySoilder escort = s.Ally("EscortSoldier", s.World, new Vector3(-3, 0, -2), 0);
		Transform place = s.Place("EscortPlace", s.World, new Vector3(-8, 0, 36)).transform;
		// Each Event volume names a function that is looked up on the StageManager object, with
		// the given command string.
		s.Event("NewPointTrigger", new Vector3(0, 0, 25), "ReachedToNewPoint", "activesupportteam");
		s.Event("LastBuildTrigger", new Vector3(-8, 0, 36), "SoliderRechedToLastBuild", "");
		// Wire returns the manager so that fields specific to Stage_3_Manager can be set
		// afterwards.
		Stage_3_Manager m = s.Wire<Stage_3_Manager>(new[] { one, two }, new StageScene.Order { Step = 2, Soilder = escort, TargetPlace = place });
		m.Soilder = escort;
		m.ShowMessage = Build.Text("Message", s.Canvas, "Cover the soldier to the building").gameObject;
		Build.Animation(m.ShowMessage, Build.Clip("Message", 3));
		// The intact building is a plain box, while its explosion and destroyed objects start
		// inactive.
		m.Build_full = StageScene.Box("Building", s.World, new Vector3(-14, 2, 36), new Vector3(4, 4, 4));
		m.Build_Exp = Build.Inactive("BuildingExplosion", s.World);
		m.Build_destroied = Build.Inactive("BuildingDestroyed", s.World);
	}

	/// <summary>Stages 4 to 7: a support team that an EventCollider calls in, and the stage's
	/// own enemies in two steps.</summary>
	static T SupportStage<T>(int number, bool touch, System.Action<StageScene, StageScene.Step, StageScene.Step> enemies) where T : MonoBehaviour, new()
	{
		StageScene s = new StageScene(number, touch);
		StageScene.Step one = s.NewStep(1, 20), two = s.NewStep(2, 40);
		enemies(s, one, two);
		GameObject team = Build.Inactive("SupportTeam", s.World);
		ArmySoilder a1 = s.Ally("Ally_1", team.transform, new Vector3(-2, 0, -3), 0);
		ArmySoilder a2 = s.Ally("Ally_2", team.transform, new Vector3(2, 0, -3), 0);
		s.Event("SupportTrigger", new Vector3(0, 0, 5), "ActiveSupportTeam", "");
		// The two target places are made inline at (-3, 0, 9) and (3, 0, 9), just beyond the
		// trigger at z 5.
		T m = s.Wire<T>(new[] { one, two },
			new StageScene.Order { Step = 1, Soilder = a1, TargetPlace = s.Place("Place_1", s.World, new Vector3(-3, 0, 9)).transform },
			new StageScene.Order { Step = 1, Soilder = a2, TargetPlace = s.Place("Place_2", s.World, new Vector3(3, 0, 9)).transform });
		StageScene.Set(m, "ActiveGroupSupportTeam", team);
		return m;
	}

	public static void Stage4(bool touch) => SupportStage<Stage_4_Manager>(4, touch, (s, one, two) =>
	{
		s.Soldier("Enemy_1_1", one.EnemyGroup.transform, new Vector3(0, 0, 15), 180);
		s.Soldier("Enemy_1_2", one.EnemyGroup.transform, new Vector3(4, 0, 16), 180);
		// The tank gets a 1×6×8 wall box at x 20, passed to it as Wall_Block.
		s.Tank("Tank", two.EnemyGroup.transform, new Vector3(0, 0, 33), 180, StageScene.Box("TankWall", s.World, new Vector3(20, 3, 36), new Vector3(1, 6, 8)));
		s.Soldier("Enemy_2_2", two.EnemyGroup.transform, new Vector3(-6, 0, 34), 180);
		Pickup<GetWeapon>(s, "RPGPickup", 0, 10).WeaponNumber = 3;
	});

	public static void Stage5(bool touch) => SupportStage<Stage_5_Manager>(5, touch, (s, one, two) =>
	{
		s.Soldier("Enemy_1_1", one.EnemyGroup.transform, new Vector3(0, 0, 15), 180);
		// Stage 5 replaces the tank with a truck that carries a minigun and its own gunner.
		s.Truck("Truck", two.EnemyGroup.transform, new Vector3(0, 0, 33), 180);
		s.Soldier("Enemy_2_2", two.EnemyGroup.transform, new Vector3(-6, 0, 34), 180);
	});

	public static void Stage6(bool touch) => SupportStage<Stage_6_Manager>(6, touch, (s, one, two) =>
	{
		// Stage 6 opens with a minigun post, which brings its own gunner, beside one soldier.
		s.MinigunPost("MinigunPost_1", one.EnemyGroup.transform, new Vector3(0, 0, 16), 180);
		s.Soldier("Enemy_1_2", one.EnemyGroup.transform, new Vector3(5, 0, 15), 180);
		s.Soldier("Enemy_2_1", two.EnemyGroup.transform, new Vector3(0, 0, 34), 180);
	});

	public static void Stage7(bool touch) => SupportStage<Stage_7_Manager>(7, touch, (s, one, two) =>
	{
		// Stage 7 has only soldiers: one in step one and two in step two.
		s.Soldier("Enemy_1_1", one.EnemyGroup.transform, new Vector3(0, 0, 15), 180);
		s.Soldier("Enemy_2_1", two.EnemyGroup.transform, new Vector3(0, 0, 34), 180);
		s.Soldier("Enemy_2_2", two.EnemyGroup.transform, new Vector3(5, 0, 35), 180);
	});
}
