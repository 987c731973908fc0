/*
 * Runs the steps of one stage. Each LevelSteps entry is matched by StepNumber against
 * StagesManager.instance.StageCurrentStep, and a match turns on that step's enemies, allies, wall
 * and extra objects. StartLoadingStage is reached through SendMessage from StagesManager; it sets
 * up the current step and marks earlier steps as cleared. When the last enemy of the group dies,
 * OneOfEnemyMembersKilled schedules SaveGame. SaveGame either advances the step, saves it and
 * calls LoadNextStep, or, after the final step, hands over to StagesManager to open the next
 * stage. The kill counters and the active group are shared by all these paths.
 */
using UnityEngine;
using UnityEngine.UI;

public class Stage_6_Manager : MonoBehaviour
{

	/// <summary>
	/// Applied to the flag of every step that comes before the current one when the stage loads.
	/// </summary>
	public Texture2D FlagTexture;
	public Text EnemiesSoilderCount;
	/// <summary>
	/// Array order matters: the previous entry supplies the player's position and the allies to
	/// hide, and the last entry starts FinalStepMusic.
	/// </summary>
	public LevelsSteps[] LevelSteps;
	/// <summary>
	/// ActiveSupportTeam uses only the entries whose StepNumber equals the current step.
	/// </summary>
	public SupportTeamSteps[] SupportSoildersSteps;
	public GameObject ActiveGroupSupportTeam;
	public AudioClip FinalStepMusic;
	public string GameData;

	/// <summary>
	/// Kills in the current group; reset to zero whenever a step activates an enemy group.
	/// </summary>
	int KilledEnemiesCount;
	bool soilderKilled;
	/// <summary>
	/// Survivors of the current group; when it reaches zero, saving is triggered.
	/// </summary>
	int CurrentMembersInTheGroup;
	/// <summary>
	/// The enemy group that support soldiers are given as their target.
	/// </summary>
	Transform CurrentGroupActivated;
	bool StageStarted;

	#region struct
	
	[System.Serializable]
	public struct LevelsSteps
	{
		public int StepNumber;
		public GameObject EnemyGroup;
		public GameObject SoildersGroup;
		public GameObject BlockWall;
		public Renderer Flag;
		/// <summary>
		/// When the next array entry is loaded from a save, the player is placed at this transform.
		/// </summary>
		public Transform PlayerPos;
		public GameObject[] ShowObjects;
	}
	[System.Serializable]
	public struct SupportTeam
	{
		public GameObject Soilder;
		public Transform TargetPlace;
		public bool Attacking;
	}
	[System.Serializable]
	public struct SupportTeamSteps
	{
		public int StepNumber;
		public SupportTeam[] SupportSoilders;
	}
	#endregion
	
	void Start ()
	{
		StageStarted = false;
		KilledEnemiesCount = 0;

	}

