// Stand-in for UnityEngine's rendering, lights, particles and audio listener: they hold their values; nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public Material sharedMaterial;
		public Material[] sharedMaterials = new Material[0];
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public class ParticleSystem : Component
	{
	}

	public class Material : Object
	{
		/// <summary>
		/// Kept apart from the properties SetColor writes, whereas in Unity color reads and writes
		/// the "_Color" property.
		/// </summary>
		public Color color = Color.white;
		public Shader shader;
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public void SetColor(string propertyName, Color value)
		{
			properties[propertyName] = value;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			properties[propertyName] = texture;
		}

		public Texture GetTexture(string propertyName)
		{
			object value;
			return properties.TryGetValue(propertyName, out value) ? value as Texture : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			properties[propertyName + "_Offset"] = offset;
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Any name gives a new Shader, whereas Unity's Shader.Find returns null for a name it
			// does not know.
			return new Shader { name = name };
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];

		public void RecalculateBounds()
		{
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public class AudioListener : Behaviour
	{
	}

	public class GUIText : Behaviour
	{
		public string text = "";
	}
}
