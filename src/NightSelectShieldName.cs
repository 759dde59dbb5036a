/*
 * Names the shield tier earned on a finished night, writes PROGRESS for the current night and
 * clears the label for locked ones, by comparing nightIndex with the saved CurrentZone on each
 * enable. It requires a UILabel on the same object.
 */
using UnityEngine;

public class NightSelectShieldName : MonoBehaviour {
	public int nightIndex;
	UILabel text;
	public string lockedText;
	public string unlockedText;
	public string currentText;
	
	public Color bronzeColor = Color.white;
	public Color silverColor = Color.white;
	public Color goldColor = Color.white;
	public Color platColor = Color.white;
	// Use this for initialization
	void Awake () {
		text = GetComponent<UILabel>();
	}
	
	void OnEnable () {
		if(nightIndex < PlayerPrefsX.GetInt("CurrentZone")){
			// These are separate ifs, but the tiers are exclusive, so at most one sets the label;
			// a value outside 0 to 3 leaves the text and color as they were.
			if(PlayerPrefsX.GetInt("NightHighShield"+nightIndex) == 3){
				text.text = "PLATINUM";
				text.color = platColor;
			}if(PlayerPrefsX.GetInt("NightHighShield"+nightIndex) == 2){
				text.text = "GOLD";
				text.color = goldColor;
			}if(PlayerPrefsX.GetInt("NightHighShield"+nightIndex) == 1){
				text.text = "SILVER";
				text.color = silverColor;
			}if(PlayerPrefsX.GetInt("NightHighShield"+nightIndex) == 0){
				text.text = "BRONZE";
				text.color = bronzeColor;
			}
		}else if(nightIndex == PlayerPrefsX.GetInt("CurrentZone")){
			text.text = "PROGRESS";
			text.color = Color.white;
		}else{
			text.text = string.Empty;
			text.color = Color.white;
		}
	}
}
