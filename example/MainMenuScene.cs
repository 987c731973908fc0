// The example's MainMenu scene, built in code as the Unity editor would have saved it.
using UnityEngine;
using UnityEngine.UI;

public static class MainMenuScene
{
	public const string Website = "https://www.example.com";

	/// <summary>
	/// MainMenuManager is added early so that each later button can bind to its methods. Its fields
	/// are filled as each window is built.
	/// </summary>
	public static void Create()
	{
		Transform canvas = Build.Obj("Canvas").transform;
		GameObject managerObject = Build.Obj("MainMenuManager");
		// The menu music AudioSource sits on the same object as MainMenuManager and loops a
		// 60-second clip.
		AudioSource music = managerObject.AddComponent<AudioSource>();
		music.clip = Build.Sound("MenuMusic", 60);
		music.loop = true;
		MainMenuManager m = managerObject.AddComponent<MainMenuManager>();

		GameObject menu = Build.Obj("Menu", canvas);
		// The 3-second Menu clip fires PlaySound with "moved", "website" and "pointer" at 0.5, 1.0
		// and 1.5 s, then CallFunction with "PlayMusicBackground" at 2.5 s. These names are
		// dispatched to components on the Menu object, such as the PlaySoundFromAnimation added
		// next.
		Build.Animation(menu, Build.Clip("Menu", 3,
			0.5f, "PlaySound", "moved", 1.0f, "PlaySound", "website", 1.5f, "PlaySound", "pointer", 2.5f, "CallFunction", "PlayMusicBackground"));
		PlaySoundFromAnimation sounds = menu.AddComponent<PlaySoundFromAnimation>();
		sounds.Manager = managerObject.transform;
		sounds.buttonMoved = Build.Sound("ButtonMoved", 0.5f);
		sounds.websiteMoved = Build.Sound("WebsiteMoved", 0.5f);
		sounds.pointerSound = Build.Sound("Pointer", 0.3f);
		m.Menu = menu;
		m.CompanyLogo = Build.Image("CompanyLogo", menu.transform, Build.Tex("CompanyLogo")).gameObject;
		m.GameLogo = Build.Image("GameLogo", menu.transform, Build.Tex("GameLogo")).gameObject;
		m.ContinueButton = Build.Button("Continue", menu.transform, m.ContinueGame);
		Build.Button("Stages", menu.transform, m.OpenStagesButton);

		m.StagesWindow = Build.Obj("StagesWindow", canvas);
		m.StagesButtons = Build.Obj("StagesButtons", m.StagesWindow.transform).transform;
		m.StagesPointers = Build.Obj("StagesPointers", m.StagesWindow.transform).transform;
		// Seven loading textures at indices 0 to 6 serve stages 1 to 7, hence the i - 1 below.
		m.LoadingScreenTexture = new Texture2D[7];
		for (int i = 1; i <= 7; i++)
		{
			// Each lambda needs its own copy of the loop value. A for loop has a single variable i
			// that ends at 8, so capturing i directly would make every button pass 8.
			int stage = i;
			Build.Button("Stage" + i, m.StagesButtons, () => m.ChosedStage(stage));
			Build.Image("Pointer" + i, m.StagesPointers, Build.Tex("StagePointer"));
			m.LoadingScreenTexture[i - 1] = Build.Tex("Loading_Stage_" + i);
		}

		// The confirm window starts inactive. Both answers hide it first and then call
		// StartStagFromBeginning, with true for Yes and false for No.
		m.ShowConfirmStartOver = Build.Inactive("ShowConfirmStartOver", canvas);
		Build.Button("StartOverYes", m.ShowConfirmStartOver.transform, () => { m.ShowConfirmStartOver.SetActive(false); m.StartStagFromBeginning(true); });
		Build.Button("StartOverNo", m.ShowConfirmStartOver.transform, () => { m.ShowConfirmStartOver.SetActive(false); m.StartStagFromBeginning(false); });

		m.FaselsWindow = Build.Obj("FaselsWindow", canvas);
		for (int i = 1; i <= 3; i++)
		{
			// The same per-iteration copy, so the three buttons pass teams 1, 2 and 3.
			int team = i;
			Build.Button("Fasel" + i, m.FaselsWindow.transform, () => m.ChosedFasel(team));
		}

		m.SettingsWindow = Build.Inactive("SettingsWindow", canvas);
		// Each setting gets three buttons for levels 0 to 2, whose handlers receive that level.
		m.SettingsShadowsButtons = SettingButtons(m.SettingsWindow.transform, "Shadows", m.Settings_Button_Shadows);
		m.SettingsTexturesButtons = SettingButtons(m.SettingsWindow.transform, "Textures", m.Settings_Button_Texture);
		m.SettingsWindowControlls = Build.Inactive("SettingsWindowControlls", canvas);
		Build.Button("Controls", m.SettingsWindow.transform, () => m.SettingsWindowControlls.SetActive(true));
		// Opening Settings activates the window first and then calls LoadSettings.
		Build.Button("Settings", menu.transform, () => { m.SettingsWindow.SetActive(true); m.LoadSettings(); });

		m.AboutWindow = Build.Inactive("AboutWindow", canvas);
		Build.Button("About", menu.transform, () => m.AboutWindow.SetActive(true));
		Build.Button("Website", m.AboutWindow.transform, () => m.CallWebsite(Website));

		m.QuitWindow = Build.Inactive("QuitWindow", canvas);
		Build.Button("Quit", menu.transform, () => m.QuitWindow.SetActive(true));
		Build.Button("QuitYes", m.QuitWindow.transform, m.ExitGame);
		Build.Button("QuitNo", m.QuitWindow.transform, () => { m.QuitWindow.SetActive(false); m.PlayBackSound(); });

		// The loading screen RawImage starts without a texture, which "show" prints as "none".
		m.LoadingScreen = Build.Image("LoadingScreen", canvas, null);
		// One empty string per stage, seven in all, matching the seven stage buttons.
		m.SaveGameInfo.Stage_Steps = new[] { "", "", "", "", "", "", "" };
		m.Sound_Back = Build.Sound("Back", 0.4f);

		Build.SoundManager();
		Build.BackgroundSounds(
			new BackgroundSoundManager.BackgoroundSounds { Loop = true, MaxValume = 0.5f, Sound = Build.Sound("Wind", 10) },
			new BackgroundSoundManager.BackgoroundSounds { EveryTime = 5, MaxValume = 1, Sound = Build.Sound("Birds", 1) });
	}

	/// <summary>
	/// Builds buttons named name0 to name2, each calling handler with its level. Each button also
	/// gets a RawImage that starts on its Normal texture. The array elements are written in place
	/// through buttons[i].
	/// </summary>
	static MainMenuManager.SettingButtons[] SettingButtons(Transform parent, string name, System.Action<int> handler)
	{
		MainMenuManager.SettingButtons[] buttons = new MainMenuManager.SettingButtons[3];
		for (int i = 0; i < 3; i++)
		{
			// Copied for the same reason as stage and team above, so each button passes its own
			// level.
			int level = i;
			Button b = Build.Button(name + i, parent, () => handler(level));
			buttons[i].Button = b.gameObject.AddComponent<RawImage>();
			// All buttons of one setting share texture names, but each call creates separate
			// Texture2D objects.
			buttons[i].Normal = Build.Tex(name + "Normal");
			buttons[i].Pressed = Build.Tex(name + "Pressed");
			buttons[i].Button.texture = buttons[i].Normal;
		}
		return buttons;
	}
}
