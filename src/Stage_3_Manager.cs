/*
 * Runs a stage as a series of numbered steps; each step can reveal objects, wake an enemy group
 * aimed at a friendly soldier group, and raise a wall that stays up until that group is wiped out.
 * StartLoadingStage rebuilds the scene for the step in StagesManager.instance.StageCurrentStep and
 * marks lower-numbered steps as cleared. Each enemy death lowers the live count, and at zero
 * SaveGame runs two seconds later: it opens the wall, plays the flag animation and, before the
 * last step, advances the shared step number, saves and calls LoadNextStep. The stage is lost if
 * the watched soldier dies or bullets run out with enemies left.
 */
using UnityEngine;
using UnityEngine.UI;

public class Stage_3_Manager : MonoBehaviour {

	/// <summary>
	/// Put on the flag of every step numbered below the current one when the stage loads, marking
	/// that step as taken.
	/// </summary>
	public Texture2D FlagTexture;
	/// <summary>
	/// Entries are matched to the current step by StepNumber, not by index, but the previous
	/// soldier group and PlayerPos are read from index i - 1, so entries need to sit in step order.
	/// </summary>
	public LevelsSteps[] LevelSteps;
	public SupportTeamSteps[] SupportSoildersSteps;
	public AudioClip FinalStepMusic;

	public string GameData;

	/// <summary>
	/// Soldier whose health Update watches; if it drops to zero or below while active, the stage is
	/// lost.
	/// </summary>
	public ArmySoilder Soilder;
	public Text EnemiesSoilderCount;
	public GameObject ShowMessage;

	public GameObject Build_Exp;
	public GameObject Build_full;
	public GameObject Build_destroied;

	/// <summary>
	/// Kills in the current enemy group; reset to zero each time a step with an EnemyGroup is
	/// loaded.
	/// </summary>
	int KilledEnemiesCount;
	/// <summary>
	/// Set once the watched soldier dies, so Update schedules the lose window a single time rather
	/// than every frame.
	/// </summary>
	bool soilderKilled;

	/// <summary>
	/// Enemies still alive in the current group: starts at the group's child count and drops by one
	/// per kill; zero schedules SaveGame.
	/// </summary>
	int CurrentMembersInTheGroup;
	/// <summary>
	/// Enemy group of the current step, passed to support soldiers as the group they act against.
	/// </summary>
	Transform CurrentGroupActivated;

	bool StageStarted;

	// Use this for initialization
	void Start () {
		StageStarted = false;
		KilledEnemiesCount = 0;
	}

