// Stand-in for Unity's Input, Time, Screen, Application, PlayerPrefs and QualitySettings: static
// state that the scripts read and the host sets (the input device, the clock, the screen).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0, Mouse1, Mouse2
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	/// <summary>A device whose state the host sets before each frame.</summary>
	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Touch[] frameTouches = new Touch[0];

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !previous.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && previous.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		/// <summary>
		/// Only "Jump" is known here, read from the Space key, and any other name gives false;
		/// Unity reads buttons from its Input Manager and errors on a name it does not define.
		/// </summary>
		public static bool GetButton(string buttonName) => buttonName == "Jump" && GetKey(KeyCode.Space);
		/// <summary>
		/// An axis the host has not set reads 0, with no smoothing; Unity errors on an axis its
		/// Input Manager does not define.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
		public static Vector3 mousePosition { get; internal set; }
		public static Touch[] touches => frameTouches;
		public static int touchCount => frameTouches.Length;
		public static bool touchSupported { get; internal set; }

		/// <summary>After a frame: keys move on, and the mouse axes and touches last one frame.</summary>
		internal static void EndFrame()
		{
			previous.Clear();
			previous.UnionWith(held);
			axes.Remove("Mouse X");
			axes.Remove("Mouse Y");
			axes.Remove("Mouse ScrollWheel");
			frameTouches = new Touch[0];
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		public static bool lockCursor;
	}

	public static class Application
	{
		/// <summary>The host loads the scene at the end of the frame.</summary>
		public static void LoadLevel(string name) => Host.requestedScene = name;
		public static void OpenURL(string url) => Host.Print("open URL " + url);
		public static void Quit() { Host.Print("quit"); Host.QuitRequested = true; }
	}

	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		internal static string file;

		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out string v) ? v : defaultValue;
		/// <summary>
		/// Each set writes the whole file at once, whereas Unity writes PlayerPrefs to disk only on
		/// Save or on quitting.
		/// </summary>
		public static void SetString(string key, string value) { values[key] = value; Save(); }
		public static void DeleteAll() { values.Clear(); Save(); }

		public static void Save()
		{
			if (file == null) return;
			List<string> lines = new List<string>();
			foreach (var pair in values) lines.Add(pair.Key + "\t" + pair.Value);
			File.WriteAllLines(file, lines);
		}

		internal static void Load()
		{
			values.Clear();
			if (file == null || !File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
			}
		}
	}

	public enum ShadowResolution { Low, Medium, High, VeryHigh }

	public static class QualitySettings
	{
		public static int masterTextureLimit;
		public static ShadowResolution shadowResolution = ShadowResolution.Medium;
		public static float shadowDistance = 80;
	}
}
