/*
 * Plays stages through by sending GetDamage to enemies and advancing time. Clearing a step's enemy
 * group saves the game about two seconds later and opens the next group. After the last step,
 * WinWindow appears after a longer delay. The save holds one '|'-separated segment per stage, each
 * starting with the step reached, then the Fasel number and weapon entries written as
 * slot^stores^magazine/. S0 reads these entries back into the scene. StageFlowTests adds
 * ClearGroup, which empties any group and checks the kill counter.
 */
using UnityEngine;
using Xunit;

public class StageTests : GameTest
{
	[Fact]
	public void S0_FreshStageFillsMagazinesAndASaveRestoresStepTeamAndWeapons()
	{
		LoadStage(1);
		// A fresh stage fills the magazine of each of the seven slots to MaxBullets.
		for (int slot = 0; slot < 7; slot++) Assert.Equal(Weapon(slot).ShootingOptions.MaxBullets, Weapon(slot).currentBullets);
		Assert.Equal("30/4", Text("Bullets"));
		Assert.True(Find("MachineGun").activeSelf);
		Kill("Enemy_1_1");
		Kill("Enemy_1_2");
		Run("wait 2.1");
		// After step 1 the segment records step 2, Fasel 1, and slots 0, 1 and 5 with their stores
		// and magazines.
		Assert.Equal("2;1;0^4^30/1^3^12/5^0^1/|||||||", Save);

		// Resuming at step 3 with Fasel 2 makes only slots 0 and 4 usable, with their saved
		// counts. Groups and walls of earlier steps stay gone, flag 2 is white, and the player
		// starts at PlayerPos_2.
		PlayerPrefs.SetString(MainMenuManager.saveGameName, "3;2;0^60^30/4^10^5/||||||");
		LoadStage(1);
		Assert.Equal(3, StagesManager.instance.StageCurrentStep);
		Assert.Equal(2, MainMenuManager.ChosedFaselNumber);
		Assert.Equal(new[] { 0, 4 }, PlayerShooting.instance.WeaponAllowToUse);
		Assert.Equal(60, Weapon(0).ShootingOptions.BulletsStores);
		Assert.Equal(5, Weapon(4).currentBullets);
		Assert.Equal(10, Weapon(4).ShootingOptions.BulletsStores);
		Assert.True(Find("EnemyGroup_3").activeSelf);
		Assert.False(Find("EnemyGroup_2").activeSelf);
		Assert.False(Find("Wall_2").activeSelf);
		Assert.True(Find("Wall_3").activeSelf);
		Assert.Equal("WhiteFlag", Get<Renderer>("Flag_2").material.mainTexture.name);
		Assert.Equal(Find("PlayerPos_2").transform.position, Player.position);
		Assert.Equal("0 / 1", Text("EnemiesCount"));
		Assert.Equal("Team2", Get<Renderer>("Sleeve").material.mainTexture.name);
	}

	[Fact]
	public void S1_Stage1EndToEnd()
	{
		LoadStage(1);
		// Each kill updates the counter at once.
		Assert.Equal("0 / 2", Text("EnemiesCount"));
		Kill("Enemy_1_1");
		Assert.Equal("1 / 2", Text("EnemiesCount"));
		Kill("Enemy_1_2");
		// 2.1 seconds after the group falls, the wall opens, the flag pole animates and the next
		// group appears with a fresh counter. The flag turns white 1.5 seconds later.
		Run("wait 2.1");
		Assert.False(Find("Wall_1").activeSelf);
		Assert.True(Get<Animation>("FlagPole_1").isPlaying);
		Assert.True(Find("EnemyGroup_2").activeSelf);
		Assert.Equal("0 / 2", Text("EnemiesCount"));
		Run("wait 1.5");
		Assert.Equal("WhiteFlag", Get<Renderer>("Flag_1").material.mainTexture.name);
		Kill("Enemy_2_1");
		Kill("Enemy_2_2");
		Run("wait 2.1");
		Kill("Enemy_3_1");
		Run("wait 2.1");
		// After the last step the save is logged at once, but WinWindow appears only 8 seconds
		// later. The finished stage writes "1" into the next stage's segment, which unlocks it.
		Assert.Contains("stage 1 save game", Host.Log);
		Assert.False(Find("WinWindow").activeSelf);
		Run("wait 8");
		Assert.True(Find("WinWindow").activeSelf);
		Assert.True(Find("GamePlayMenu").activeSelf);
		Assert.Equal("1", Save.Split('|')[1]);
		// Next shows the splash and loads Stage_2 2.1 seconds later.
		Run("click Next");
		Assert.True(Find("NextStageSplash").activeSelf);
		Run("wait 2.1");
		Assert.Equal("Stage_2", Host.CurrentScene);
	}

