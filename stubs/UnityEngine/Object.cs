// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform): hierarchy, components, messages, Invoke, Instantiate and Destroy, as Unity has them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	public class Object
	{
		string objectName = "";
		[NonSerialized] internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name;

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			(T)Cloner.Clone(original, position, rotation);

		/// <summary>Destroys at the end of the frame t seconds (scaled time) later.</summary>
		public static void Destroy(Object obj, float t = 0) => Host.ScheduleDestroy(obj, t);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isPrefab;
		bool active = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.owner = this;
			components.Add(transform);
			Host.Register(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);
		public GameObject gameObject => this;

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			if (value && activeInHierarchy) Host.AwakeTree(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Attach(c);
			if (c is MonoBehaviour && activeInHierarchy) Host.Awake((MonoBehaviour)(Component)c);
			return c;
		}

		internal void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
			Host.Register(c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t && !c.destroyed) return t;
			return default;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(transform, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.components) if (c is T x && !c.destroyed) found.Add(x);
			foreach (Transform child in t.children) Collect(child, includeInactive, found);
		}

		/// <summary>The first active GameObject with that tag, in creation order.</summary>
		public static GameObject FindWithTag(string tag)
		{
			// A tag that is not defined gives null here, unlike Unity, which throws.
			foreach (GameObject g in Host.objects) if (!g.destroyed && !g.isPrefab && g.tag == tag && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);

		public void SendMessage(string methodName) => Send(methodName, null, false, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => Send(methodName, value, true, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => Send(methodName, null, false, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, value, true, options);

		internal void Send(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			if (destroyed || !activeInHierarchy) return;
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && Host.Call(mb, methodName, value, hasValue)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;
		[NonSerialized] internal int order;
		internal bool enabledState = true;

		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public override string name { get => owner.name; set => owner.name = value; }
		public string tag { get => owner.tag; set => owner.tag = value; }

		public T GetComponent<T>() => owner.GetComponent<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string methodName) => owner.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => owner.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => owner.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => owner.SendMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		public bool enabled { get => enabledState; set => enabledState = value; }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;

		/// <summary>Calls the method after delay seconds of scaled time.</summary>
		public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time);
		public void CancelInvoke(string methodName) => Host.CancelInvokes(this, methodName);
		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component
	{
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value.normalized; }
		public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => parentTransform == null ? localPos : parentTransform.rotation * localPos + parentTransform.position;
			set => localPos = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
		}
		public Quaternion rotation
		{
			get => parentTransform == null ? localRot : (parentTransform.rotation * localRot).normalized;
			set => localRot = (parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value).normalized;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

		/// <summary>Setting the parent keeps the world pose.</summary>
		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
				if (value != null && gameObject.activeInHierarchy) Host.AwakeTree(gameObject);
			}
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
	}

	public static class Debug
	{
		public static void Log(object message) => Host.Print(message?.ToString() ?? "Null");
		public static void LogError(object message) => Host.Error(message?.ToString() ?? "Null");
	}

	public static class Resources
	{
		public static Object Load(string path) => Host.resources.TryGetValue(path, out GameObject g) ? g : null;
		public static Object Load(string path, Type type)
		{
			GameObject g = (GameObject)Load(path);
			if (g == null || type == typeof(GameObject) || type == typeof(Object)) return g;
			foreach (Component c in g.components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
	}
}