	public void StartLoadingStage () {

		for (int i = 0; i < LevelSteps.Length; i++) {
		
			// The matching step is built up in full; steps with a lower number only get the
			// cleared look further down.
			if (LevelSteps [i].StepNumber == StagesManager.instance.StageCurrentStep) {
			
				if (LevelSteps [i].ShowObjects.Length > 0) {
					for (int j = 0; j < LevelSteps [i].ShowObjects.Length; j++) {
						LevelSteps [i].ShowObjects[j].gameObject.SetActive (true);
					}
				}
				if (LevelSteps [i].EnemyGroup != null) {
					LevelSteps [i].EnemyGroup.SetActive (true);
					for (int j = 0; j < LevelSteps [i].EnemyGroup.transform.childCount; j++) {
						// Each enemy child is aimed at this step's allies. Children with neither
						// component, or a step with no SoildersGroup, are left unchanged.
						if (LevelSteps [i].EnemyGroup.transform.GetChild (j).GetComponent<DaeshSoilder> () && LevelSteps [i].SoildersGroup != null) {
							LevelSteps [i].EnemyGroup.transform.GetChild (j).GetComponent<DaeshSoilder> ().GroupEnemyTarget = LevelSteps [i].SoildersGroup.transform;
						} else if (LevelSteps [i].EnemyGroup.transform.GetChild (j).GetComponent<Minigun_Soilder> () && LevelSteps [i].SoildersGroup != null) {
							LevelSteps [i].EnemyGroup.transform.GetChild (j).GetComponent<Minigun_Soilder> ().GroupTargets = LevelSteps [i].SoildersGroup.transform;
						}
					}
				}
		
				// Allies of the previous array entry are hidden, so only the current step's allies
				// stay active.
				if (i - 1 >= 0 && LevelSteps [i - 1].SoildersGroup != null) {
					LevelSteps [i - 1].SoildersGroup.SetActive (false);
				}
				if (LevelSteps [i].SoildersGroup != null) {
					LevelSteps [i].SoildersGroup.SetActive (true);
				}
				if (LevelSteps [i].BlockWall != null) {
					LevelSteps [i].BlockWall.SetActive (true);
				}
				// A step without an EnemyGroup keeps the current group and the readout as they were.
				if (LevelSteps [i].EnemyGroup != null) {
					CurrentGroupActivated = LevelSteps [i].EnemyGroup.transform;
					CurrentMembersInTheGroup = CurrentGroupActivated.childCount;
					KilledEnemiesCount = 0;
					EnemiesSoilderCount.text = KilledEnemiesCount + " / " + LevelSteps [i].EnemyGroup.transform.childCount;
				}
				// Resuming at a later entry moves the player to the previous entry's PlayerPos;
				// for example, the third entry uses the second entry's transform.
				if ((i > 0) && LevelSteps [i - 1].PlayerPos != null) {
					GameObject.FindWithTag ("Player").transform.position = LevelSteps [i - 1].PlayerPos.position;
					GameObject.FindWithTag ("Player").transform.rotation = LevelSteps [i - 1].PlayerPos.rotation;
				}
				// Only the last array entry starts music: looped, volume 1, no delay, and never
				// destroyed because destroy is false.
				if ((LevelSteps.Length - 1 == i) && FinalStepMusic != null) {
					SoundManager.instance.CreateNewSound (transform.position, FinalStepMusic, 1, true, false, 0);
				}
			}else if (LevelSteps [i].StepNumber < StagesManager.instance.StageCurrentStep) {
				// Steps before the current one count as cleared, so their walls open and their
				// flags show FlagTexture.
				if (LevelSteps [i].BlockWall != null) {
					LevelSteps [i].BlockWall.SetActive (false);
				}
				if (LevelSteps [i].Flag != null) {
					LevelSteps [i].Flag.material.mainTexture = FlagTexture;
				}
			}
		
		}
		// Set only after every entry has been visited.
		StageStarted = true;
	}

	/// <summary>
	/// Runs once the group is cleared. It opens the current step's wall and plays the Animation on
	/// the flag's parent, which must exist whenever Flag is set.
	/// </summary>
	public void SaveGame () {
		print ("stage 6 save game");
		for (int i = 0; i < LevelSteps.Length; i++) {
			if (LevelSteps [i].StepNumber == StagesManager.instance.StageCurrentStep) {
				if (LevelSteps [i].BlockWall != null) {
					LevelSteps [i].BlockWall.SetActive (false);
				}
				if (LevelSteps [i].Flag != null) {
					LevelSteps [i].Flag.transform.parent.GetComponent<Animation>().Play();
				}
			}
		}
		// With 4 entries at step 4, 4 + 1 > 4, so the stage ends after an 8 second wait; at step 2
		// the step advances instead.
		if (StagesManager.instance.StageCurrentStep + 1 > LevelSteps.Length) {
			Invoke ("GoToNextStage", 8);
		}else {
			SaveCurrentPoint ();
		}
	}

	/// <summary>
	/// Stops the player's AudioSource and resets timeScale to 1. StagesManager then unlocks the
	/// next stage and shows the win window.
	/// </summary>
	void GoToNextStage () {

		GameObject.FindWithTag ("Player").GetComponent<AudioSource> ().Stop ();
		GamePlayMenuManager.instance.OpenGamePlayMenu ();
		Time.timeScale = 1;
		StagesManager.instance.OpenNewStage ();
	}

	void SaveCurrentPoint () {
		// Incremented before saving, so the saved point is the step about to begin, and
		// LoadNextStep reads the new value.
		StagesManager.instance.StageCurrentStep++;
		StagesManager.instance.SavePoint ();
		LoadNextStep ();
	}