	[Fact]
	public void S8_DeathOpensTheLoseWindowASecondLaterAndStopsTime()
	{
		LoadStage(1);
		// 5000 damage kills at once. LoseWindow opens between 0.9 and 1.1 seconds later, sets
		// timeScale to 0 and hides the weapons.
		Find("Player").SendMessage("GetDamage", 5000);
		Assert.False(PlayerHealth.instance.PlayerAlive);
		Assert.Equal("0", Text("Health"));
		Run("wait 0.9");
		Assert.False(Find("LoseWindow").activeSelf);
		Run("wait 0.2");
		Assert.True(Find("LoseWindow").activeSelf);
		Assert.Equal(0, Time.timeScale);
		Assert.False(Find("Weapons").activeSelf);
	}
}

public class StageFlowTests : GameTest
{
	/// <summary>Kills every member of the active enemy group: soldiers and tanks directly, posts
	/// and trucks through their gunner.</summary>
	static void ClearGroup(int step)
	{
		// The total is read before any kill, from "killed / total", so the final check needs no
		// per-stage number.
		string total = Text("EnemiesCount").Split(" / ")[1];
		foreach (Transform member in Host.SceneObjects().Find(g => g.name == "EnemyGroup_" + step).GetComponentsInChildren<Transform>())
			if (member.GetComponent<DaeshSoilder>() != null || member.GetComponent<TankManager>() != null) member.SendMessage("GetDamage", 1000);
		Assert.Equal(total + " / " + total, Text("EnemiesCount"));
	}

	[Fact]
	public void S2_Stage2StepsSendSupportOrdersAndAimEnemiesAtTheSupport()
	{
		// Stage 2 starts with SupportGroup_1 active. Allies get a place and enemy group 1 as
		// targets, while enemies and the minigun post aim at the support group.
		LoadStage(2);
		Transform support = Find("SupportGroup_1").transform;
		Assert.True(support.gameObject.activeSelf);
		Assert.Equal("Place_1_1", Get<ArmySoilder>("Ally_1").PlaceTarget.name);
		Assert.True(Get<ArmySoilder>("Ally_1").Plans.AllowShooting);
		Assert.Equal(Find("EnemyGroup_1").transform, Get<ArmySoilder>("Ally_1").GroupEnemyTarget);
		Assert.Equal(support, Get<DaeshSoilder>("Enemy_1_1").GroupEnemyTarget);
		Assert.Equal(support, Get<Minigun_Soilder>("MinigunPost_1").GroupTargets);
		Assert.Equal(support, Get<Minigun_Soilder>("MinigunPost_1").Target.parent);
		Assert.True(Find("Crates_1").activeSelf);
		Assert.False(Find("Barrier_1").activeSelf);

		// Clearing step 1 saves, moves the step 2 allies to their places and aims enemy group 2 at
		// SupportGroup_2. Clearing step 2 ends the stage, and WinWindow shows by 10.1 seconds.
		ClearGroup(1);
		Run("wait 2.1");
		Assert.Contains("stage 2 save game", Host.Log);
		Assert.True(Find("SupportGroup_2").activeSelf);
		Assert.Equal("Place_2_1", Get<ArmySoilder>("Ally_3").PlaceTarget.name);
		Assert.Equal(Find("SupportGroup_2").transform, Get<DaeshSoilder>("Enemy_2_1").GroupEnemyTarget);
		ClearGroup(2);
		Run("wait 10.1");
		Assert.True(Find("WinWindow").activeSelf);
	}

