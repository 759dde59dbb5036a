// Stand-in for UnityEngine's small types: Space, SendMessageOptions, QueueMode, PlayMode, the RequireComponent, HideInInspector
// and SerializeField attributes, and LayerMask with one fixed table of the layer names the game uses.
using System;

namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public enum QueueMode
	{
		CompleteOthers,
		PlayNow
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public struct LayerMask
	{
		// Unity's built-in layers, then the game's: NGUI, GroundPlane, Walls (layer 10, the game's raw mask 1024); floors are 15 and up.
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "NGUI", "GroundPlane", "Walls" };

		public int value;

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(names, layerName);
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.value;
		}

		public static implicit operator LayerMask(int value)
		{
			return new LayerMask { value = value };
		}
	}
}
