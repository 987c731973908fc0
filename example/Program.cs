// The example's start: loads a scene (MainMenu unless named), then runs the commands typed on
// standard input, one a line, until end of input or "quit". --touch makes a touch screen.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string scene = "MainMenu";
		bool touch = false;
		foreach (string a in args)
		{
			if (a == "--touch") touch = true;
			else scene = a;
		}
		Host.SetPlayerPrefsFile("playerprefs.txt");
		Host.SetMouse(Screen.width / 2, Screen.height / 2);
		Scenes.Register(touch);
		Host.LoadScene(scene);
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
			if (!Commands.Execute(line)) break;
		return 0;
	}
}
