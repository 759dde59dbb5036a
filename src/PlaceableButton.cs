using UnityEngine;

// On a ReKiller, trap or power button: pressing it starts placing its prefab.
public class PlaceableButton : MonoBehaviour
{
	public Placeable placeablePrefab;

	private void OnPress(bool isDown)
	{
		// Placing starts on the press; the release (isDown false) does nothing.
		if (isDown)
		{
			GameManager.instance.OnPlace(placeablePrefab);
		}
	}
}
