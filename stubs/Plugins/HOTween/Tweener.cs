// Stand-in for HOTween's Tweener: one property or field tween (float, Vector3, Color, Quaternion; any other type is set at the end),
// started from the value it finds on its first step, eased out (HOTween's default) and ending exactly on the end value.
using System;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		readonly object target;
		readonly PropertyInfo property;
		readonly FieldInfo field;
		readonly float duration;
		readonly object endValue;
		object startValue;
		float elapsed;
		internal readonly bool valid;

		internal Tweener(object target, float duration, string propertyName, object endValue)
		{
			this.target = target;
			this.duration = duration;
			property = target.GetType().GetProperty(propertyName, Flags);
			field = property == null ? target.GetType().GetField(propertyName, Flags) : null;
			Type type = property != null ? property.PropertyType : field?.FieldType;
			valid = type != null && (field != null || property.CanWrite);
			if (valid && endValue is IConvertible && type.IsPrimitive)
			{
				endValue = Convert.ChangeType(endValue, type);
			}
			this.endValue = endValue;
		}

		// Returns whether the tween is over (done, or its target destroyed).
		internal bool Step(float dt)
		{
			if (target is UnityEngine.Object unityObject && !unityObject)
			{
				return true;
			}
			if (startValue == null)
			{
				startValue = property != null ? property.GetValue(target) : field.GetValue(target);
			}
			elapsed += dt;
			float t = duration > 0f ? elapsed / duration : 1f;
			object value = t >= 1f ? endValue : Lerp(startValue, endValue, 1f - (1f - t) * (1f - t));
			if (property != null)
			{
				property.SetValue(target, value);
			}
			else
			{
				field.SetValue(target, value);
			}
			return t >= 1f;
		}

		static object Lerp(object from, object to, float t)
		{
			if (from is float f && to is float g)
			{
				return f + (g - f) * t;
			}
			if (from is Vector3 v && to is Vector3 w)
			{
				return v + (w - v) * t;
			}
			if (from is Color c && to is Color d)
			{
				return Color.Lerp(c, d, t);
			}
			if (from is Quaternion q && to is Quaternion r)
			{
				return Quaternion.Slerp(q, r, t);
			}
			return from;
		}
	}
}
