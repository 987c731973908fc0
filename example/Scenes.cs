// The example's scene list: registers every scene the game loads with the host.
using UnityEngine;

public static class Scenes
{
	/// <summary>Registers the scenes; touch makes a touch screen.</summary>
	public static void Register(bool touch)
	{
		Host.SetTouchSupported(touch);
		Host.AddScene("MainMenu", MainMenuScene.Create);
	}
}
