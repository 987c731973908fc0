using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stage 2 steps, adding objects to show or hide and moving support soldiers on each step.
/// </summary>
public class Stage_2_Manager : MonoBehaviour 
{
	/// <summary>
	/// White flag texture set on steps already passed when a stage loads.
	/// </summary>
	public Texture2D FlagTexture;

	/// <summary>
	/// UI text for the kill counter.
	/// </summary>
	public Text EnemiesSoilderCount;

	/// <summary>
	/// Entries are indexed by position, so StepNumber should equal index plus one.
	/// </summary>
	[System.Serializable]
	public struct LevelsSteps
	{
		//This level number
		public int StepNumber;

		//enemies group
		public GameObject EnemyGroup;

		//support soilders group
		public GameObject SoildersGroup;

		//going to load it after!
		public GameObject BlockWall;
		
		//The flag because of the current level is done
		public Renderer Flag;

		//fixing the player position overall
		public Transform PlayerPos;

		//Object that should be shown when the step is loaded
		public GameObject[] ShowObjects;

		//Object that should be hide when the step is loaded
		public GameObject[] HideObjects;
		
	}

	/// <summary>
	/// One support soldier's move order for a step.
	/// </summary>
	[System.Serializable]
	public struct SupportTeam
	{
		/// <summary>
		/// Read from the enclosing SupportTeamSteps, not from here.
		/// </summary>
		public int StepNumber;
		/// <summary>
		/// The soldier must carry an ArmySoilder component.
		/// </summary>
		public GameObject Soilder;
		/// <summary>
		/// Passed to MoveAndDoAction as the target.
		/// </summary>
		public Transform TargetPlace;
		/// <summary>
		/// Passed through to MoveAndDoAction.
		/// </summary>
		public bool Attacking;
	}

	/// <summary>
	/// Groups move orders by the step on which they fire.
	/// </summary>
	[System.Serializable]
	public struct SupportTeamSteps
	{
		/// <summary>
		/// Several entries with the same step number are all applied.
		/// </summary>
		public int StepNumber;
		/// <summary>
		/// Entries must not be null, since each Soilder is read directly.
		/// </summary>
		public SupportTeam[] SupportSoilders;
	}

	//Final step music
	public AudioClip FinalStepMusic;

	/*
	 * 	X = StepNumber
	 * 	XXXXX|XXXXX|
	 * 		 |__x__| EnemyGroup----EnemyGroup----
	 * 		 |_____|	/\ --	|
	 * 		 |_____| BlockWall	\/ --  Flag
	 */
	public LevelsSteps[] LevelSteps;

	/// <summary>
	/// Searched on every step load; an empty array sends no orders.
	/// </summary>
	public SupportTeamSteps[] SupportSoildersSteps;

	//the saving game data
	public string GameData;

	////////////////////////////

	//	▀▄▀ ▄▀▄ █▀▄ █ ▄▀▄ █▄▄ █   █▀▀ █▀
	//	█ █ █▀█ █▀▄ █ █▀█ █▄█ █▄▄ ██▄ ▄█

	////////////////////////////
	
	//count the enemies in the line
	private int KilledEnemiesCount;
	//to be added later when death
	private int CurrentMembersInTheGroup;

	//The current game started
	private Transform CurrentGroupActivated;

	/// <summary>
	/// Set but never read in this class.
	/// </summary>
	private bool StageStarted;

	////////////////////////////

	//	█ █ █▀▀ █▀▄▀█ ▄▀▄ █▀▄
	//	▀▄▀ ██▄ █ ▀ █ █▀█ █▄▀

	////////////////////////////

	void Start () 
	{
		// Nothing is activated until StartLoadingStage runs.
		StageStarted = false;
	}

	////////////////////////////

	//	  ▀ ▀█ █▀█ █   █▀▀   ██▀ █ █ █▄ █ █▀▀ ▀█▀ ▄▀▄ █▄ █
	//	  █ ▄█ █▀▀ █▄▄ ██▄   █▄▄ █▄█ █ ▀█ █▄▄  █  █▀█ █ ▀█

	////////////////////////////

