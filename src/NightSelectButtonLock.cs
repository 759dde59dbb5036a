/*
 * Sets up a night-select button from the saved CurrentZone each time it is enabled. Earlier nights
 * replay with their index as the parameter, the current night continues, and later nights lose
 * their collider so they cannot be clicked.
 */
using UnityEngine;

public class NightSelectButtonLock : MonoBehaviour {
	public int nightIndex;
	UIButton button;
	// Use this for initialization
	void Awake () {
		button = GetComponent<UIButton>();
	}
	
	void OnEnable () {
		if(nightIndex < PlayerPrefsX.GetInt("CurrentZone")){
			if(button != null){
				button.collider.enabled = true;
				button.GetComponent<MenuCommand>().command = MenuManager.MenuCommandEnum.ReplayGame;
				button.GetComponent<MenuCommand>().param = nightIndex;
			}
		}else if(nightIndex == PlayerPrefsX.GetInt("CurrentZone")){
			if(button != null){
				button.collider.enabled = true;
				// The MenuCommand parameter is left as it was.
				button.GetComponent<MenuCommand>().command = MenuManager.MenuCommandEnum.ContinueGame;
			}
		}else{
			if(button != null){
				button.collider.enabled = false;
			}
		}
	}
}
