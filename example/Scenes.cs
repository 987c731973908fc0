// The example's scene list: registers every scene the game loads with the host.
using UnityEngine;

public static class Scenes
{
	/// <summary>Registers the scenes; touch makes a touch screen.</summary>
	public static void Register(bool touch)
	{
		Host.SetTouchSupported(touch);
		Host.AddScene("MainMenu", MainMenuScene.Create);
		System.Action<bool>[] stages = { StageContent.Stage1, StageContent.Stage2, StageContent.Stage3, StageContent.Stage4, StageContent.Stage5, StageContent.Stage6, StageContent.Stage7 };
		for (int i = 0; i < stages.Length; i++)
		{
			System.Action<bool> stage = stages[i];
			Host.AddScene("Stage_" + (i + 1), () => stage(touch));
		}
	}
}
