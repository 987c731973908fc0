using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the numbered steps of stage 1; killing every member of an enemy group opens the next step.
/// </summary>
public class Stage_1_Manager : MonoBehaviour 
{
	/// <summary>
	/// White flag texture set on steps already passed when a stage loads.
	/// </summary>
	public Texture2D FlagTexture;
	
	public Text EnemiesSoilderCount;
	
	/// <summary>
	/// StepNumber is matched against StagesManager.StageCurrentStep; the code assumes the array is
	/// sorted with StepNumber i+1 at index i.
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
	
	void Start()
	{
		// Steps start only through StartLoadingStage, not here.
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
				//enable the enemy group and the soilders
				if(LevelSteps[i].EnemyGroup != null)
					LevelSteps[i].EnemyGroup.SetActive(true);
					
					//disable the support group
					
						//older group support
					if(i - 1 >= 0)
					if(LevelSteps[i - 1].SoildersGroup != null)
						LevelSteps[i - 1].SoildersGroup.SetActive(false);
						
						//new group support
					if(LevelSteps[i].SoildersGroup != null)
						LevelSteps[i].SoildersGroup.SetActive(true);
				
				//show the blocks as a wall
				if(LevelSteps[i].BlockWall != null)
					LevelSteps[i].BlockWall.SetActive(true);
					
					//count enemies in the group
				KilledEnemiesCount = 0;
				// A step without an EnemyGroup keeps the counter and the current group as they were.
				if(LevelSteps[i].EnemyGroup != null)
				{
					EnemiesSoilderCount.text = KilledEnemiesCount.ToString() + " / " + LevelSteps[i].EnemyGroup.transform.childCount.ToString();
					
					
					//save it to the current group activated to interact with it until it dead
					CurrentGroupActivated = LevelSteps[i].EnemyGroup.transform;
					// Each direct child counts as one enemy, so non-enemy children would block
					// completion.
					CurrentMembersInTheGroup = CurrentGroupActivated.childCount;
				}
				
				//fix the player position using Prev pos
				if(i > 0)
				if(LevelSteps[i - 1].PlayerPos != null)
				{
					// A resumed game places the player at the previous step's PlayerPos.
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
		print("stage 1 save game");
		//let's open the flag on the current step.
		for(int i = 0; i < LevelSteps.Length; i++)
		{
			// Only the current step changes here; a step number that matches nothing leaves the
			// level unchanged.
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
			// Completing the last step (StageCurrentStep equals Length) waits 8 seconds,
			// presumably for the flag animation, before changing stage.
			Invoke("GoToNextStage", 8);
		}else
		{
			// On any earlier step the checkpoint is saved at once.
			SaveCurrentPoint();
		}
	}
	
	///// GO to next stage
	private void GoToNextStage()
	{
		// This assumes the Player has an AudioSource.
		GameObject.FindWithTag("Player").GetComponent<AudioSource>().Stop();
		
		// The menu opens first, and timeScale is then reset in case the menu paused the game.
		GamePlayMenuManager.instance.OpenGamePlayMenu();
		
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
		
		LoadNextStep();
	}
	
	/// <summary>
	/// Unlike StartLoadingStage, this leaves the previous support group active and does not move
	/// the player.
	/// </summary>
	private void LoadNextStep()
	{
		for(int i = 0; i < LevelSteps.Length; i++)
		{
			if(LevelSteps[i].StepNumber == StagesManager.instance.StageCurrentStep)
			{
				//enable the enemy group and the soilders
				if(LevelSteps[i].EnemyGroup != null)
					LevelSteps[i].EnemyGroup.SetActive(true);
				// Support soldiers and the block wall are optional per step.
				if(LevelSteps[i].SoildersGroup != null)
					LevelSteps[i].SoildersGroup.SetActive(true);
				
				//show the blocks as a wall
				if(LevelSteps[i].BlockWall != null)
					LevelSteps[i].BlockWall.SetActive(true);
				
				// Reaching the last step starts a looping music track that is never stopped here.
				if(LevelSteps.Length - 1 == i)
				if(FinalStepMusic != null)
					SoundManager.instance.CreateNewSound(transform.position, FinalStepMusic, 1, true, false, 0);	
					
				//count enemies in the group
				KilledEnemiesCount = 0;
				if(LevelSteps[i].EnemyGroup != null)
				{
					// The counter starts at killed / total.
					EnemiesSoilderCount.text = KilledEnemiesCount.ToString() + " / " + LevelSteps[i].EnemyGroup.transform.childCount.ToString();
					
					//save it to the current group activated to interact with it until it dead
					CurrentGroupActivated = LevelSteps[i].EnemyGroup.transform;
					// The countdown is taken from the child count at load time.
					CurrentMembersInTheGroup = CurrentGroupActivated.childCount;
				}
				
				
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
		// Called by name, presumably via SendMessage; every kill must be reported exactly once.
		CurrentMembersInTheGroup --;
		// The display below shows killed / total as at load. Example: 3 enemies, one killed,
		// shows "1 / 3".
		KilledEnemiesCount ++;
		
		//count enemies in the group
		EnemiesSoilderCount.text = KilledEnemiesCount.ToString() + " / " + (KilledEnemiesCount + CurrentMembersInTheGroup).ToString();
		
		//no enemy left in the group. Move to next step
		if(CurrentMembersInTheGroup == 0 && PlayerHealth.instance.PlayerAlive == true)
		{
			// Finishing a group while the player is dead never advances the step.
			Invoke("SaveGame", 2);
		}
	}
}
