using UnityEngine;
using System.Collections;

namespace Utils
{
	// Small helpers the game's scripts share: delayed code for StartCoroutine and a search of a hierarchy by name.
	public static class Misc
	{
		public static IEnumerator runCodeAfterDelay(float seconds, System.Action code)
		{
			yield return new WaitForSeconds(seconds);
			code();
		}

		// Depth first, the root included; null when no transform of that name is below the root.
		public static Transform SearchHierarchyForTransform(Transform root, string name)
		{
			if (root.name == name)
			{
				return root;
			}
			foreach (Transform child in root)
			{
				Transform found = SearchHierarchyForTransform(child, name);
				if (found)
				{
					return found;
				}
			}
			return null;
		}
	}
}
