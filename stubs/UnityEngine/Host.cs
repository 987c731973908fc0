// The host part of the Unity stand-in: what the engine and editor do around the scripts. It holds
// the scenes, runs frames in Unity's order, marks prefabs, registers Resources paths, and lets the
// host set the input device, the screen and the PlayerPrefs file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 0.02f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly Dictionary<string, GameObject> resources = new Dictionary<string, GameObject>();
		internal static readonly List<string> labels = new List<string>();
		internal static int building;
		internal static string requestedScene;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
		static readonly List<(MonoBehaviour behaviour, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly List<Touch> pendingTouches = new List<Touch>();
		static Vector2 lastTouch;
		static int counter;

		/// <summary>Where print and Debug.Log write; every line is also kept in Log.</summary>
		public static TextWriter Output = Console.Out;
		public static readonly List<string> Log = new List<string>();
		public static readonly List<string> Errors = new List<string>();
		public static bool QuitRequested { get; internal set; }
		public static string CurrentScene { get; private set; }
		/// <summary>The GUI labels drawn in the last frame.</summary>
		public static IReadOnlyList<string> Labels => labels;

		public static void AddScene(string name, Action build) => scenes[name] = build;
		public static bool HasScene(string name) => scenes.ContainsKey(name);

		/// <summary>Destroys the scene objects (prefabs stay, static fields survive), builds the
		/// named scene, then wakes its active objects.</summary>
		public static void LoadScene(string name)
		{
			if (!scenes.ContainsKey(name)) { Print("scene " + name + " is missing"); requestedScene = null; return; }
			foreach (GameObject g in objects.ToArray()) if (!g.isPrefab && g.transform.parent == null) DestroyNow(g);
			invokes.Clear();
			destroys.Clear();
			Physics.Reset();
			requestedScene = null;
			CurrentScene = name;
			building++;
			try { scenes[name](); }
			finally { building--; }
			Print("load " + name);
			foreach (GameObject g in objects.ToArray())
				if (!g.isPrefab && g.activeInHierarchy)
					foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour mb) Awake(mb);
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames && !QuitRequested; i++) RunFrame();
		}

		/// <summary>One frame: Start, physics, Update, due Invokes, animation and audio, OnGUI,
		/// destroys and a requested scene load.</summary>
		public static void RunFrame()
		{
			float dt = FrameTime * Time.timeScale;
			Time.deltaTime = dt;
			Time.time += dt;
			Input.frameTouches = pendingTouches.ToArray();
			pendingTouches.Clear();
			foreach (MonoBehaviour mb in Behaviours())
				if (Runs(mb) && !mb.started) { mb.started = true; Call(mb, "Start", null, false); }
			Physics.Step(dt);
			foreach (MonoBehaviour mb in Behaviours()) if (Runs(mb) && mb.started) Call(mb, "Update", null, false);
			FireInvokes();
			foreach (Component c in components.ToArray())
			{
				if (c.destroyed || c.gameObject.isPrefab || !c.gameObject.activeInHierarchy || !c.enabledState) continue;
				if (c is Animation a && a.player?.clip != null) a.player.Advance(a, dt);
				else if (c is Animator an && an.player?.clip != null) an.player.Advance(an, dt);
				else if (c is AudioSource s && !AudioListener.pause) s.Advance(FrameTime);
			}
			labels.Clear();
			foreach (MonoBehaviour mb in Behaviours()) if (Runs(mb) && mb.started) Call(mb, "OnGUI", null, false);
			foreach (var d in destroys.ToArray())
				if (d.due <= Time.time + 1e-5f) { destroys.Remove(d); DestroyNow(d.obj); }
			Input.EndFrame();
			if (requestedScene != null) LoadScene(requestedScene);
		}

		/// <summary>Clears everything for a new run: objects, prefabs, scenes, time, input, screen,
		/// PlayerPrefs (in memory, no file), settings and the log.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) DestroyNow(g);
			objects.Clear();
			components.Clear();
			resources.Clear();
			scenes.Clear();
			invokes.Clear();
			destroys.Clear();
			labels.Clear();
			Log.Clear();
			Errors.Clear();
			pendingTouches.Clear();
			requestedScene = null;
			CurrentScene = null;
			QuitRequested = false;
			Time.time = 0;
			Time.deltaTime = 0;
			Time.timeScale = 1;
			Input.held.Clear();
			Input.previous.Clear();
			Input.axes.Clear();
			Input.frameTouches = new Touch[0];
			Input.mousePosition = Vector3.zero;
			Input.touchSupported = false;
			SetScreen(1280, 720);
			Screen.lockCursor = false;
			PlayerPrefs.file = null;
			PlayerPrefs.values.Clear();
			QualitySettings.masterTextureLimit = 0;
			QualitySettings.shadowResolution = ShadowResolution.Medium;
			QualitySettings.shadowDistance = 80;
			AudioListener.pause = false;
			Physics.Reset();
			Random.InitState(1);
		}

		/// <summary>Makes the object an asset out of the scene: no messages, survives loads.</summary>
		public static void MarkPrefab(GameObject prefab)
		{
			prefab.isPrefab = true;
			foreach (Transform child in prefab.transform.children) MarkPrefab(child.gameObject);
		}

		public static void AddResource(string path, GameObject prefab) => resources[path] = prefab;

		// The input device.
		/// <summary>A new press counts as one even when no frame ran since the last release.</summary>
		public static void Hold(KeyCode key) { if (Input.held.Add(key)) Input.previous.Remove(key); }
		public static void Release(KeyCode key) => Input.held.Remove(key);
		public static void SetAxis(string axisName, float value) => Input.axes[axisName] = value;
		public static void SetMouse(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);
		public static void SetTouchSupported(bool value) => Input.touchSupported = value;
		/// <summary>A touch for the next frame.</summary>
		public static void AddTouch(float x, float y, TouchPhase phase)
		{
			Vector2 p = new Vector2(x, y);
			pendingTouches.Add(new Touch { position = p, deltaPosition = phase == TouchPhase.Began ? Vector2.zero : p - lastTouch, phase = phase });
			lastTouch = p;
		}

		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

		/// <summary>Keeps PlayerPrefs in that file, reading what it holds.</summary>
		public static void SetPlayerPrefsFile(string path) { PlayerPrefs.file = path; PlayerPrefs.Load(); }

		/// <summary>The live objects of the scene, in creation order.</summary>
		public static List<GameObject> SceneObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject g in objects) if (!g.destroyed && !g.isPrefab) list.Add(g);
			return list;
		}

		public static List<Component> Components(GameObject g) => new List<Component>(g.components);

		internal static void Print(string line)
		{
			Output.WriteLine(line);
			Log.Add(line);
		}

		internal static void Error(string line)
		{
			Errors.Add(line);
			Print(line);
		}

		internal static void Register(GameObject g) => objects.Add(g);
		internal static void Register(Component c) { c.order = ++counter; components.Add(c); }

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (Component c in components) if (c is MonoBehaviour mb) list.Add(mb);
			return list;
		}

		static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabledState && !mb.gameObject.isPrefab && mb.gameObject.activeInHierarchy;

		internal static void Awake(MonoBehaviour mb)
		{
			if (building > 0 || mb.awoken || mb.gameObject.isPrefab) return;
			mb.awoken = true;
			Call(mb, "Awake", null, false);
		}

		internal static void AwakeTree(GameObject g)
		{
			if (building > 0 || g.isPrefab || !g.activeInHierarchy) return;
			foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour mb) Awake(mb);
			foreach (Transform child in g.transform.children.ToArray()) AwakeTree(child.gameObject);
		}

		/// <summary>Calls the named method, of any visibility, with the value when it takes one
		/// parameter; an exception is logged as Unity logs it. False when there is no such method.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object value, bool hasValue)
		{
			Type type = mb.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo m))
			{
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
				methods[(type, name)] = m;
			}
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			try
			{
				object[] args = null;
				if (ps.Length == 1)
				{
					Type p = ps[0].ParameterType;
					object arg = hasValue ? value : null;
					if (arg != null && !p.IsInstanceOfType(arg)) arg = Convert.ChangeType(arg, p);
					if (arg == null && p.IsValueType) arg = Activator.CreateInstance(p);
					args = new[] { arg };
				}
				m.Invoke(mb, args);
			}
			catch (Exception e)
			{
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				string where = inner.StackTrace?.Split('\n')[0].Trim() ?? "";
				Error(inner.GetType().Name + ": " + inner.Message + " " + where);
			}
			return true;
		}

		internal static void Broadcast(GameObject g, string name, object value) => g.Send(name, value, true, SendMessageOptions.DontRequireReceiver);

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!ReferenceEquals(obj, null)) destroys.Add((obj, Time.time + t));
		}

		/// <summary>Whether the object is to be destroyed at the end of this frame.</summary>
		internal static bool Dying(GameObject g)
		{
			foreach (var d in destroys) if (ReferenceEquals(d.obj, g) && d.due <= Time.time + 1e-5f) return true;
			return false;
		}

		internal static void AddInvoke(MonoBehaviour mb, string name, float delay) => invokes.Add((mb, name, Time.time + delay));

		internal static void CancelInvokes(MonoBehaviour mb, string name) =>
			invokes.RemoveAll(i => ReferenceEquals(i.behaviour, mb) && (name == null || i.method == name));

		static void FireInvokes()
		{
			var due = invokes.FindAll(i => i.due <= Time.time + 1e-5f);
			due.Sort((a, b) => a.due.CompareTo(b.due));
			foreach (var i in due)
			{
				if (!invokes.Remove(i) || i.behaviour.destroyed) continue;
				Call(i.behaviour, i.method, null, false);
			}
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in g.components) { c.destroyed = true; components.Remove(c); if (c is MonoBehaviour mb) CancelInvokes(mb, null); }
				g.destroyed = true;
				g.transform.parentTransform?.children.Remove(g.transform);
				objects.Remove(g);
			}
			else if (o is Component c && !(c is Transform))
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				components.Remove(c);
				if (c is MonoBehaviour mb) CancelInvokes(mb, null);
			}
			else if (!(o is Component)) o.destroyed = true;
		}
	}
}
