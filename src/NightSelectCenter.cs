using UnityEngine;

// On the night select list: centres the list on the current night's button.
public class NightSelectCenter : MonoBehaviour
{
	public void refresh()
	{
		int currentZone = PlayerPrefsX.GetInt("CurrentZone");
		foreach (NightSelectButtonLock button in GetComponentsInChildren<NightSelectButtonLock>(true))
		{
			if (button.nightIndex == currentZone)
			{
				Vector3 target = new Vector3(-button.transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
				SpringPanel.Begin(gameObject, target, 8f);
			}
		}
	}
}
