using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ReKillers.Host
{
	// What the scene builders share: blank named objects, and a reflection pass that fills a script's serialized references.
	public static class SceneBuilder
	{
		public static GameObject Blank(string name, Transform parent = null, bool active = true)
		{
			var go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent;
			}
			go.SetActive(active);
			return go;
		}

		public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
		{
			return Blank(name, parent, active).AddComponent<T>();
		}

		// Every public field of a GameObject or component type that is still empty gets a blank child object named after the
		// field, with that component; arrays of them get no elements.
		public static void Fill(Component script)
		{
			foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				Type type = field.FieldType;
				if (type.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(type.GetElementType()))
				{
					if (field.GetValue(script) == null)
					{
						field.SetValue(script, Array.CreateInstance(type.GetElementType(), 0));
					}
					continue;
				}
				if (field.GetValue(script) as UnityEngine.Object || !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
				{
					continue;
				}
				GameObject go = Blank(field.Name, script.transform);
				if (type == typeof(GameObject))
				{
					field.SetValue(script, go);
				}
				else if (!type.IsAbstract && type != typeof(Component))
				{
					field.SetValue(script, type == typeof(Transform) ? go.transform : go.AddComponent(type));
				}
			}
		}

		// A tappable button: a collider (NGUI's hit area), a UIButton and the given command component.
		public static T Button<T>(string name, Transform parent) where T : Component
		{
			GameObject go = Blank(name, parent);
			go.AddComponent<BoxCollider>();
			go.AddComponent<UIButton>();
			return go.AddComponent<T>();
		}
	}
}
