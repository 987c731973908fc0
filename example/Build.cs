// The example's scene-building helpers: what the Unity editor would have saved, made in code.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Build
{
	/// <summary>
	/// Parents the new object before setting its local position and identity local rotation, so x,
	/// y and z are read relative to the parent. With no parent they are world coordinates.
	/// </summary>
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, z);
		g.transform.localRotation = Quaternion.identity;
		return g;
	}

	/// <summary>
	/// Built by Obj at the local origin and then deactivated. Children added to it later are
	/// present but inactive in the hierarchy until it is activated.
	/// </summary>
	public static GameObject Inactive(string name, Transform parent = null)
	{
		GameObject g = Obj(name, parent);
		g.SetActive(false);
		return g;
	}

	/// <summary>
	/// A 4×4 blank texture that carries only its name. Commands prints a texture by its name, so
	/// the name is what tells textures apart in output.
	/// </summary>
	public static Texture2D Tex(string name) => new Texture2D(4, 4) { name = name };

	/// <summary>
	/// Makes a mono, non-streamed clip at 44100 samples per second. The sample count is truncated,
	/// so 0.5 s gives (int)(0.5 × 44100) = 22050 samples.
	/// </summary>
	public static AudioClip Sound(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

	/// <summary>A clip with events given as time, function, string parameter.</summary>
	public static AnimationClip Clip(string name, float length, params object[] events)
	{
		AnimationClip clip = new AnimationClip { name = name, length = length };
		// Reads events in triples of time, function and parameter; a trailing incomplete triple of
		// one or two values is ignored. Twelve values give i = 0, 3, 6 and 9. Each time must be
		// boxed as a float (0.5f), since unboxing an int or double to float throws.
		for (int i = 0; i + 2 < events.Length; i += 3)
			clip.AddEvent(new AnimationEvent { time = (float)events[i], functionName = (string)events[i + 1], stringParameter = (string)events[i + 2] });
		return clip;
	}

	/// <summary>An Animation whose default clip is the first one.</summary>
	public static Animation Animation(GameObject g, params AnimationClip[] clips)
	{
		Animation a = g.AddComponent<Animation>();
		// Each clip is registered under its own name, so playing by name uses the clip names. With
		// no clips, a.clip stays unset.
		foreach (AnimationClip c in clips) a.AddClip(c, c.name);
		if (clips.Length > 0) a.clip = clips[0];
		return a;
	}

	public static Button Button(string name, Transform parent, UnityAction onClick)
	{
		GameObject g = Obj(name, parent);
		Button b = g.AddComponent<Button>();
		b.onClick.AddListener(onClick);
		return b;
	}

	public static Text Text(string name, Transform parent, string text = "")
	{
		Text t = Obj(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static RawImage Image(string name, Transform parent, Texture texture)
	{
		RawImage r = Obj(name, parent).AddComponent<RawImage>();
		r.texture = texture;
		return r;
	}

	/// <summary>
	/// Passes the object to Host.MarkPrefab and, when a path is given, to Host.AddResource under
	/// that path. It then returns the object's T component, which is null if the object has none.
	/// </summary>
	public static T Prefab<T>(GameObject g, string resourcePath = null) where T : Component
	{
		Host.MarkPrefab(g);
		if (resourcePath != null) Host.AddResource(resourcePath, g);
		return g.GetComponent<T>();
	}

	/// <summary>The sound object that SoundManager clones for every sound.</summary>
	public static void SoundManager()
	{
		// The "Sound" template gets an AudioSource and a SoundObject before Prefab marks it. Its
		// Transform becomes SoundManager.PlaySound.
		GameObject sound = Obj("Sound");
		sound.AddComponent<AudioSource>();
		sound.AddComponent<SoundObject>();
		Obj("SoundManager").AddComponent<SoundManager>().PlaySound = Prefab<Transform>(sound);
	}

	public static void BackgroundSounds(params BackgroundSoundManager.BackgoroundSounds[] sounds) =>
		Obj("BackgroundSoundManager").AddComponent<BackgroundSoundManager>().Sounds = sounds;
}
