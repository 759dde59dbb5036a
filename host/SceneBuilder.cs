using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ReKillers.Host
{
	// What the scene builders share: blank named objects, and a reflection pass that fills a script's serialized references.
	public static class SceneBuilder
	{
		static readonly System.Collections.Generic.List<GameObject> built = new System.Collections.Generic.List<GameObject>();

		public static GameObject Blank(string name, Transform parent = null, bool active = true)
		{
			var go = new GameObject(name);
			built.Add(go);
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
		// field, with that component; the rest get what Unity's serialization gives them (see Serialized).
		public static void Fill(Component script)
		{
			Serialized(script);
			foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				Type type = field.FieldType;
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

		// As Unity deserializes a script: its public arrays, lists and strings are empty, never null.
		public static void Serialized(Component script)
		{
			foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				Type type = field.FieldType;
				if (field.GetValue(script) != null || field.IsInitOnly)
				{
					continue;
				}
				if (type.IsArray)
				{
					field.SetValue(script, Array.CreateInstance(type.GetElementType(), 0));
				}
				else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
				{
					field.SetValue(script, Activator.CreateInstance(type));
				}
				else if (type == typeof(string))
				{
					field.SetValue(script, "");
				}
			}
		}

		// The end of a scene's build: every script on the objects built gets Unity's serialized defaults.
		public static void Finish()
		{
			foreach (GameObject go in built)
			{
				foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
				{
					Serialized(script);
				}
			}
			built.Clear();
		}

		// The store's items: a PurchaseButton for each product id of GameDefs (IAP_*), named after it, on its tab's panel.
		public static void StoreItems(UIPanel gems, UIPanel elites, UIPanel boosters, UIPanel items)
		{
			foreach (FieldInfo field in typeof(GameDefs).GetFields().Where(f => f.IsLiteral && f.FieldType == typeof(string) && f.Name.StartsWith("IAP_")))
			{
				string id = (string)field.GetValue(null);
				UIPanel tab = id.Contains("GemPack") ? gems : id.Contains("Elite") ? elites : id.Contains("Booster") ? boosters : items;
				Button<PurchaseButton>(id, tab.transform).productId = id.ToLower();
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
