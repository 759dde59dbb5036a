// Stand-in for UnityEngine.Camera, plain: Camera.main is the enabled camera of an active object tagged MainCamera; every camera
// projects top-down and orthographically (looking down -y, `orthographicSize` half the height in world units), so that the
// screen, viewport and world calls agree with each other.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float depth;
		public int cullingMask = -1;
		public float orthographicSize = 20f;

		public static Camera main
		{
			get
			{
				return Engine.Live().Where(go => go.tag == "MainCamera" && go.activeInHierarchy)
					.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}

		float HalfWidth
		{
			get { return orthographicSize * Screen.width / Screen.height; }
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 eye = transform.position;
			return new Vector3((position.x - eye.x) / (2f * HalfWidth) + 0.5f, (position.z - eye.z) / (2f * orthographicSize) + 0.5f, eye.y - position.y);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 eye = transform.position;
			return new Vector3(eye.x + (position.x - 0.5f) * 2f * HalfWidth, eye.y - position.z, eye.z + (position.y - 0.5f) * 2f * orthographicSize);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
			return new Ray(origin, Vector3.down);
		}
	}
}
