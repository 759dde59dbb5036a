// Stand-in for UnityEngine.Object: names, Unity's fake-null, Destroy, DontDestroyOnLoad, Instantiate and the FindObject calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		readonly int id = nextId++;
		string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return id;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return IsNull(this);
			}
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return id;
		}

		public override string ToString()
		{
			// Uses the short type name, giving "Cube (GameObject)", where Unity writes the full
			// name, "Cube (UnityEngine.GameObject)".
			return name + " (" + GetType().Name + ")";
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
			{
				Engine.QueueDestroy(obj, Time.time + t);
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				go.transform.root.gameObject.dontDestroyOnLoad = true;
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.Live())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				found.AddRange(go.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
			}
			Array typed = Array.CreateInstance(type, found.Count);
			Array.Copy(found.ToArray(), typed, found.Count);
			return (Object[])typed;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, position, rotation);
		}
	}
}
