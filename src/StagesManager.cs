/*
 * Holds the progress of one stage and stores the progress of all stages in PlayerPrefs under
 * MainMenuManager.saveGameName, as one string with a '|'-terminated record per stage. On Start it
 * restores the current step, the Fasel number, and the player's weapons and ammo. It then sends
 * StartLoadingStage to the components on its own GameObject, so a stage manager there can build
 * the scene. SavePoint and OpenNewStage write progress, and NextStage, LoseStage and the win
 * window end the stage.
 */
using UnityEngine;

public class StagesManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so components can use it from their Start.
	/// </summary>
	public static StagesManager instance = null;
	/// <summary>
	/// When true, a saved Fasel number is not applied in LoadGame.
	/// </summary>
	public static bool StartFromStagesWindow;
	public int NumberOfThisStage = 1;
	/// <summary>
	/// Restored in LoadGame; stage managers compare it with StepNumber.
	/// </summary>
	public int StageCurrentStep = 1;
	public GameObject SplashScreenOfNextStage;
	public MainMenuManager.SaveGameInformation SaveGameInfo;
	public GameObject Window_WinStage, Window_LoseStage;
	/// <summary>
	/// Scene number read by StartStage.
	/// </summary>
	int StartNextStageNumber = 1;
	
	void Awake ()
	{
	instance = this;
	}
	
	void Start () {
		
		LoadGame ();
	}
	
	public void SavePoint () {
		// SaveGame below rebuilds this entry with the step, Fasel number and weapons before
		// writing.
		SaveGameInfo.Stage_Steps [NumberOfThisStage - 1] = StageCurrentStep + "";
		SaveGame ();

	}

	public void NextStage () {
		print ("Stage Finished go to next one");
		// Stages 1 to 6 load "Stage_" plus the next number after 2 seconds behind the splash
		// screen; stage 7 loads "MainMenu".
		if (NumberOfThisStage < 7) {
			StartNextStageNumber = NumberOfThisStage + 1;
			SplashScreenOfNextStage.SetActive (true);
			Invoke ("StartStage", 2);
		}else {
			Invoke ("GameCompleted", 2);
			print ("Game Completed");
		}
		SaveGame ();
	}
	
	void StartStage () {
		Application.LoadLevel ("Stage_" + StartNextStageNumber);
	}

	void GameCompleted () {
		Application.LoadLevel ("MainMenu");
	}
	
	void LoadGame () {
		
		if (PlayerPrefs.GetString (MainMenuManager.saveGameName) != string.Empty) {
			// Needs at least Stage_Steps.Length pieces. Each piece is "step;Fasel;weapons", or
			// just a step number for a freshly opened stage.
			string[] AllData = PlayerPrefs.GetString (MainMenuManager.saveGameName).Split ("|" [0]);
			for (int i = 0; i < SaveGameInfo.Stage_Steps.Length; i++) {
				SaveGameInfo.Stage_Steps [i] = AllData [i];
			}
			string[] StageStep = SaveGameInfo.Stage_Steps [NumberOfThisStage - 1].Split (";" [0]);
			StageCurrentStep = int.Parse (StageStep [0]);

			// Starting from the stages window keeps the Fasel number chosen there.
			if (!StartFromStagesWindow && StageStep.Length > 1) {

				MainMenuManager.ChosedFaselNumber = int.Parse (StageStep [1]);

			}

			ChosedTextureOfTheFasel ();

			// For example, "0^90^30/4^20^10/" splits into two entries plus a trailing empty piece,
			// which Length - 1 skips; weapon 0 gets 90 stored and 30 loaded bullets.
			if (StageCurrentStep > 1) {
				string[] WeaponUsed = StageStep [2].Split ("/" [0]);
				PlayerShooting.instance.WeaponAllowToUse = new int[WeaponUsed.Length - 1];
				for (int i = 0; i < WeaponUsed.Length - 1; i++) {
					string[] WeaponUsedDetails = WeaponUsed [i].Split ("^" [0]);
					PlayerShooting.instance.WeaponAllowToUse [i] = int.Parse (WeaponUsedDetails [0]);
					PlayerShooting.instance.Weapons.GetChild (int.Parse (WeaponUsedDetails [0])).GetComponent<WeaponDetails> ().ShootingOptions.BulletsStores = int.Parse (WeaponUsedDetails [1]);
					PlayerShooting.instance.Weapons.GetChild (int.Parse (WeaponUsedDetails [0])).GetComponent<WeaponDetails> ().currentBullets = int.Parse (WeaponUsedDetails [2]);
				}
			} else {
				// At step 1 every weapon starts with full bullets.
				for (int i = 0; i < PlayerShooting.instance.Weapons.childCount; i++) {
					PlayerShooting.instance.Weapons.GetChild (i).GetComponent<WeaponDetails> ().CurrentBulletToMaxCount ();
					
				}
			}
		}else {
			// Without a save, every weapon starts full.
			for (int i = 0; i < PlayerShooting.instance.Weapons.childCount; i++) {
				PlayerShooting.instance.Weapons.GetChild (i).GetComponent<WeaponDetails> ().CurrentBulletToMaxCount ();
				
			}
		}
		// Sent after the step is restored, so StartLoadingStage sees the saved value.
		transform.SendMessage ("StartLoadingStage", SendMessageOptions.DontRequireReceiver);
		PlayerShooting.instance.Weapons.GetChild(0).GetComponent<WeaponDetails>().ShowThisWeapon();
		// Requires WeaponAllowToUse to hold at least one entry.
		PlayerShooting.instance.SwitchToTheWeapon (PlayerShooting.instance.WeaponAllowToUse[0]);


	}

	void ChosedTextureOfTheFasel () {
		print ("Fasel: " + MainMenuManager.ChosedFaselNumber);
	}

	public void OpenNewStage () {
		if (NumberOfThisStage < 7) {
			print ("New Stage has been opened");	
			// Index NumberOfThisStage is the next stage's entry, unlocked at step 1; the other
			// records are written as they stand.
			SaveGameInfo.Stage_Steps [NumberOfThisStage] = "1";
			string NewGameData = string.Empty;
			for (int i = 0; i < SaveGameInfo.Stage_Steps.Length; i++) {
				NewGameData = NewGameData + SaveGameInfo.Stage_Steps [i] + "|";
			}
			PlayerPrefs.SetString (MainMenuManager.saveGameName, NewGameData);
			
		}
		Window_WinStage.SetActive (true);

	}
	
	void SaveGame () {
		string StageStepData = string.Empty;
		string WeaponsCurrentData = string.Empty;
		for (int i = 0; i < PlayerShooting.instance.WeaponAllowToUse.Length; i++) {
			int CurrentWeaponNumber = PlayerShooting.instance.WeaponAllowToUse [i];
			string WeaponStoreBullet = PlayerShooting.instance.Weapons.GetChild (CurrentWeaponNumber).GetComponent<WeaponDetails> ().ShootingOptions.BulletsStores.ToString ();
			string WeaponCurrentBullet = PlayerShooting.instance.Weapons.GetChild (CurrentWeaponNumber).GetComponent<WeaponDetails> ().currentBullets.ToString ();
			// Each allowed weapon adds "index^stored^loaded/", so the record looks like
			// "3;2;0^90^30/".
			WeaponsCurrentData = WeaponsCurrentData + CurrentWeaponNumber + "^" + WeaponStoreBullet + "^" + WeaponCurrentBullet + "/";
		}
		StageStepData = StageCurrentStep + ";" + MainMenuManager.ChosedFaselNumber + ";" + WeaponsCurrentData;
		SaveGameInfo.Stage_Steps [NumberOfThisStage - 1] = StageStepData;
		string NewGameData = string.Empty;
		for (int i = 0; i < SaveGameInfo.Stage_Steps.Length; i++) {
			// Every record, the last included, ends with '|'.
			NewGameData = NewGameData + SaveGameInfo.Stage_Steps [i] + "|";
		}
		PlayerPrefs.SetString (MainMenuManager.saveGameName, NewGameData);
	}

	public void LoseStage () {
		Window_LoseStage.SetActive (true);
	}

	public void CurrentBulletsLeft (int bulletsRemained) {
		// Forwarded to any component on this GameObject that has CheckBulletsShooted; none is
		// required.
		transform.SendMessage ("CheckBulletsShooted", bulletsRemained, SendMessageOptions.DontRequireReceiver);
	}

}
