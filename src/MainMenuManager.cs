/*
 * Main menu controller. On the first start of a run it plays the intro animation and applies the
 * saved quality settings; the static FirstStart persists across scene loads, so later visits only
 * restart the music. Settings are stored as "shadows|textures" and progress as one entry per stage
 * joined by "|". A stage is started through ContinueGame, or through OpenStagesButton,
 * ChosedStage, the delayed ConinueWithChosedStage, an optional start-over confirmation and
 * ChosedFasel, which saves and then loads "Stage_N" after one second. Escape closes the topmost
 * open window in a fixed order and otherwise opens the quit window.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour {

	public RawImage LoadingScreen;
	public GameObject Menu;
	public GameObject CompanyLogo;
	public GameObject GameLogo;
	public Button ContinueButton;

	public GameObject SettingsWindow;
	public GameObject SettingsWindowControlls;
	public GameObject AboutWindow;
	public GameObject StagesWindow;
	public GameObject ShowConfirmStartOver;
	public GameObject FaselsWindow;
	public GameObject QuitWindow;
	public Transform StagesButtons;
	public Transform StagesPointers;
	public int ChosedStageNumber;

	public Texture2D[] LoadingScreenTexture;

	/// <summary>
	/// 1-based number, as a string, of the last stage with a non-empty saved entry.
	/// </summary>
	public string FinalStageUserReached="1";

	public static bool FirstStart=true;
	public static string saveGameName="CG_Game";
	public static string saveSettingsGame="CG_Game_Settings";

	public SettingButtons[] SettingsTexturesButtons;
	public SettingButtons[] SettingsShadowsButtons;
	private int ShadowsQuality=1;
	private int TexturesQuality=1;
	[System.Serializable]
	public struct SaveGameInformation{
		public string[] Stage_Steps;
	}
	[System.Serializable]
	public struct SettingButtons{
		public RawImage Button;
		public Texture2D Normal;
		public Texture2D Pressed;
	}

	public SaveGameInformation SaveGameInfo;
	public static int ChosedFaselNumber=1;
	public AudioClip Sound_Back;

	private bool startStageOver;

	void Start () {
		Screen.lockCursor=false;

		if(FirstStart){
			FirstStart=false;
			Menu.GetComponent<Animation>().Play();
			LoadSettings();
		}else{
			PlayMusicBackground();
		}
		Time.timeScale=1;

		StagesWindow.SetActive(false);
		FaselsWindow.SetActive(false);
		LoadingScreen.gameObject.SetActive(false);

		LoadGame();

	}

	private void PlayMusicBackground(){
		AudioListener.pause=false;
		GetComponent<AudioSource>().Play();
	}
	public void PlayBackSound(){
		SoundManager.instance.CreateNewSound (transform.position, Sound_Back, 1f, false, true, 0);
	}

	public void LoadSettings(){
		// No saved key yields an empty string, which keeps the defaults of 1 and 1. A saved "2|0"
		// gives high shadows and low textures.
		string[] SettingsSavedGame=PlayerPrefs.GetString(saveSettingsGame).Split("|"[0]);
		if(PlayerPrefs.GetString(saveSettingsGame)!=string.Empty){
			ShadowsQuality=int.Parse(SettingsSavedGame[0]);
			TexturesQuality=int.Parse(SettingsSavedGame[1]);
		}
		
		// Applying each value also rewrites the settings save.
		Settings_Button_Shadows(ShadowsQuality);
		Settings_Button_Texture(TexturesQuality);
		
	}
	public void Settings_Button_Texture(int value){
		TexturesQuality=value;
		// The value 0 drops two mip levels, 1 drops one level and 2 gives full resolution.
		if(value==0){
			QualitySettings.masterTextureLimit=2;
		}else if(value==1){
			QualitySettings.masterTextureLimit=1;
		}else if(value==2){
			QualitySettings.masterTextureLimit=0;
		}
		
		// Button i shows its Pressed texture when i equals the chosen value.
		if(SettingsWindow.activeSelf){
			for(int i=0; i<SettingsTexturesButtons.Length; i++){
				if(i==value){
					SettingsTexturesButtons[i].Button.texture=SettingsTexturesButtons[i].Pressed;
				}else{
					SettingsTexturesButtons[i].Button.texture=SettingsTexturesButtons[i].Normal;
				}
			}
		}
		
		Settings_Save();
	}
	public void Settings_Button_Shadows(int value){
		ShadowsQuality=value;
		if(value==0){
			QualitySettings.shadowResolution=ShadowResolution.Low;
			// A shadow distance of 0 draws no shadows.
			QualitySettings.shadowDistance=0;
		}else if(value==1){
			QualitySettings.shadowResolution=ShadowResolution.Medium;
			QualitySettings.shadowDistance=80;
		}else if(value==2){
			QualitySettings.shadowResolution=ShadowResolution.High;
			QualitySettings.shadowDistance=150;
		}
		
		if(SettingsWindow.activeSelf){
			for(int i=0; i<SettingsShadowsButtons.Length; i++){
				if(i==value){
					SettingsShadowsButtons[i].Button.texture=SettingsShadowsButtons[i].Pressed;
				}else{
					SettingsShadowsButtons[i].Button.texture=SettingsShadowsButtons[i].Normal;
				}
			}
		}
		
		Settings_Save();
	}
	
	private void Settings_Save(){
		PlayerPrefs.SetString(saveSettingsGame, ShadowsQuality+"|"+TexturesQuality);
	}
	
	private void LoadGame(){
		if(PlayerPrefs.GetString(saveGameName)!=string.Empty){
			string[] SavedGame=PlayerPrefs.GetString(saveGameName).Split("|"[0]);
			// The saved string ends with "|", so the split has one extra empty item. With three
			// stages, "1;2|1;1||" gives FinalStageUserReached "2".
			for(int i=0;i<SaveGameInfo.Stage_Steps.Length; i++){
				SaveGameInfo.Stage_Steps[i]=SavedGame[i];
				if(SaveGameInfo.Stage_Steps[i]!=string.Empty){
					FinalStageUserReached=(i+1).ToString();
				}
			}
		}else{
			// Without a save there is nothing to continue.
			ContinueButton.interactable=false;
		}
		
	}
	
	public void ContinueGame(){
		ChosedStageNumber=int.Parse(FinalStageUserReached);
		// Loading textures are indexed by stage number minus 1.
		LoadingScreen.texture=LoadingScreenTexture[ChosedStageNumber-1];
		LoadingScreen.gameObject.SetActive(true);
		Invoke("StartStageNumber", 1);
	}
	
	public void OpenStagesButton(){
		// The pointer marks the reached stage, and buttons up to that stage are unlocked.
		// StagesButtons needs at least as many children as StagesPointers.
		for(int i=0; i<StagesPointers.childCount; i++){
			if(i==int.Parse(FinalStageUserReached)-1){
				StagesPointers.GetChild(i).gameObject.SetActive(true);
			}else{
				StagesPointers.GetChild(i).gameObject.SetActive(false);
			}
			if(i<=int.Parse(FinalStageUserReached)-1){
				StagesButtons.GetChild(i).GetComponent<Button>().interactable=true;
			}else{
				StagesButtons.GetChild(i).GetComponent<Button>().interactable=false;
			}
		}
		StagesWindow.SetActive(true);
	}
	public void ChosedStage(int num){
		// Cancelling the pending call makes quick repeated taps keep only the last choice.
		CancelInvoke("ConinueWithChosedStage");
		ChosedStageNumber=num;
		
		for(int i=0; i<StagesPointers.childCount; i++){
			if(i==num-1){
				StagesPointers.GetChild(i).gameObject.SetActive(true);
			}else{
				StagesPointers.GetChild(i).gameObject.SetActive(false);
			}
		}
		
		Invoke("ConinueWithChosedStage", 1.5f);
	}
	private void ConinueWithChosedStage(){

		// Any non-empty entry other than "1" asks whether to start over. An empty entry forces a
		// start-over. "1" opens the fasel window directly.
		if(SaveGameInfo.Stage_Steps[ChosedStageNumber-1]!="1" && SaveGameInfo.Stage_Steps[ChosedStageNumber-1]!="" && SaveGameInfo.Stage_Steps[ChosedStageNumber-1]!=string.Empty){
			ShowConfirmStartOver.SetActive(true);
		}else{
			if(SaveGameInfo.Stage_Steps[ChosedStageNumber-1]=="" || SaveGameInfo.Stage_Steps[ChosedStageNumber-1]==string.Empty){
				startStageOver=true;
			}
			FaselsWindow.SetActive(true);
		}
	}
	
	public void StartStagFromBeginning(bool value){
		startStageOver=value;
		FaselsWindow.SetActive(true);
	}
	
	public void ChosedFasel(int num){
		ChosedFaselNumber=num;
		
		LoadingScreen.texture=LoadingScreenTexture[ChosedStageNumber-1];
		LoadingScreen.gameObject.SetActive(true);
		
		if(startStageOver){
			// Starting over records "1;" plus the fasel, for example "1;2" for fasel 2.
			SaveGameInfo.Stage_Steps[ChosedStageNumber-1]="1;"+ChosedFaselNumber;
		}
		startStageOver=false;
		string textSave=string.Empty;
		// Rebuilds the progress string with a trailing "|" after every entry.
		for(int i=0; i<SaveGameInfo.Stage_Steps.Length; i++){
			textSave=textSave+SaveGameInfo.Stage_Steps[i]+"|";
		}
		PlayerPrefs.SetString(saveGameName, textSave);
		
		StagesManager.StartFromStagesWindow=true;
		Invoke("StartStageNumber", 1);
	}
	
	
	public void StartStageNumber(){
		StartStage(ChosedStageNumber.ToString());
	}
	
	private void StartStage(string StageNumber){
		Application.LoadLevel("Stage_"+StageNumber);
	}
	
	
	void Update () {
	
		// Windows close in this order: About, Controls, Settings, Fasels, Stages (which also
		// cancels a pending stage choice), then Quit. If none is open, Quit opens.
		if(Input.GetKeyDown( KeyCode.Escape )){
			if(AboutWindow.activeSelf){
				AboutWindow.SetActive(false);
				SoundManager.instance.CreateNewSound (transform.position, Sound_Back, 1f, false, true, 0);
				return;
			}
			if(SettingsWindowControlls.activeSelf){
				SettingsWindowControlls.SetActive(false);
				SoundManager.instance.CreateNewSound (transform.position, Sound_Back, 1f, false, true, 0);
				return;
			}
			if(SettingsWindow.activeSelf){
				SettingsWindow.SetActive(false);
				SoundManager.instance.CreateNewSound (transform.position, Sound_Back, 1f, false, true, 0);
				return;
			}
			if(FaselsWindow.activeSelf){
				FaselsWindow.SetActive(false);
				SoundManager.instance.CreateNewSound (transform.position, Sound_Back, 1f, false, true, 0);
				return;
			}
			if(StagesWindow.activeSelf){
				CancelInvoke("ConinueWithChosedStage");
				StagesWindow.SetActive(false);
				SoundManager.instance.CreateNewSound (transform.position, Sound_Back, 1f, false, true, 0);
				return;
			}
			if(QuitWindow.activeSelf){
				QuitWindow.SetActive(false);
				SoundManager.instance.CreateNewSound (transform.position, Sound_Back, 1f, false, true, 0);
				return;
			}
			QuitWindow.SetActive(true);
			SoundManager.instance.CreateNewSound (transform.position, Sound_Back, 1f, false, true, 0);
			return;
		}
	}
	
	
	public void CallWebsite(string link){
		Application.OpenURL(link);
	}
	
	public void ExitGame(){
		Application.Quit();
	}
}
