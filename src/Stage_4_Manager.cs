/*
 * Drives a stage made of numbered steps. Each step reveals objects, wakes an enemy group aimed at
 * a friendly group, and holds a wall up until its enemies are dead. StartLoadingStage sets up the
 * step in StagesManager.instance.StageCurrentStep and marks earlier steps cleared; the live-enemy
 * count then falls with each OneOfEnemyMembersKilled call. When it reaches zero with the player
 * alive, SaveGame opens the wall, plays the flag animation and either advances, saves and calls
 * LoadNextStep, or on the last step moves to the next stage after eight seconds. ActiveSupportTeam
 * sends this step's support soldiers against the current enemy group.
 */
using UnityEngine;
using UnityEngine.UI;

public class Stage_4_Manager : MonoBehaviour {

	/// <summary>
	/// Applied to the flags of steps numbered below the current one when the stage loads.
	/// </summary>
	public Texture2D FlagTexture;
	public Text EnemiesSoilderCount;
	/// <summary>
	/// Looked up by StepNumber, yet the previous soldier group and spawn pose come from index i -
	/// 1, so entries must be stored in step order.
	/// </summary>
	public LevelsSteps[] LevelSteps;
	public SupportTeamSteps[] SupportSoildersSteps;
	/// <summary>
	/// Parent object switched on each time ActiveSupportTeam runs, before any soldier is
	/// dispatched.
	/// </summary>
	public GameObject ActiveGroupSupportTeam;
	public AudioClip FinalStepMusic;

	public string GameData;

	/// <summary>
	/// Kills in the current group; zeroed whenever a step that has an EnemyGroup is loaded.
	/// </summary>
	int KilledEnemiesCount;
	bool soilderKilled;
	
	/// <summary>
	/// Live enemies left in the current group: set from its child count and lowered once per kill;
	/// zero schedules SaveGame.
	/// </summary>
	int CurrentMembersInTheGroup;
	/// <summary>
	/// Current step's enemy group, handed to each support soldier when it is sent out.
	/// </summary>
	Transform CurrentGroupActivated;
	
	bool StageStarted;

	// Use this for initialization
	void Start () {
		StageStarted = false;
		KilledEnemiesCount = 0;
	}

	
	/// <summary>
	/// Expects StageCurrentStep to be set already. The matching entry is activated, lower-numbered
	/// entries get their walls lowered and flags retextured, higher ones stay as they are.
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
					// Each child with a DaeshSoilder, or failing that a Minigun_Soilder, gets the
					// step's soldier group as its target; no target is set when SoildersGroup is
					// null, and children of other kinds still count toward the group size.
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

				// A step without an EnemyGroup keeps the counter and the current group as they were.
				if(LevelSteps[i].EnemyGroup != null){
					//reset the numbers of the killed enemies
					KilledEnemiesCount = 0;
					EnemiesSoilderCount.text = KilledEnemiesCount.ToString() + " / " + LevelSteps[i].EnemyGroup.transform.childCount.ToString();
					CurrentGroupActivated = LevelSteps[i].EnemyGroup.transform;
					CurrentMembersInTheGroup = CurrentGroupActivated.childCount;
				}