	//StartLoadingStage
	public void StartLoadingStage()
	{
		//Go on all the levels and destroy them based on the current stage step number
		for(int i = 0; i < LevelSteps.Length; i++)
		{
			//if this step is minor of the current stage steps
			if(LevelSteps[i].StepNumber == StagesManager.instance.StageCurrentStep)
			{
				//hide the object that should be hide when the step is loaded
				if(LevelSteps[i].HideObjects.Length > 0)
				for(int h = 0; h < LevelSteps[i].HideObjects.Length; h ++)
				{
					// Hide entries may be null, but show entries may not.
					if(LevelSteps[i].HideObjects[h] != null)
						LevelSteps[i].HideObjects[h].gameObject.SetActive(false);
				}

				//show the object that should be show when the step is loaded
				if(LevelSteps[i].ShowObjects.Length > 0)
				for(int s = 0; s < LevelSteps[i].ShowObjects.Length; s ++)
				{
					// A null entry in ShowObjects throws here.
					LevelSteps[i].ShowObjects[s].gameObject.SetActive(true);
				}

				//check the current step in support soilders since we need to move soilders group
				for(int sst = 0; sst < SupportSoildersSteps.Length; sst++)
				{
					// Soldiers get their orders before the enemy group is activated, using its
					// transform as the enemy target.
					if(SupportSoildersSteps[sst].StepNumber == StagesManager.instance.StageCurrentStep)
					{
						//allow soilders to perform actions
						for(int i4 = 0; i4 < SupportSoildersSteps[sst].SupportSoilders.Length; i4++)
						{
							// This throws if the soldier lacks ArmySoilder.
							SupportSoildersSteps[sst].SupportSoilders[i4].Soilder.GetComponent<ArmySoilder>().MoveAndDoAction(SupportSoildersSteps[sst].SupportSoilders[i4].TargetPlace, SupportSoildersSteps[sst].SupportSoilders[i4].Attacking, LevelSteps[i].EnemyGroup != null ? LevelSteps[i].EnemyGroup.transform : null);
						}
					}
				}


				//all daesh has a target now!
				if(LevelSteps[i].EnemyGroup != null)
				{
					// Each direct child gets the support group as its target; children with
					// neither component are left alone.
					LevelSteps[i].EnemyGroup.SetActive(true);

					//find neemy soilders only to add group targets
					for(int i2 = 0; i2 < LevelSteps[i].EnemyGroup.transform.childCount; i2++)
					{
						//send group order to nemey army
						if(LevelSteps[i].EnemyGroup.transform.GetChild(i2).GetComponent<DaeshSoilder>())
						{
							// A step without support soldiers leaves enemy targets as they were.
							if(LevelSteps[i].SoildersGroup != null)
								LevelSteps[i].EnemyGroup.transform.GetChild(i2).GetComponent<DaeshSoilder>().GroupEnemyTarget = LevelSteps[i].SoildersGroup.transform;

						//mini gun soilders
						}else if(LevelSteps[i].EnemyGroup.transform.GetChild(i2).GetComponent<Minigun_Soilder>())
						{
							// Minigun enemies take a separate field for the same target.
							if(LevelSteps[i].SoildersGroup != null)
								LevelSteps[i].EnemyGroup.transform.GetChild(i2).GetComponent<Minigun_Soilder>().GroupTargets = LevelSteps[i].SoildersGroup.transform;
						}


					}
				}
				//hide the older group support
				if(i - 1 >= 0)
				if(LevelSteps[i - 1].SoildersGroup != null)
					LevelSteps[i - 1].SoildersGroup.SetActive(false);

				//count enemies in the group
				KilledEnemiesCount = 0;
				// A step without an EnemyGroup keeps the counter and the current group as they were.
				if(LevelSteps[i].EnemyGroup != null)
				{
					EnemiesSoilderCount.text = KilledEnemiesCount.ToString() + " / " + LevelSteps[i].EnemyGroup.transform.childCount.ToString();

					//save it to the current group activated to interact with it until it dead
					CurrentGroupActivated = LevelSteps[i].EnemyGroup.transform;
					// Each direct child counts as one enemy to kill, whatever component it carries.
					CurrentMembersInTheGroup = CurrentGroupActivated.childCount;
				}

				
				//enable the enemy group and the soilders
				if(LevelSteps[i].SoildersGroup != null)
					LevelSteps[i].SoildersGroup.SetActive(true);

				//show the blocks as a wall
				if(LevelSteps[i].BlockWall != null)
					LevelSteps[i].BlockWall.SetActive(true);


				//fix the player position using Prev pos
				if(i > 0)
				if(LevelSteps[i - 1].PlayerPos != null)
				{
					// The player is placed at the previous step's PlayerPos when a stage resumes.
					GameObject.FindWithTag("Player").transform.position = LevelSteps[i - 1].PlayerPos.position;
					GameObject.FindWithTag("Player").transform.rotation = LevelSteps[i - 1].PlayerPos.rotation;
				}

				//play the final music if exists
				if(LevelSteps.Length - 1 == i)
				if(FinalStepMusic != null)
					SoundManager.instance.CreateNewSound(transform.position, FinalStepMusic, 1, true, false, 0);

						//show blocks for steps older than the current stage
			}else if(LevelSteps[i].StepNumber < StagesManager.instance.StageCurrentStep)
			{
				//hide blockWall
				if(LevelSteps[i].BlockWall != null)
					LevelSteps[i].BlockWall.SetActive(false);
				
				//change the flag red to white
				if(LevelSteps[i].Flag != null)
					LevelSteps[i].Flag.material.mainTexture = FlagTexture;
				
			}
		}
		
		//stage has been started
		StageStarted = true;
	}


