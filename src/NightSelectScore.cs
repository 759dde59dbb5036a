/*
 * Fills a night's score label on enable. Finished nights show the saved high score tinted by the
 * saved shield tier, the current night shows wave progress as a percentage, and locked nights show
 * nothing. It expects a UILabel on the same object.
 */
using UnityEngine;

public class NightSelectScore : MonoBehaviour {
	public int nightIndex;
	UILabel text;

	public Color platColor = Color.white;
	public Color bronzeColor = Color.white;
	public Color silverColor = Color.white;
	public Color goldColor = Color.white;
	
	// Use this for initialization
	void Awake () {
		text = GetComponent<UILabel>();
	}
	
	void OnEnable () {
		int highScore = PlayerPrefsX.GetInt("NightHighScore"+nightIndex);
		if(nightIndex < PlayerPrefsX.GetInt("CurrentZone")){
			text.text = highScore.ToString("n0");
			// Tiers 3 to 0 map to platinum, gold, silver and bronze; any other value keeps the
			// label's previous color.
			if(PlayerPrefsX.GetInt("NightHighShield"+nightIndex) == 3)
				text.color = platColor;
			else if(PlayerPrefsX.GetInt("NightHighShield"+nightIndex) == 2)
				text.color = goldColor;
			else if(PlayerPrefsX.GetInt("NightHighShield"+nightIndex) == 1)
				text.color = silverColor;
			else if(PlayerPrefsX.GetInt("NightHighShield"+nightIndex) == 0)
				text.color = bronzeColor;
			
		}else if(nightIndex == PlayerPrefsX.GetInt("CurrentZone")){
			// The float cast avoids integer division; for example, wave 3 of 12 gives 0.25, shown
			// as 25 percent.
			text.text = ((float)PlayerPrefsX.GetInt("CurrentWave")/GameDefs.zones[nightIndex].waves.Length).ToString("P0");
			text.color = Color.white;
		}else{
			text.text = string.Empty;
			text.color = Color.white;
		}
	}
}
