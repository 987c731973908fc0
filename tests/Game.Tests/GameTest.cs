using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh world: new PlayerPrefs, statics as a new game has them, the
/// example's scenes, and the output kept in Out.</summary>
public abstract class GameTest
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

	protected static void Run(params string[] commands)
	{
		foreach (string c in commands) Commands.Execute(c);
	}

	protected static GameObject Find(string name) => Commands.Find(name);
	protected static T Get<T>(string name) => Find(name).GetComponent<T>();
	protected static string Save => PlayerPrefs.GetString(MainMenuManager.saveGameName);
	protected static int Count(string name) => Host.SceneObjects().Count(g => g.name == name);
}
