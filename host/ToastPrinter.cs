using UnityEngine;

namespace ReKillers.Host
{
	// The host's part in navMeshScene: prints each toast the game shows, as it comes.
	public class ToastPrinter : MonoBehaviour
	{
		public UILabel toastLabel;
		string shown = "";

		void LateUpdate()
		{
			if (toastLabel.text != shown)
			{
				shown = toastLabel.text;
				Engine.Log("toast: " + shown);
			}
		}
	}
}