	////////////////////////////

	//	▄▀▀  ▄▀▄ █   █ ▄▀▀ █▀▀
	//	▀▄▄▄ ▀▄▀ █▄▄ █ ▀▄▄ ██▄

	////////////////////////////

	//This function will be called when the stage step is finished
	public void SaveGame()
	{
		// Opens the current step, then either ends the stage or advances the checkpoint.
		print("stage 2 save game");
		//let's open the flag on the current step.
		for(int i = 0; i < LevelSteps.Length; i++)
		{
			// Only steps matching the current step number are opened.
			if(LevelSteps[i].StepNumber == StagesManager.instance.StageCurrentStep)
			{
				//hide the blocks that has been opened
				if(LevelSteps[i].BlockWall != null)
					LevelSteps[i].BlockWall.SetActive(false);
				
				//open flag
				if(LevelSteps[i].Flag != null)
					LevelSteps[i].Flag.transform.parent.GetComponent<Animation>().Play();
			}
		}
		
		//So, you finished this stage. Now go to the next one.
		if(StagesManager.instance.StageCurrentStep + 1 > LevelSteps.Length)
		{
			// The last step waits 8 seconds before changing stage.
			Invoke("GoToNextStage", 8);
		}else
		{
			// Earlier steps are saved and the next one loads at once.
			SaveCurrentPoint();
		}
	}

	///// GO to next stage
	private void GoToNextStage()
	{
		// This assumes the Player has an AudioSource.
		GameObject.FindWithTag("Player").GetComponent<AudioSource>().Stop();

		// The menu opens before timeScale is reset.
		GamePlayMenuManager.instance.OpenGamePlayMenu();

		// Time is set back to normal speed in case it was paused.
		Time.timeScale = 1;

		// The stage change is handed to StagesManager.
		StagesManager.instance.OpenNewStage();
	}

	/// <summary>
	/// The step is incremented before SavePoint, so the saved checkpoint is the step about to
	/// begin.
	/// </summary>
	private void SaveCurrentPoint()
	{
		//Save point in stage manager
		StagesManager.instance.StageCurrentStep ++;
		//save point in player prefs
		StagesManager.instance.SavePoint(); 

		// The next step is loaded from the new step number.
		LoadNextStep();
	}

