// Stand-in for iTween's iTweenPath: a named list of nodes set in the scene; GetPath returns a copy of the nodes of the active path
// of that name (case-insensitive, as in iTween). Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	public static Vector3[] GetPath(string requestedName)
	{
		foreach (iTweenPath path in FindObjectsOfType(typeof(iTweenPath)))
		{
			if (string.Equals(path.pathName, requestedName, System.StringComparison.OrdinalIgnoreCase))
			{
				return path.nodes.ToArray();
			}
		}
		Debug.Log("No path with that name (" + requestedName + ") exists! Are you sure you wrote it correctly?");
		return null;
	}
}
