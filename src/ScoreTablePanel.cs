/*
 * Animates a badge table for one zone each time the panel is enabled. The panel fades in, and the
 * medal label and shield grids slide from off-screen to fixed local x positions. The silver, gold
 * and platinum score labels count up from 0 to that zone's thresholds in scoreDefs. Each count-up
 * calls back into this component to write the formatted number. OnDisable stops the grid slides.
 */
using UnityEngine;
using System.Linq;

public class ScoreTablePanel : MonoBehaviour
{
	/// <summary>
	/// Zero-based index into scoreDefs; shown to players as zoneNum + 1.
	/// </summary>
	public int zoneNum;

	public UILabel title;
	public UILabel bronzeScoreLabel;
	public UILabel silverScoreLabel;
	public UILabel goldScoreLabel;
	public UILabel platinumScoreLabel;
	public UILabel bronzeMedalLabel;
	public UILabel silverMedalLabel;
	public UILabel goldMedalLabel;
	public UILabel platinumMedalLabel;
	public UILabel bronzeLabel;
	public UILabel silverLabel;
	public UILabel goldLabel;
	public UILabel platinumLabel;
	public UIGrid medalLabelGrid;
	public UIGrid shieldGrid;
	public UISprite pointsHint1;
	public UISprite pointsHint2;

	
	private void OnEnable()
	{
		// Hints start invisible and fade in later only for zones other than 0.
		pointsHint1.alpha = 0.0f;
		pointsHint2.alpha = 0.0f;

		// Original positions are kept so only x changes; y and z stay put.
		Vector3 origMedalLabelGridPos = medalLabelGrid.transform.localPosition;
		Vector3 origShieldGridPos = shieldGrid.transform.localPosition;

		// Starts the panel invisible so the TweenAlpha below fades it in over 0.5 s.
		gameObject.GetComponent<UIPanel>().alpha = 0.0f;

		AudioController.Play("swoosh");

		TweenAlpha.Begin(gameObject, 0.5f, 1.0f);

		// Position off screen
		medalLabelGrid.transform.localPosition = new Vector3(-1000, origMedalLabelGridPos.y, origMedalLabelGridPos.z);
		shieldGrid.transform.localPosition = new Vector3(200, origShieldGridPos.y, origShieldGridPos.z);
		// Both slides take 1 s in local coordinates, ending at fixed x values whatever the start
		// positions were.
		iTween.MoveTo(medalLabelGrid.gameObject, iTween.Hash("x", -420.5f, "time", 1f, "islocal", true));
		iTween.MoveTo(shieldGrid.gameObject, iTween.Hash("x", -417.94f, "time", 1f, "islocal", true));

		// zoneNum 0 gives "NIGHT 1 SURVIVAL BADGES".
		title.text = "NIGHT " + (zoneNum + 1) + " SURVIVAL BADGES";
		
		silverScoreLabel.text = "0";
		goldScoreLabel.text = "0";
		platinumScoreLabel.text = "0";

		// Each tier's score, medal and name labels take that tier's shield colour from GameDefs.
		bronzeScoreLabel.color = GameDefs.bronzeShieldColor;
		silverScoreLabel.color = GameDefs.silverShieldColor;
		goldScoreLabel.color = GameDefs.goldShieldColor;
		platinumScoreLabel.color = GameDefs.platShieldColor;
		bronzeMedalLabel.color = GameDefs.bronzeShieldColor;
		silverMedalLabel.color = GameDefs.silverShieldColor;
		goldMedalLabel.color = GameDefs.goldShieldColor;
		platinumMedalLabel.color = GameDefs.platShieldColor;
		bronzeLabel.color = GameDefs.bronzeShieldColor;
		silverLabel.color = GameDefs.silverShieldColor;
		goldLabel.color = GameDefs.goldShieldColor;
		platinumLabel.color = GameDefs.platShieldColor;

		// Counts from 0 to the silver threshold over 1 s, linearly. iTween calls
		// tweenOnUpdateScoreSilverCallback on this object with each value.
		iTween.ValueTo(silverScoreLabel.gameObject, 
		               iTween.Hash("from", 0, 
		            		"to", AppManager.instance.achievements.scoreDefs[zoneNum].silverScore,
		            		"time", 1, 
		            		"onupdatetarget", gameObject, 
		            		"onupdate", "tweenOnUpdateScoreSilverCallback",
			            	"easetype", iTween.EaseType.linear));

		iTween.ValueTo(goldScoreLabel.gameObject, 
		               iTween.Hash("from", 0, 
		            		"to", AppManager.instance.achievements.scoreDefs[zoneNum].goldScore,
		            		"time", 1,
		            		"onupdatetarget", gameObject,
		            		"onupdate", "tweenOnUpdateScoreGoldCallback",
			            	"easetype", iTween.EaseType.linear));

		iTween.ValueTo(platinumScoreLabel.gameObject, 
		               iTween.Hash("from", 0, 
		            		"to", AppManager.instance.achievements.scoreDefs[zoneNum].platScore,
		            		"time", 1,
		            		"onupdatetarget", gameObject,
		            		"onupdate", "tweenOnUpdateScorePlatinumCallback",
			            	"easetype", iTween.EaseType.linear));

		if(zoneNum != 0) {
			// Show the points hint because this score is complicated
			TweenAlpha.Begin(pointsHint1.gameObject, 1f, 1f);
			TweenAlpha.Begin(pointsHint2.gameObject, 1f, 1f);
		}
	}
	
	/// <summary>
	/// "n0" formats with group separators and no decimals, e.g. 12500 as "12,500" under an English
	/// culture.
	/// </summary>
	void tweenOnUpdateScoreSilverCallback(int newValue) {
		silverScoreLabel.text = newValue.ToString("n0");
	}

	void tweenOnUpdateScoreGoldCallback(int newValue) {
		goldScoreLabel.text = newValue.ToString("n0");
	}

	void tweenOnUpdateScorePlatinumCallback(int newValue) {
		platinumScoreLabel.text = newValue.ToString("n0");
	}

	private void OnDisable()
	{
		// Stops the slides on disable, so the next OnEnable restarts them from off-screen.
		iTween.Stop(medalLabelGrid.gameObject);
		iTween.Stop(shieldGrid.gameObject);	
	}

}