	/// <summary>
	/// Unlike StartLoadingStage, this does not hide the earlier allies or move the player.
	/// </summary>
	void LoadNextStep () {
		for (int i = 0; i < LevelSteps.Length; i++) {
		
			if (LevelSteps [i].StepNumber == StagesManager.instance.StageCurrentStep) {
				if (LevelSteps [i].ShowObjects.Length > 0) {
					for (int j = 0; j < LevelSteps [i].ShowObjects.Length; j++) {
						LevelSteps [i].ShowObjects[j].gameObject.SetActive (true);
					}
				}
				if (LevelSteps [i].EnemyGroup != null) {
					// Counters reset before the group is shown, so the readout starts at 0 over
					// the group size.
					KilledEnemiesCount = 0;
					EnemiesSoilderCount.text = KilledEnemiesCount + " / " + LevelSteps [i].EnemyGroup.transform.childCount;
					LevelSteps [i].EnemyGroup.SetActive (true);
					for (int j = 0; j < LevelSteps [i].EnemyGroup.transform.childCount; j++) {
						if (LevelSteps [i].EnemyGroup.transform.GetChild (j).GetComponent<DaeshSoilder> () && LevelSteps [i].SoildersGroup != null) {
							LevelSteps [i].EnemyGroup.transform.GetChild (j).GetComponent<DaeshSoilder> ().GroupEnemyTarget = LevelSteps [i].SoildersGroup.transform;
						} else if (LevelSteps [i].EnemyGroup.transform.GetChild (j).GetComponent<Minigun_Soilder> () && LevelSteps [i].SoildersGroup != null) {
							LevelSteps [i].EnemyGroup.transform.GetChild (j).GetComponent<Minigun_Soilder> ().GroupTargets = LevelSteps [i].SoildersGroup.transform;
						}
					}
					CurrentGroupActivated = LevelSteps [i].EnemyGroup.transform;
					CurrentMembersInTheGroup = CurrentGroupActivated.childCount;
				}
				if (LevelSteps [i].SoildersGroup != null) {
					LevelSteps [i].SoildersGroup.SetActive (true);
				}
				if (LevelSteps [i].BlockWall != null) {
					LevelSteps [i].BlockWall.SetActive (true);
				}
				if ((LevelSteps.Length - 1 == i) && FinalStepMusic != null) {
					SoundManager.instance.CreateNewSound (transform.position, FinalStepMusic, 1, true, false, 0);
				}
			}
		
		}
	
	}

	/// <summary>
	/// CurrentMembersInTheGroup counts survivors, and the readout shows kills over the group's size:
	/// with 5 enemies and 2 killed it shows "2 / 5". Progress is saved only if the player is still
	/// alive when the last enemy dies.
	/// </summary>
	void OneOfEnemyMembersKilled () {
		CurrentMembersInTheGroup--;
		KilledEnemiesCount++;
		EnemiesSoilderCount.text = KilledEnemiesCount + " / " + (KilledEnemiesCount + CurrentMembersInTheGroup);
		if (CurrentMembersInTheGroup == 0 && PlayerHealth.instance.PlayerAlive) {
			// SaveGame is called by name 2 seconds later through Invoke.
			Invoke ("SaveGame", 2);
		}
	}

	/// <summary>
	/// Turns on the support container. Each support soldier of the current step is sent to its
	/// TargetPlace with its Attacking flag and aimed at the most recently activated enemy group.
	/// </summary>
	void ActiveSupportTeam () {
		ActiveGroupSupportTeam.SetActive (true);
		for (int i = 0; i < SupportSoildersSteps.Length; i++) {
			if (SupportSoildersSteps [i].StepNumber == StagesManager.instance.StageCurrentStep) {
				for (int j = 0; j < SupportSoildersSteps [i].SupportSoilders.Length; j++) {
					SupportSoildersSteps [i].SupportSoilders [j].Soilder.GetComponent<ArmySoilder> ().MoveAndDoAction (SupportSoildersSteps [i].SupportSoilders [j].TargetPlace, SupportSoildersSteps [i].SupportSoilders [j].Attacking, CurrentGroupActivated);
				}
			}
		}
	}

}
