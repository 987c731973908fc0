// Stand-in for Unity's Instantiate: clones a whole hierarchy with its components, copying their
// serialized fields, and points fields that referred inside the original hierarchy at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Builds copies and empty components, mapping each original to its clone, then copies fields
	/// through that map and wakes an active root.
	/// </summary>
	static class Cloner
	{
		public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Host.building++;
			GameObject root = CloneTree(source, null, map);
			foreach (var pair in map)
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			Host.building--;
			root.name = source.name + "(Clone)";
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			if (root.activeInHierarchy) Host.AwakeTree(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			copy.SetActive(source.activeSelf);
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null) { copy.transform.parentTransform = parent; parent.children.Add(copy.transform); }
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType());
				copy.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			to.enabledState = from.enabledState;
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly) f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || t.Namespace == "UnityEngine") return value;
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			// Dictionaries are copied here, though Unity does not serialize them.
			if (value is IDictionary d)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in d) copy[e.Key] = Remap(e.Value, map);
				return copy;
			}
			if (value is IList l)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in l) copy.Add(Remap(e, map));
				return copy;
			}
			if (!t.IsValueType && !t.IsSerializable) return value;
			object clone = t.IsValueType ? value : Activator.CreateInstance(t);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				f.SetValue(clone, Remap(f.GetValue(value), map));
			return clone;
		}
	}
}