	[Fact]
	public void S3_Stage3EscortLosesOnNoBulletsOrADeadEscortAndEndsAtTheBuilding()
	{
		LoadStage(3);
		Weapon(0).currentBullets = 1;
		// The last round, fired after turning 18 x 5 = 90 degrees away, misses and leaves no
		// bullets, so the stage is lost about a second later.
		Run("wait 0.6", "axis Mouse X 18", "wait 0.02", "key Mouse0", "wait 0.9");
		Assert.False(Find("LoseWindow").activeSelf);
		Run("wait 0.2");
		Assert.True(Find("LoseWindow").activeSelf);

		// LoseWindow set timeScale to 0, so it is set back to 1 before the stage reloads.
		Time.timeScale = 1;
		LoadStage(3);
		Weapon(0).currentBullets = 1;
		// The same last round fired straight ahead kills Enemy_1_1, and no loss follows.
		Run("wait 0.6", "key Mouse0", "wait 1.1");
		Assert.Equal(0, Get<DaeshSoilder>("Enemy_1_1").Health);
		Assert.False(Find("LoseWindow").activeSelf);

		LoadStage(3);
		// Killing the escort loses the stage after the same one-second delay.
		Find("EscortSoldier").SendMessage("GetDamage", 500);
		Run("wait 1.1");
		Assert.True(Find("LoseWindow").activeSelf);
		Assert.Equal(0, Time.timeScale);

		Time.timeScale = 1;
		LoadStage(3);
		// After step 1 shooting stops while a message plays. It stays stopped until the player
		// reaches (0, 25), which sends the escort to EscortPlace.
		ClearGroup(1);
		Run("wait 2.1");
		Assert.True(PlayerShooting.instance.StopShooting);
		Assert.True(Get<Animation>("Message").isPlaying);
		Run("wait 4");
		Assert.True(PlayerShooting.instance.StopShooting);
		Teleport(0, 1.2f, 25);
		Assert.False(PlayerShooting.instance.StopShooting);
		Assert.Equal("EscortPlace", Get<ArmySoilder>("EscortSoldier").PlaceTarget.name);
		// The building is destroyed within 12 seconds, and the win that follows writes "1" into
		// stage 4's segment.
		Run("wait 12");
		Assert.True(Find("BuildingExplosion").activeSelf);
		Assert.False(Find("Building").activeSelf);
		Assert.True(Find("BuildingDestroyed").activeSelf);
		Assert.False(Find("WinWindow").activeSelf);
		Run("wait 8");
		Assert.True(Find("WinWindow").activeSelf);
		Assert.Equal("1", Save.Split('|')[3]);
	}

	[Fact]
	public void S4to7_SupportTeamTriggerAndEachStageToItsEnd()
	{
		// Step 2 without an enemy group: reached by clearing step 1, then resumed from the save.
		for (int load = 1; load <= 2; load++)
		{
			Host.LoadScene("Stage_4");
			// LevelSteps[1] is step 2, and its group is removed before the first frame runs Start.
			Get<Stage_4_Manager>("StageManager").LevelSteps[1].EnemyGroup = null;
			Host.RunFrame();
			// The first load reaches step 2 by clearing step 1, and the second load resumes from
			// that save. Both end at step 2 with the player at PlayerPos_1.
			if (load == 1) ClearGroup(1);
			Run("wait 2.1");
		}
		Assert.Equal(2, StagesManager.instance.StageCurrentStep);
		Assert.Equal(Find("PlayerPos_1").transform.position, Player.position);
		// Deleting every pref makes each later stage start from step 1.
		PlayerPrefs.DeleteAll();
		for (int stage = 4; stage <= 7; stage++)
		{
			LoadStage(stage);
			Run("wait 4");
			Assert.False(Find("SupportTeam").activeSelf);
			// SupportTeam stays hidden until the player steps near (0, 5). The allies then take
			// Place_1 and target enemy group 1.
			Teleport(0, 1.2f, 5);
			Assert.True(Find("SupportTeam").activeSelf);
			Assert.Equal("Place_1", Get<ArmySoilder>("Ally_1").PlaceTarget.name);
			Assert.Equal(Find("EnemyGroup_1").transform, Get<ArmySoilder>("Ally_1").GroupEnemyTarget);
			ClearGroup(1);
			Run("wait 2.1");
			Assert.Contains("stage " + stage + " save game", Host.Log);
			// A stage's own segment sits at index stage - 1 and now begins with step 2.
			Assert.Equal("2", Save.Split('|')[stage - 1].Split(';')[0]);
			if (stage == 4)
			{
				// In stage 4 this spot equips the RPG, and two missiles fired 2.5 seconds apart
				// stop the tank.
				Teleport(0, 1.2f, 10);
				Assert.Equal("RPG", PlayerShooting.instance.CurrentWeapon.name);
				Run("wait 0.6", "key Mouse0", "wait 2.5", "key Mouse0", "wait 1");
				Assert.True(Get<TankManager>("Tank").Stop);
			}
			ClearGroup(2);
			Run("wait 10.1");
			Assert.True(Find("WinWindow").activeSelf);
			Assert.True(Find("GamePlayMenu").activeSelf);
		}
		// FirstStart is cleared before Next. After stage 7, Next loads MainMenu, where music plays
		// and FinalStageUserReached reads "7".
		MainMenuManager.FirstStart = false;
		Run("click Next", "wait 2.1");
		Assert.Equal("MainMenu", Host.CurrentScene);
		Run("wait 0.1");
		Assert.True(Get<AudioSource>("MainMenuManager").isPlaying);
		Assert.Equal("7", Get<MainMenuManager>("MainMenuManager").FinalStageUserReached);
	}
}
