using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh world: new PlayerPrefs, statics as a new game has them, the
/// example's scenes, and the output kept in Out.</summary>
public abstract class GameTest : System.IDisposable
{
	protected readonly StringWriter Out = new StringWriter();

	protected GameTest()
	{
		Host.Reset();
		Host.Output = Out;
		MainMenuManager.FirstStart = true;
		MainMenuManager.ChosedFaselNumber = 1;
		StagesManager.StartFromStagesWindow = false;
		Scenes.Register(false);
	}

	/// <summary>No script threw or logged an error along the way.</summary>
	public void Dispose() => Assert.Empty(Host.Errors);

	protected static void Run(params string[] commands)
	{
		foreach (string c in commands) Commands.Execute(c);
	}

	protected static GameObject Find(string name) => Commands.Find(name);
	protected static T Get<T>(string name) => Find(name).GetComponent<T>();
	protected static string Save => PlayerPrefs.GetString(MainMenuManager.saveGameName);
	protected static int Count(string name) => Host.SceneObjects().Count(g => g.name == name);
	protected static string Text(string name) => Get<UnityEngine.UI.Text>(name).text;

	/// <summary>Loads the stage and runs its first frame (Start).</summary>
	protected static void LoadStage(int number)
	{
		Host.LoadScene("Stage_" + number);
		Host.RunFrame();
	}

	protected static Transform Player => Find("Player").transform;
	protected static WeaponDetails Weapon(int slot) => PlayerShooting.instance.Weapons.GetChild(slot).GetComponent<WeaponDetails>();
	protected static void Kill(string name) => Find(name).SendMessage("GetDamage", 1000);

	protected static void Teleport(float x, float y, float z)
	{
		Player.position = new Vector3(x, y, z);
		Host.RunFrame();
	}
}