	/// <summary>
	/// StageCurrentStep must already hold the step to resume. Every entry is visited: the matching
	/// one is activated, lower-numbered ones are marked cleared, higher ones are left untouched.
	/// </summary>
	public void StartLoadingStage(){
		for (int i = 0; i < LevelSteps.Length; i++) {
			if(LevelSteps[i].StepNumber == StagesManager.instance.StageCurrentStep){
				//invoke objects
				if(LevelSteps[i].ShowObjects.Length > 0){
					for ( int b = 0; b < LevelSteps[i].ShowObjects.Length; b++)
					{
						LevelSteps[i].ShowObjects[b].gameObject.SetActive (true);
					}
				}

				//activate enemies and soilder in this step
				if(LevelSteps[i].EnemyGroup != null){
					LevelSteps[i].EnemyGroup.SetActive (true);
					// A child with a DaeshSoilder gets the step's soldier group as
					// GroupEnemyTarget, otherwise a Minigun_Soilder child gets it as GroupTargets;
					// children with neither, or all children when SoildersGroup is null, are left
					// alone but still count toward the group size.
					for (int d = 0; d < LevelSteps[i].EnemyGroup.transform.childCount; d++) {
						if(LevelSteps[i].EnemyGroup.transform.GetChild(d).GetComponent<DaeshSoilder>() && LevelSteps[i].SoildersGroup != null){
							LevelSteps[i].EnemyGroup.transform.GetChild(d).GetComponent<DaeshSoilder>().GroupEnemyTarget = LevelSteps[i].SoildersGroup.transform;
						}else if(LevelSteps[i].EnemyGroup.transform.GetChild(d).GetComponent<Minigun_Soilder>() && LevelSteps[i].SoildersGroup != null){
							LevelSteps[i].EnemyGroup.transform.GetChild(d).GetComponent<Minigun_Soilder>().GroupTargets = LevelSteps[i].SoildersGroup.transform;

						}
					}
				}
				//desabel the last soilders and activate new soilders
				if(((i - 1) >= 0) && LevelSteps[i - 1].SoildersGroup != null){
					LevelSteps[i - 1].SoildersGroup.SetActive (false);
				}
				//activate new soilders
				if(LevelSteps[i].SoildersGroup != null){
					LevelSteps[i].SoildersGroup.SetActive (true);
				}

				//active block wall
				if(LevelSteps[i].BlockWall != null){
					LevelSteps[i].BlockWall.SetActive (true);
				}

				// A step without an EnemyGroup keeps the current group and the counter as they were.
				if(LevelSteps[i].EnemyGroup != null){
					CurrentGroupActivated = LevelSteps[i].EnemyGroup.transform;
					CurrentMembersInTheGroup = CurrentGroupActivated.childCount;

					//reset the numbers of the killed enemies
					KilledEnemiesCount = 0;
					EnemiesSoilderCount.text = KilledEnemiesCount.ToString() + " / " + LevelSteps[i].EnemyGroup.transform.childCount.ToString();
				}
				// The player is placed at the previous entry's pose, so resuming at index 2 puts
				// the player at LevelSteps[1].PlayerPos; at index 0 the player stays where it is.
				if( i > 0 && LevelSteps[i - 1].PlayerPos != null){
					GameObject.FindWithTag("Player").transform.position = LevelSteps[i - 1].PlayerPos.position;
					GameObject.FindWithTag("Player").transform.rotation = LevelSteps[i - 1].PlayerPos.rotation;
				}

				//play sound
				if(LevelSteps.Length - 1 == i && FinalStepMusic != null){
					SoundManager.instance.CreateNewSound (transform.position, FinalStepMusic, 1f, true, false, 0f);
				}
			}else if(LevelSteps[i].StepNumber < StagesManager.instance.StageCurrentStep){
				if(LevelSteps[i].BlockWall != null){
					LevelSteps[i].BlockWall.SetActive (false);
				}
				if(LevelSteps[i].Flag != null){
					LevelSteps[i].Flag.material.mainTexture =  FlagTexture;
				}
			}
		}
		StageStarted = true;
	}
	/// <summary>
	/// Reached two seconds after a group is emptied, through Invoke by name, so renaming it breaks
	/// that delayed call.
	/// </summary>
	public void SaveGame(){
		print ("stage 3 save game");
		for (int i = 0; i < LevelSteps.Length; i++) {
			if(LevelSteps[i].StepNumber == StagesManager.instance.StageCurrentStep){
				if(LevelSteps[i].BlockWall != null){
					LevelSteps[i].BlockWall.SetActive (false);
				}
				if(LevelSteps[i].Flag != null){
					// The Animation is taken from the flag's parent object, which needs that
					// component.
					LevelSteps[i].Flag.transform.parent.GetComponent<Animation>().Play ();
				}
			}
		}

		//Check to end the game
		if(StagesManager.instance.StageCurrentStep + 1 > LevelSteps.Length){
		}else{
			SaveCurrentPoint();
		}
	}
	/// <summary>
	/// Called by name through Invoke. It stops the player's AudioSource, opens the gameplay menu
	/// and sets Time.timeScale back to 1 before StagesManager opens the next stage.
	/// </summary>
	void GoToNextStage(){
		GameObject.FindWithTag("Player").GetComponent<AudioSource>().Stop();
		GamePlayMenuManager.instance.OpenGamePlayMenu ();
		Time.timeScale = 1;
		StagesManager.instance.OpenNewStage ();
	}
	/// <summary>
	/// Swaps the intact building for the explosion and destroyed version, then moves on after eight
	/// seconds. Nothing happens when the lose window is already open, so a lost stage cannot also
	/// be won here.
	/// </summary>
	void SoliderRechedToLastBuild(){
		if(! StagesManager.instance.Window_LoseStage.activeSelf){
			Build_Exp.SetActive (true);
			Build_full.SetActive (false);
			Build_destroied.SetActive (true);
			Invoke("GoToNextStage",8);
		}
	}
	//-----------------
	void SaveCurrentPoint(){
		// The step number is raised first, so SavePoint stores the new step and LoadNextStep looks
		// up the entry for that new number.
		StagesManager.instance.StageCurrentStep ++;
		StagesManager.instance.SavePoint();
		// Unlike StartLoadingStage, this neither turns off the previous soldiers nor moves the
		// player.
		LoadNextStep();
	}
	void LoadNextStep(){
		for (int i = 0; i < LevelSteps.Length; i++) {
			if(LevelSteps[i].StepNumber == StagesManager.instance.StageCurrentStep){
				//invoke objects
				if(LevelSteps[i].ShowObjects.Length > 0){
					for ( int b = 0; b < LevelSteps[i].ShowObjects.Length; b++)
					{
						LevelSteps[i].ShowObjects[b].gameObject.SetActive (true);
					}
				}
				//invoke the new message
				if(ShowMessage != null){
					// Replays the message animation each time a new step loads.
					ShowMessage.GetComponent<Animation>().Play();
				}
				//activate enemies and soilder in this step
				if(LevelSteps[i].EnemyGroup != null){
					LevelSteps[i].EnemyGroup.SetActive (true);
					for (int d = 0; d < LevelSteps[i].EnemyGroup.transform.childCount; d++) {
						if(LevelSteps[i].EnemyGroup.transform.GetChild(d).GetComponent<DaeshSoilder>() && LevelSteps[i].SoildersGroup != null){
							LevelSteps[i].EnemyGroup.transform.GetChild(d).GetComponent<DaeshSoilder>().GroupEnemyTarget = LevelSteps[i].SoildersGroup.transform;
						}else if(LevelSteps[i].EnemyGroup.transform.GetChild(d).GetComponent<Minigun_Soilder>() && LevelSteps[i].SoildersGroup != null){
							LevelSteps[i].EnemyGroup.transform.GetChild(d).GetComponent<Minigun_Soilder>().GroupTargets = LevelSteps[i].SoildersGroup.transform;
						}
					}
					//reset the numbers of the killed enemies
					KilledEnemiesCount = 0;
					EnemiesSoilderCount.text = KilledEnemiesCount.ToString() + " / " + LevelSteps[i].EnemyGroup.transform.childCount.ToString();
					CurrentGroupActivated = LevelSteps[i].EnemyGroup.transform;
					CurrentMembersInTheGroup = CurrentGroupActivated.childCount;
				}

				if(LevelSteps[i].SoildersGroup != null){
					LevelSteps[i].SoildersGroup.SetActive (true);
				}

				//active block wall
				if(LevelSteps[i].BlockWall != null){
					LevelSteps[i].BlockWall.SetActive (true);
				}

				//play sound
				if(LevelSteps.Length - 1 == i && FinalStepMusic != null){
					SoundManager.instance.CreateNewSound (transform.position, FinalStepMusic, 1f, true, false, 0f);
				}

				// Shooting stays off after a step loads until ReachedToNewPoint turns it back on.
				PlayerShooting.instance.StopShooting = true;
			}
		}
	}
	/// <summary>
	/// Any command turns shooting back on; only "activesupportteam" also sends the support soldiers
	/// listed for the current step to their places, each given the current enemy group.
	/// </summary>
	void ReachedToNewPoint(string command){
		PlayerShooting.instance.StopShooting = false;
		if(command == "activesupportteam"){
			//active support team
			for (int i = 0; i < SupportSoildersSteps.Length; i++) {
				if(SupportSoildersSteps[i].StepNumber == StagesManager.instance.StageCurrentStep){
					for (int b = 0; b < SupportSoildersSteps[i].SupportSoilders.Length; b++) {
						SupportSoildersSteps[i].SupportSoilders[b].Soilder.GetComponent<ArmySoilder>().MoveAndDoAction(SupportSoildersSteps[i].SupportSoilders[b].TargetPlace,
						                                                                                               SupportSoildersSteps[i].SupportSoilders[b].Attacking,
						                                                                                               CurrentGroupActivated);
						
					}
				}
			}
		}
	}
	/// <summary>
	/// A count of zero or less while the current group still has live members loses the stage after
	/// one second; once the group is cleared, the call does nothing.
	/// </summary>
	public void CheckBulletsShooted(int count){
		if(count <= 0 && CurrentMembersInTheGroup > 0){
			Invoke("OpenLoseStageWindow",1);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Checked every frame; soilderKilled makes the lose window get scheduled once, not on
		// every later frame.
		if(Soilder.gameObject.activeSelf && ! soilderKilled && Soilder.Health <= 0){
			soilderKilled = true;
			Invoke("OpenLoseStageWindow",1);
		}
	}
	/// <summary>
	/// Target of the one-second delayed Invoke calls above, so its name must stay in step with
	/// those strings.
	/// </summary>
	void OpenLoseStageWindow(){
		PlayerHealth.instance.OpenLoseWindow();
	}
	/// <summary>
	/// Each call records one death in the current group by moving one unit from the live count to
	/// the kill count.
	/// </summary>
	void OneOfEnemyMembersKilled(){
		// The displayed total is the group's size, so with 5 enemies the first kill shows "1 / 5".
		CurrentMembersInTheGroup --;
		KilledEnemiesCount ++;
		EnemiesSoilderCount.text = KilledEnemiesCount.ToString() + " / " + (KilledEnemiesCount + CurrentMembersInTheGroup).ToString();
		//save data
		if(CurrentMembersInTheGroup == 0 && PlayerHealth.instance.PlayerAlive){
			// If the player is dead when the group empties, no save is scheduled.
			Invoke("SaveGame",2);
		}
		
	}





	/// <summary>
	/// Per-step data set in the Inspector: the groups the step activates, its wall and flag, the
	/// pose used when the next entry is loaded, and extra objects to reveal.
	/// </summary>
	[System.Serializable]
	public struct LevelsSteps{
		public int StepNumber;
		public GameObject EnemyGroup;
		public GameObject SoildersGroup;
		public GameObject BlockWall;
		public Renderer Flag;
		public Transform PlayerPos;
		public GameObject[] ShowObjects;

	}
	/// <summary>
	/// One support soldier: its object must carry an ArmySoilder, which is sent to TargetPlace with
	/// the Attacking flag.
	/// </summary>
	[System.Serializable]
	public struct SupportTeam{
		public GameObject Soilder;
		public Transform TargetPlace;
		public bool Attacking;
	}
	/// <summary>
	/// Support soldiers grouped under the step number in which they are sent out.
	/// </summary>
	[System.Serializable]
	public struct SupportTeamSteps{
		public int StepNumber;
		public SupportTeam[] SupportSoilders;
	}

}