	/// <summary>
	/// Like StartLoadingStage, this points the enemies at the step's support group, but it leaves
	/// the old support group active.
	/// </summary>
	private void LoadNextStep()
	{
		// Steps are matched by StepNumber.
		for(int i = 0; i < LevelSteps.Length; i++)
		{
			if(LevelSteps[i].StepNumber == StagesManager.instance.StageCurrentStep)
			{
				//hide the object that should be hide when the step is loaded
				if(LevelSteps[i].HideObjects.Length > 0)
					for(int h = 0; h < LevelSteps[i].HideObjects.Length; h ++)
				{
					// Null entries in HideObjects are skipped.
					if(LevelSteps[i].HideObjects[h] != null)
						LevelSteps[i].HideObjects[h].gameObject.SetActive(false);
				}
				
				//show the object that should be show when the step is loaded
				if(LevelSteps[i].ShowObjects.Length > 0)
					for(int s = 0; s < LevelSteps[i].ShowObjects.Length; s ++)
				{
					// A null entry in ShowObjects throws here.
					LevelSteps[i].ShowObjects[s].gameObject.SetActive(true);
				}
				
				//check the current step in support soilders since we need to move soilders group
				for(int sst = 0; sst < SupportSoildersSteps.Length; sst++)
				{
					// Support orders reference this step's EnemyGroup, or none when it is not assigned.
					if(SupportSoildersSteps[sst].StepNumber == StagesManager.instance.StageCurrentStep)
					{
						//allow soilders to perform actions
						for(int i4 = 0; i4 < SupportSoildersSteps[sst].SupportSoilders.Length; i4++)
						{
							// This throws if the soldier lacks ArmySoilder.
							SupportSoildersSteps[sst].SupportSoilders[i4].Soilder.GetComponent<ArmySoilder>().MoveAndDoAction(SupportSoildersSteps[sst].SupportSoilders[i4].TargetPlace, SupportSoildersSteps[sst].SupportSoilders[i4].Attacking, LevelSteps[i].EnemyGroup != null ? LevelSteps[i].EnemyGroup.transform : null);
						}
					}
				}

				//count enemies in the group
				KilledEnemiesCount = 0;
				if(LevelSteps[i].EnemyGroup != null)
				{
					// The counter is set before the group is activated.
					EnemiesSoilderCount.text = KilledEnemiesCount.ToString() + " / " + LevelSteps[i].EnemyGroup.transform.childCount.ToString();

					//enable the enemy group and the soilders
					LevelSteps[i].EnemyGroup.SetActive(true);

					//all daesh has a target now!
					if(LevelSteps[i].SoildersGroup != null)
					for(int i2 = 0; i2 < LevelSteps[i].EnemyGroup.transform.childCount; i2++)
					{
						if(LevelSteps[i].EnemyGroup.transform.GetChild(i2).GetComponent<DaeshSoilder>())
							LevelSteps[i].EnemyGroup.transform.GetChild(i2).GetComponent<DaeshSoilder>().GroupEnemyTarget = LevelSteps[i].SoildersGroup.transform;
						else if(LevelSteps[i].EnemyGroup.transform.GetChild(i2).GetComponent<Minigun_Soilder>())
							LevelSteps[i].EnemyGroup.transform.GetChild(i2).GetComponent<Minigun_Soilder>().GroupTargets = LevelSteps[i].SoildersGroup.transform;
					}

					//save it to the current group activated to interact with it until it dead
					CurrentGroupActivated = LevelSteps[i].EnemyGroup.transform;
					// The countdown is taken from the child count at load time.
					CurrentMembersInTheGroup = CurrentGroupActivated.childCount;
				}
				// The support group is optional.
				if(LevelSteps[i].SoildersGroup != null)
					LevelSteps[i].SoildersGroup.SetActive(true);

				//show the blocks as a wall
				if(LevelSteps[i].BlockWall != null)
					LevelSteps[i].BlockWall.SetActive(true);

				// Reaching the last step starts looping music.
				if(LevelSteps.Length - 1 == i)
				if(FinalStepMusic != null)
					SoundManager.instance.CreateNewSound(transform.position, FinalStepMusic, 1, true, false, 0);




			}
		}
	}

	////////////////////////////

	//	▄▀▄ █▄ █ ██▀   ▄▀▄ █▀▀   ▀█▀ █ █ █▀▀   █▀▀  █▄ █ █▀▀ █▀▄ █ █ █ █  █
	//	▀▄▀ █ ▀█ █▄▄   ▀▄▀ █▀     █  █▀█ ██▄   ██▄  █ ▀█ ██▄ █▀▄ ▀▄▀ █▄█ █▄▄

	////////////////////////////

	//count down the current members of the current Group Activated
	private void OneOfEnemyMembersKilled()
	{
		// Every kill must be reported exactly once, or the count never reaches zero.
		CurrentMembersInTheGroup --;
		// The display shows killed / total.
		KilledEnemiesCount ++;

		//count enemies in the group
		EnemiesSoilderCount.text = KilledEnemiesCount.ToString() + " / " + (KilledEnemiesCount + CurrentMembersInTheGroup).ToString();

		//no enemy left in the group. Move to next step
		if(CurrentMembersInTheGroup == 0 && PlayerHealth.instance.PlayerAlive == true)
		{
			// A dead player's last kill does not advance the step.
			Invoke("SaveGame", 2);
		}
	}
}