				// Spawn pose comes from the previous entry: loading index 3 moves the player to
				// LevelSteps[2].PlayerPos, while index 0 leaves the player in place.
				if(i > 0 && LevelSteps[i - 1].PlayerPos != null){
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
					LevelSteps[i].Flag.material.mainTexture = FlagTexture;
				}
			}
		}
		StageStarted = true;
	}
	/// <summary>
	/// Scheduled two seconds after a group is emptied through Invoke by name, so the name must
	/// match that string.
	/// </summary>
	public void SaveGame(){
		print ("stage 4 save game");
		for (int i = 0; i < LevelSteps.Length; i++) {
			if(LevelSteps[i].StepNumber == StagesManager.instance.StageCurrentStep){
				if(LevelSteps[i].BlockWall != null){
					LevelSteps[i].BlockWall.SetActive (false);
				}
				if(LevelSteps[i].Flag != null){
					// Plays the Animation on the flag's parent, which needs that component.
					LevelSteps[i].Flag.transform.parent.GetComponent<Animation>().Play ();
				}
			}
		}
		
		//Check to end the game
		if(StagesManager.instance.StageCurrentStep + 1 > LevelSteps.Length){
			Invoke("GoToNextStage",8);
		}else{
			SaveCurrentPoint();
		}
	}
	/// <summary>
	/// Invoked by name eight seconds after the last step is cleared; it resets Time.timeScale to 1
	/// and opens the gameplay menu before StagesManager opens the next stage.
	/// </summary>
	void GoToNextStage(){
		GameObject.FindWithTag("Player").GetComponent<AudioSource>().Stop();
		GamePlayMenuManager.instance.OpenGamePlayMenu ();
		Time.timeScale = 1;
		StagesManager.instance.OpenNewStage ();
	}
	//-----------------
	void SaveCurrentPoint(){
		// Raising the step before SavePoint and LoadNextStep makes both work on the new step
		// number.
		StagesManager.instance.StageCurrentStep ++;
		StagesManager.instance.SavePoint();
		LoadNextStep();
	}
	/// <summary>
	/// Unlike StartLoadingStage, this keeps earlier soldiers active and leaves the player in
	/// place.
	/// </summary>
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
				// Here the counter is reset and shown before the group is woken; the shown total
				// is the group's child count either way.
				if(LevelSteps[i].EnemyGroup != null){
					//reset the numbers of the killed enemies
					KilledEnemiesCount = 0;
					EnemiesSoilderCount.text = KilledEnemiesCount.ToString() + " / " + LevelSteps[i].EnemyGroup.transform.childCount.ToString();
					
					//activate enemies and soilder in this step
					LevelSteps[i].EnemyGroup.SetActive (true);
					for (int d = 0; d < LevelSteps[i].EnemyGroup.transform.childCount; d++) {
						if(LevelSteps[i].EnemyGroup.transform.GetChild(d).GetComponent<DaeshSoilder>() && LevelSteps[i].SoildersGroup != null){
							LevelSteps[i].EnemyGroup.transform.GetChild(d).GetComponent<DaeshSoilder>().GroupEnemyTarget = LevelSteps[i].SoildersGroup.transform;
						}else if(LevelSteps[i].EnemyGroup.transform.GetChild(d).GetComponent<Minigun_Soilder>() && LevelSteps[i].SoildersGroup != null){
							LevelSteps[i].EnemyGroup.transform.GetChild(d).GetComponent<Minigun_Soilder>().GroupTargets = LevelSteps[i].SoildersGroup.transform;
						}
					}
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
			}
		}
	}
	void OneOfEnemyMembersKilled(){
		CurrentMembersInTheGroup --;
		KilledEnemiesCount ++;
		// The shown total is the group's size: with 4 enemies the first kill shows "1 / 4".
		EnemiesSoilderCount.text = KilledEnemiesCount.ToString() + " / " + (KilledEnemiesCount + CurrentMembersInTheGroup).ToString();
		//save data
		if(CurrentMembersInTheGroup == 0 && PlayerHealth.instance.PlayerAlive){
			// The save waits two seconds and is skipped if the player is dead when the group
			// empties.
			Invoke("SaveGame",2);
		}
	}
	/// <summary>
	/// Acts only on the entry for the current step. Entries with no Soilder are skipped; each other
	/// soldier must have an ArmySoilder and moves to TargetPlace against the current enemy group.
	/// </summary>
	void ActiveSupportTeam(){
		ActiveGroupSupportTeam.SetActive (true);
		for (int i = 0; i < SupportSoildersSteps.Length; i++) {
			if(SupportSoildersSteps[i].StepNumber == StagesManager.instance.StageCurrentStep){
				for (int b = 0; b < SupportSoildersSteps[i].SupportSoilders.Length; b++) {
					if(SupportSoildersSteps[i].SupportSoilders[b].Soilder != null){
						SupportSoildersSteps[i].SupportSoilders[b].Soilder.GetComponent<ArmySoilder>().MoveAndDoAction(SupportSoildersSteps[i].SupportSoilders[b].TargetPlace,
						                                                                                               SupportSoildersSteps[i].SupportSoilders[b].Attacking,
						                                                                                               CurrentGroupActivated);
					}
				}
			}
		}
	}

	
	/// <summary>
	/// Per-step Inspector data: groups to wake, wall, flag, the pose used when the next entry
	/// loads, and objects to reveal.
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
	/// One support soldier and where it goes; Attacking is passed to ArmySoilder.MoveAndDoAction
	/// unchanged.
	/// </summary>
	[System.Serializable]
	public struct SupportTeam{
		public GameObject Soilder;
		public Transform TargetPlace;
		public bool Attacking;
	}
	/// <summary>
	/// Support soldiers grouped by the step number in which ActiveSupportTeam sends them out.
	/// </summary>
	[System.Serializable]
	public struct SupportTeamSteps{
		public int StepNumber;
		public SupportTeam[] SupportSoilders;
	}
}
