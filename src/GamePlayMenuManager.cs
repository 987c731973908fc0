using UnityEngine;

/// <summary>
/// Shows the in-game menu panel when a stage ends; the stage managers reach it through instance.
/// </summary>
public class GamePlayMenuManager : MonoBehaviour
{
	public static GamePlayMenuManager instance;
	public GameObject GamePlayMenu;

	void Awake ()
	{
		instance = this;
	}

	public void OpenGamePlayMenu ()
	{
		GamePlayMenu.SetActive (true);
		Screen.lockCursor = false;
	}
}
