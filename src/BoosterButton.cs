using UnityEngine;

// On a button of the booster ring: a tap sets its booster on the selected ReKiller.
public class BoosterButton : MonoBehaviour
{
	public GameDefs.BoosterType boosterType;

	private void OnClick()
	{
		GameManager.instance.SetBooster(boosterType, 0);
	}
}
