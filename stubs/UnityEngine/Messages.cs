// Part of the engine stand-in (not Unity API): calls a method by name on a behaviour, at any access level and the most derived first,
// as Unity does for Awake, Update, SendMessage and StartCoroutine(string).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			MethodInfo found;
			if (cache.TryGetValue((type, name), out found))
			{
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						found = m;
						if (m.GetParameters().Length == 1)
						{
							break;
						}
					}
				}
			}
			cache[(type, name)] = found;
			return found;
		}

		// Returns whether a receiver was found.
		internal static bool Call(Component target, string name, object value)
		{
			if (Find(target.GetType(), name) == null)
			{
				return false;
			}
			Invoke(target, name, value);
			return true;
		}

		internal static object Invoke(Component target, string name, object value)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null)
			{
				return null;
			}
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { Convert(value, ps[0].ParameterType) };
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		static object Convert(object value, Type type)
		{
			if (value == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type.IsInstanceOfType(value))
			{
				return value;
			}
			if (value is IConvertible && (type.IsPrimitive || type.IsEnum))
			{
				return type.IsEnum ? Enum.ToObject(type, value) : System.Convert.ChangeType(value, type);
			}
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
	}
}
