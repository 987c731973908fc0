// Stand-in for Unity's animation, audio and render-side components: clips advance with time and
// send their events, sources play for their clip's length, renderers and GUI keep data only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public class AnimationEvent
	{
		public float time;
		public string functionName = "";
		public string stringParameter = "";
	}

	public class AnimationClip : Object
	{
		/// <summary>The host's: Unity derives the length from the curves.</summary>
		public float length = 1;
		public WrapMode wrapMode;
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent evt) { events.Add(evt); events.Sort((a, b) => a.time.CompareTo(b.time)); }
	}

	/// <summary>Plays one clip at a time and sends the events it passes to its GameObject.</summary>
	class ClipPlayer
	{
		public AnimationClip clip;
		public string state;
		float time;

		public void Start(AnimationClip c, string name) { clip = c; state = name; time = -1e-6f; }

		public void Advance(Component owner, float dt)
		{
			AnimationClip c = clip;
			float from = time, to = time + dt;
			time = to;
			bool loop = c.wrapMode == WrapMode.Loop;
			while (true)
			{
				foreach (AnimationEvent e in c.events.ToArray())
				{
					if (e.time > from && e.time <= to && (e.time <= c.length))
					{
						owner.gameObject.Send(e.functionName, e.stringParameter, true, SendMessageOptions.RequireReceiver);
						if (clip != c || time != to || owner.destroyed) return;
					}
				}
				if (to < c.length) return;
				if (!loop || c.length <= 0) { clip = null; state = null; return; }
				from = -1e-6f;
				to -= c.length;
				time = to;
			}
		}
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		internal Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		[NonSerialized] internal ClipPlayer player = new ClipPlayer();

		public void AddClip(AnimationClip clip, string newName) => clips[newName] = clip;

		public bool Play()
		{
			if (clip == null) return false;
			string stateName = clip.name;
			foreach (var pair in clips) if (pair.Value == clip) stateName = pair.Key;
			return Start(clip, stateName);
		}

		public bool Play(string animation) => clips.TryGetValue(animation, out AnimationClip c) && Start(c, animation);
		/// <summary>
		/// fadeLength is ignored and the clip cuts in at once, where Unity blends it in over that
		/// time.
		/// </summary>
		public void CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);
		public void Stop() { player.clip = null; player.state = null; }
		public bool isPlaying => player.clip != null;
		public bool IsPlaying(string name) => player.clip != null && player.state == name;

		/// <summary>A clip that is already playing goes on without rewinding.</summary>
		bool Start(AnimationClip c, string name)
		{
			if (player == null) player = new ClipPlayer();
			if (player.clip != c) player.Start(c, name);
			return true;
		}
	}

	public class Animator : Behaviour
	{
		internal Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		[NonSerialized] internal ClipPlayer player = new ClipPlayer();

		/// <summary>The host's: the state a trigger of the clip's name plays.</summary>
		public void AddClip(AnimationClip clip) => clips[clip.name] = clip;

		/// <summary>Plays the clip of that name from its start.</summary>
		public void SetTrigger(string name)
		{
			if (player == null) player = new ClipPlayer();
			if (clips.TryGetValue(name, out AnimationClip c)) player.Start(c, name);
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		[NonSerialized] bool playing;
		[NonSerialized] float time;

		public void Play() { playing = clip != null; time = 0; }
		public void Stop() => playing = false;
		public bool isPlaying => playing;

		internal void Advance(float dt)
		{
			if (!playing || clip == null) { playing = false; return; }
			time += dt;
			if (time >= clip.length) { if (loop && clip.length > 0) time %= clip.length; else playing = false; }
		}
	}

	public static class AudioListener
	{
		public static bool pause;
	}

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		/// <summary>
		/// The size is dropped and this texture holds no pixels, unlike Unity's, which allocates
		/// them.
		/// </summary>
		public Texture2D(int width, int height) { }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Component
	{
		public bool enabled { get => enabledState; set => enabledState = value; }
		public Material[] materials = { new Material() };
		/// <summary>
		/// Unity's getter gives the renderer its own copy of the material on first use; here it
		/// returns the stored element itself.
		/// </summary>
		public Material material { get => materials[0]; set => materials[0] = value; }
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		/// <summary>Records the label; the host reads the last frame's labels.</summary>
		public static void Label(Rect position, string text, GUIStyle style) => Host.labels.Add(text);
	}
}
