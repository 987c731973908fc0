/*
 * Drives the MainMenu scene through the host by loading it, advancing time with wait commands and
 * pressing buttons or keys by object name. Each fact then checks windows, quality settings, saved
 * strings and the scene the host switched to. The settings save holds the chosen shadow and
 * texture button indices as "shadows|textures". The game save holds one '|'-separated segment per
 * stage, and which segments are filled decides which menu buttons unlock. Most facts wait 0.1
 * seconds before their first click so the menu's startup frame has run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : GameTest
{
	/// <summary>
	/// The menu marks the chosen option by swapping a button's texture, so the texture's name shows
	/// whether it is Pressed or Normal.
	/// </summary>
	static Texture Texture(string name) => Get<RawImage>(name).texture;

	[Fact]
	public void M1_StartAppliesSavedSettingsAndEnablesContinueOnlyWithASave()
	{
		// Shadow option 2 gives High resolution at distance 150. Texture option 0 gives a texture
		// limit of 2, the reverse of M2, where texture option 2 gives limit 0.
		PlayerPrefs.SetString(MainMenuManager.saveSettingsGame, "2|0");
		Host.LoadScene("MainMenu");
		Host.RunFrame();
		Assert.True(Get<Animation>("Menu").isPlaying);
		Assert.Equal(ShadowResolution.High, QualitySettings.shadowResolution);
		Assert.Equal(150, QualitySettings.shadowDistance);
		Assert.Equal(2, QualitySettings.masterTextureLimit);
		// With no game save Continue stays disabled, and the loading screen stays hidden until a
		// stage load begins.
		Assert.False(Get<Button>("Continue").interactable);
		Assert.False(Find("LoadingScreen").activeSelf);

		// Even a save holding only stage 1's segment makes Continue interactable the next time the
		// menu loads.
		PlayerPrefs.SetString(MainMenuManager.saveGameName, "1;1|||||||");
		Host.LoadScene("MainMenu");
		Host.RunFrame();
		Assert.True(Get<Button>("Continue").interactable);
		Assert.True(Get<AudioSource>("MainMenuManager").isPlaying);
	}

	[Fact]
	public void M2_QualityButtonsApplyHighlightAndSave()
	{
		Host.LoadScene("MainMenu");
		Run("wait 0.1", "click Settings", "click Shadows0", "click Textures2");
		Assert.Equal(ShadowResolution.Low, QualitySettings.shadowResolution);
		Assert.Equal(0, QualitySettings.shadowDistance);
		Assert.Equal(0, QualitySettings.masterTextureLimit);
		Assert.Equal("ShadowsPressed", Texture("Shadows0").name);
		Assert.Equal("ShadowsNormal", Texture("Shadows1").name);
		Assert.Equal("TexturesPressed", Texture("Textures2").name);
		// The saved string records the button indices in shadows|textures order, not the applied
		// values.
		Assert.Equal("0|2", PlayerPrefs.GetString(MainMenuManager.saveSettingsGame));
	}

	[Fact]
	public void M3_ContinueLoadsTheFurthestStageAfterTheLoadingScreen()
	{
		// Segments for stages 1 and 2 are filled, so Continue picks Stage_2 and shows its loading
		// picture.
		PlayerPrefs.SetString(MainMenuManager.saveGameName, "1;1|2;2;0^4^30/1^3^12/|||||");
		Host.LoadScene("MainMenu");
		Run("wait 0.1", "click Continue");
		Assert.True(Find("LoadingScreen").activeSelf);
		Assert.Equal("Loading_Stage_2", Texture("LoadingScreen").name);
		// The stage loads between 0.9 and 1.1 seconds after the click, so the loading screen shows
		// for about one second.
		Run("wait 0.9");
		Assert.Equal("MainMenu", Host.CurrentScene);
		Run("wait 0.2");
		Assert.Equal("Stage_2", Host.CurrentScene);
	}

	[Fact]
	public void M4_StagesUnlockAskToStartOverSaveTheTeamAndLoad()
	{
		// Stage 2's segment is filled and stage 3's is empty, so only Stage2 unlocks and its
		// pointer marks the furthest stage.
		PlayerPrefs.SetString(MainMenuManager.saveGameName, "1|2;2;0^4^30/||||||");
		Host.LoadScene("MainMenu");
		Run("wait 0.1", "click Stages");
		Assert.True(Get<Button>("Stage2").interactable);
		Assert.False(Get<Button>("Stage3").interactable);
		Assert.True(Find("Pointer2").activeSelf);
		Assert.False(Find("Pointer1").activeSelf);

		// The later click on Stage1 is the one that counts: after 1.6 seconds FaselsWindow opens
		// without the start-over question.
		Run("click Stage2", "wait 1", "click Stage1", "wait 1");
		Assert.False(Find("ShowConfirmStartOver").activeSelf);
		Run("wait 0.6");
		Assert.True(Find("FaselsWindow").activeSelf);
		Assert.False(Find("ShowConfirmStartOver").activeSelf);
		// Escape closes FaselsWindow, and an Escape pressed right after a Stage click cancels the
		// window that would open 1.6 seconds later.
		Run("key Escape", "click Stage1", "key Escape", "wait 1.6");
		Assert.False(Find("FaselsWindow").activeSelf);

		Run("click Stages", "click Stage2", "wait 1.6");
		// Stage 2's segment holds a step in progress, so choosing it asks whether to start over.
		Assert.True(Find("ShowConfirmStartOver").activeSelf);
		// Declining keeps the save as it was, and the chosen Fasel loads Stage_2 about a second
		// later.
		Run("click StartOverNo", "click Fasel2", "wait 1.1");
		Assert.Equal("1|2;2;0^4^30/||||||", Save);
		Assert.Equal("Stage_2", Host.CurrentScene);

		Host.LoadScene("MainMenu");
		// Accepting resets stage 2's segment to "1;3" (step 1, Fasel 3). It also sets the statics
		// that mark a start from the stages window, and the stage loads a second later.
		Run("wait 0.1", "click Stages", "click Stage2", "wait 1.6", "click StartOverYes", "click Fasel3");
		Assert.Equal("1|1;3||||||", Save);
		Assert.Equal(3, MainMenuManager.ChosedFaselNumber);
		Assert.True(StagesManager.StartFromStagesWindow);
		Run("wait 1.1");
		Assert.Equal("Stage_2", Host.CurrentScene);
	}

	[Fact]
	public void M5_EscapeClosesTheTopWindowElseAsksToQuit()
	{
		Host.LoadScene("MainMenu");
		// Windows stack, so Escape closes the most recently opened one and reveals the one beneath
		// it.
		Run("wait 0.1", "click Stages", "click Settings", "click About", "key Escape");
		Assert.False(Find("AboutWindow").activeSelf);
		Assert.True(Find("SettingsWindow").activeSelf);
		Run("key Escape");
		Assert.False(Find("SettingsWindow").activeSelf);
		Assert.True(Find("StagesWindow").activeSelf);
		// The first Escape closes StagesWindow; with nothing left open, the second one opens
		// QuitWindow.
		Run("key Escape", "key Escape");
		Assert.False(Find("StagesWindow").activeSelf);
		Assert.True(Find("QuitWindow").activeSelf);
		Run("key Escape");
		Assert.False(Find("QuitWindow").activeSelf);

		Run("click About", "click Website");
		Assert.Contains("open URL " + MainMenuScene.Website, Host.Log);
		// The two Escapes close AboutWindow and then open QuitWindow; QuitYes both logs the quit
		// and sets the host's quit request.
		Run("key Escape", "key Escape", "click QuitYes");
		Assert.Contains("quit", Host.Log);
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void M6_MenuSoundsPlayAndVanishWhenDone()
	{
		Host.LoadScene("MainMenu");
		// Each menu sound is its own object that removes itself when its clip ends. The Back clip
		// from QuitNo is gone within 0.4 seconds.
		Run("wait 0.1", "click Quit", "click QuitNo", "wait 0.1");
		AudioSource back = Host.SceneObjects().Select(g => g.GetComponent<AudioSource>()).First(a => a != null && a.clip?.name == "Back");
		Assert.True(back.isPlaying);
		Run("wait 0.4");
		Assert.True(back == null);

		Run("wait 0.1");
		Assert.Contains(Host.SceneObjects(), g => g.GetComponent<AudioSource>()?.clip?.name == "ButtonMoved");
		// Music and wind play after two more seconds. Birds join 2.5 seconds later and leave
		// within another 1.1 seconds, while wind keeps playing.
		Run("wait 2");
		Assert.True(Get<AudioSource>("MainMenuManager").isPlaying);
		Assert.Contains(Host.SceneObjects(), g => g.GetComponent<AudioSource>()?.clip?.name == "Wind");
		Assert.DoesNotContain(Host.SceneObjects(), g => g.GetComponent<AudioSource>()?.clip?.name == "Birds");
		Run("wait 2.5");
		Assert.Contains(Host.SceneObjects(), g => g.GetComponent<AudioSource>()?.clip?.name == "Birds");
		Run("wait 1.1");
		Assert.DoesNotContain(Host.SceneObjects(), g => g.GetComponent<AudioSource>()?.clip?.name == "Birds");
		Assert.Contains(Host.SceneObjects(), g => g.GetComponent<AudioSource>()?.clip?.name == "Wind");
	}
}
