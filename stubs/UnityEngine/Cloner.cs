// Part of the engine stand-in (not Unity API): Instantiate's deep copy of a GameObject hierarchy. Each component's fields are copied;
// references to objects inside the copied hierarchy point at the copies; arrays and lists are new; delegates are not copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyHierarchy(source, null, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			foreach (var pair in map.ToArray())
			{
				if (pair.Key is Component c && !(c is Transform))
				{
					CopyFields(c, pair.Value, c.GetType(), map);
				}
			}
			if (copy.activeInHierarchy)
			{
				Engine.PropagateActivation(copy, true);
			}
			return original is GameObject ? copy : map[original];
		}

		static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			if (!source.activeSelf)
			{
				copy.SetActive(false);
			}
			Transform t = copy.transform;
			if (parent != null)
			{
				t.parent = parent;
			}
			t.localPos = source.transform.localPos;
			t.localRot = source.transform.localRot;
			t.localScl = source.transform.localScl;
			map[source] = copy;
			map[source.transform] = t;
			foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children.ToArray())
			{
				CopyHierarchy(child.gameObject, t, map);
			}
			return copy;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				// Every instance field is copied, private and unserialized ones included, unlike
				// Unity's Instantiate, which carries over only serialized fields.
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (t == typeof(Behaviour) && f.Name != "isEnabled" || t == typeof(MonoBehaviour) || typeof(Delegate).IsAssignableFrom(f.FieldType))
					{
						continue;
					}
					object value = f.GetValue(from);
					if (value == null || f.IsInitOnly && !f.FieldType.IsValueType)
					{
						continue;
					}
					object copied;
					if (TryCopy(value, map, out copied))
					{
						f.SetValue(to, copied);
					}
				}
			}
		}

		static bool TryCopy(object value, Dictionary<Object, Object> map, out object copied)
		{
			copied = value;
			if (value is Object obj)
			{
				Object mapped;
				if (map.TryGetValue(obj, out mapped))
				{
					copied = mapped;
				}
				return true;
			}
			Type type = value.GetType();
			if (type.IsValueType || value is string)
			{
				return true;
			}
			if (value is Array array)
			{
				Array a = (Array)array.Clone();
				for (int i = 0; i < a.Length; i++)
				{
					object element = a.GetValue(i);
					object e;
					if (element != null && TryCopy(element, map, out e))
					{
						a.SetValue(e, i);
					}
				}
				copied = a;
				return true;
			}
			if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(type);
				foreach (object element in list)
				{
					object e = element;
					if (element != null)
					{
						TryCopy(element, map, out e);
					}
					l.Add(e);
				}
				copied = l;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.IsClass && !(value is Delegate))
			{
				object clone = Activator.CreateInstance(type, true);
				CopyFields(value, clone, type, map);
				copied = clone;
				return true;
			}
			return false;
		}
	}
}
