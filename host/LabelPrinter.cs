using UnityEngine;

namespace ReKillers.Host
{
	// The host's part in navMeshScene: prints what a label of the game shows (a toast, a title), as it comes.
	public class LabelPrinter : MonoBehaviour
	{
		public UILabel label;
		public string prefix;
		string shown = "";

		void LateUpdate()
		{
			if (label.text != shown)
			{
				shown = label.text;
				if (shown != "")
				{
					Engine.Log(prefix + ": " + shown);
				}
			}
		}
	}
}
