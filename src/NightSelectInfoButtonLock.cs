/*
 * Shows the info button for finished and current nights and hides it for nights past the saved
 * CurrentZone, checked on each enable.
 */
using UnityEngine;

public class NightSelectInfoButtonLock : MonoBehaviour {
	public int nightIndex;
	UIButton button;
	// Use this for initialization
	void Awake () {
		button = GetComponent<UIButton>();
	}
	
	void OnEnable () {
		if(nightIndex < PlayerPrefsX.GetInt("CurrentZone")){
			if(button != null){
				button.gameObject.SetActive(true);
			}
		}else if(nightIndex == PlayerPrefsX.GetInt("CurrentZone")){
			if(button != null){
				button.gameObject.SetActive(true);
			}
		}else{
			if(button != null){
				// The button sits on this object, so hiding it also keeps OnEnable from running
				// until something reactivates the object.
				button.gameObject.SetActive(false); // Disabled, no need to see
			}
		}
	}
}
