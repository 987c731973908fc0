// The example's command reader: each typed line drives the input device, runs frames or prints
// what the screen shows (see shared/DESIGN.md, "The example").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
	/// <summary>
	/// Every line of output goes through Host.Output, one WriteLine per message.
	/// </summary>
	static void Say(string line) => Host.Output.WriteLine(line);

	/// <summary>Runs one command line; false when it asks to stop.</summary>
	public static bool Execute(string line)
	{
		// Drops everything from the first '#', so "wait 2 # pause" runs as "wait 2". A line that
		// is only a comment splits into nothing and returns true just below.
		int hash = line.IndexOf('#');
		if (hash >= 0) line = line.Substring(0, hash);
		string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		// Joins the arguments back with single spaces so that click and show can take names
		// containing spaces. Runs of spaces or tabs inside a name collapse to one space.
		string rest = string.Join(" ", w.Skip(1));
		try
		{
			switch (w[0])
			{
				case "quit": return false;
				case "wait": Host.Run(Number(w[1])); break;
				// A one-frame press: the key is held, one frame runs through Host.RunFrame, and
				// then the key is released.
				case "key": Host.Hold(Key(w[1])); Host.RunFrame(); Host.Release(Key(w[1])); break;
				case "hold": Host.Hold(Key(w[1])); break;
				case "release": Host.Release(Key(w[1])); break;
				// The last word is the value and every word between it and the command forms the
				// axis name, so "axis Mouse X 0.5" sets "Mouse X" to 0.5. A bare "axis" tries to
				// parse "axis" as the number and is reported as a bad command.
				case "axis": Host.SetAxis(string.Join(" ", w.Skip(1).Take(w.Length - 2)), Number(w[w.Length - 1])); break;
				case "mouse": Host.SetMouse(Number(w[1]), Number(w[2])); break;
				// The phase name is matched without regard to case, so "began" and "Began" both
				// work.
				case "touch": Host.AddTouch(Number(w[1]), Number(w[2]), (TouchPhase)Enum.Parse(typeof(TouchPhase), w[3], true)); break;
				case "click": Click(rest); break;
				case "show": if (w.Length == 1) ShowScreen(); else ShowObject(rest); break;
				default: Say("unknown command: " + w[0]); break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			Say("bad command: " + line.Trim());
		}
		// "quit" returns false directly. Every other command returns the inverse of
		// Host.QuitRequested, so a command whose frames request quitting also ends the reader.
		return !Host.QuitRequested;
	}

	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
	static KeyCode Key(string s) => (KeyCode)Enum.Parse(typeof(KeyCode), s, true);

	/// <summary>The active object of that name (the latest one when several are).</summary>
	public static GameObject Find(string name) =>
		Host.SceneObjects().LastOrDefault(g => g.name == name && g.activeInHierarchy) ?? Host.SceneObjects().LastOrDefault(g => g.name == name);

	public static void Click(string name)
	{
		// Only active objects that carry a Button are considered. When several share the name, the
		// last one in Host.SceneObjects order wins.
		Button b = Host.SceneObjects().Where(g => g.name == name && g.activeInHierarchy).Select(g => g.GetComponent<Button>()).LastOrDefault(x => x != null);
		// A button that exists but is disabled or not interactable gets the same message as a
		// missing one, and its onClick is not invoked.
		if (b == null || !b.interactable || !b.enabled) Say("no button " + name + " to click");
		else b.onClick.Invoke();
	}

	/// <summary>
	/// A null texture prints as "none", so images with no texture still show a value.
	/// </summary>
	static string Tex(Texture t) => t == null ? "none" : t.name;

	static void ShowScreen()
	{
		// Only the first object named "Canvas" is walked, and only when it is active in the
		// hierarchy. GUITextures are listed flat afterwards, then Host.Labels.
		GameObject canvas = Host.SceneObjects().FirstOrDefault(g => g.name == "Canvas");
		if (canvas != null && canvas.activeInHierarchy) ShowUI(canvas.transform, 0);
		foreach (GameObject g in Host.SceneObjects())
		{
			GUITexture t = g.GetComponent<GUITexture>();
			if (t != null && t.enabled && g.activeInHierarchy) Say(g.name + ": guitexture " + Tex(t.texture) + " " + t.pixelInset);
		}
		foreach (string label in Host.Labels) Say("label: " + label);
	}

	/// <summary>
	/// Walks the tree depth-first and indents each name by two spaces per level below the canvas.
	/// </summary>
	static void ShowUI(Transform t, int depth)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			GameObject g = t.GetChild(i).gameObject;
			// An object with activeSelf false is skipped together with its whole subtree, because
			// the recursive call comes after the continue.
			if (!g.activeSelf) continue;
			string pad = new string(' ', depth * 2) + g.name + ": ";
			Text text = g.GetComponent<Text>();
			RawImage raw = g.GetComponent<RawImage>();
			Image image = g.GetComponent<Image>();
			Button button = g.GetComponent<Button>();
			// Only the first match prints, in the order button, text, raw image, image, then
			// "panel" for objects that have children. A childless object that matches none prints
			// nothing. A button's RawImage texture is shown with it.
			if (button != null) Say(pad + "button " + (button.interactable ? "interactable" : "not interactable") + (raw != null ? " " + Tex(raw.texture) : ""));
			else if (text != null) Say(pad + text.text);
			else if (raw != null) Say(pad + "image " + Tex(raw.texture) + " " + raw.color + (raw.enabled ? " shown" : " hidden"));
			else if (image != null) Say(pad + "image " + image.color + (image.enabled ? " shown" : " hidden"));
			else if (g.transform.childCount > 0) Say(pad + "panel");
			// Recurses into every active child, whether or not that child printed a line.
			ShowUI(g.transform, depth + 1);
		}
	}

	static void ShowObject(string name)
	{
		// Goes through Find, which falls back to inactive objects, so an inactive object is still
		// reported, marked "inactive".
		GameObject g = Find(name);
		if (g == null) { Say("no object " + name); return; }
		Say(g.name + ": " + (g.activeInHierarchy ? "active" : "inactive") + ", position " + g.transform.position + ", rotation " + g.transform.eulerAngles);
		foreach (Component c in Host.Components(g))
		{
			List<string> parts = new List<string>();
			// The first matching type decides what is printed. A renderer lists the texture and
			// offset of each of its materials, in order.
			if (c is Renderer r) parts.Add("enabled=" + r.enabled + string.Concat(r.materials.Select(m => " texture=" + Tex(m.mainTexture) + " offset=" + m.mainTextureOffset)));
			else if (c is Camera cam) parts.Add("fieldOfView=" + cam.fieldOfView);
			else if (c is AudioSource a) parts.Add("clip=" + (a.clip == null ? "none" : a.clip.name) + " isPlaying=" + a.isPlaying + " loop=" + a.loop);
			else if (c is CharacterController cc) parts.Add("height=" + cc.height + " isGrounded=" + cc.isGrounded + " enabled=" + cc.enabled);
			else if (c is CapsuleCollider cap) parts.Add("height=" + cap.height + " enabled=" + cap.enabled);
			else if (c is Animation an) parts.Add("isPlaying=" + an.isPlaying);
			else if (c is Text text) parts.Add("text=" + text.text);
			else if (c is MonoBehaviour)
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					// For any other MonoBehaviour, only public instance fields of primitive,
					// string or enum type are printed. Invariant culture makes floats use '.', and
					// reference and struct fields are skipped.
					Type t = f.FieldType;
					if (t.IsPrimitive || t == typeof(string) || t.IsEnum) parts.Add(f.Name + "=" + Convert.ToString(f.GetValue(c), CultureInfo.InvariantCulture));
				}
			// A component with nothing to print, such as a Transform or a script with no
			// qualifying fields, produces no line at all.
			if (parts.Count > 0) Say("  " + c.GetType().Name + ": " + string.Join(", ", parts));
		}
	}
}
