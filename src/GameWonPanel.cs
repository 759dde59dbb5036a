/*
 * Plays the end-of-game summary after the last night. For each of 11 nights, it slides in that
 * night's saved high score with a medal tier, counts the night score down to zero while counting
 * the running total up, and gives a random trap item for gold or platinum. OnEnable resets the
 * widgets and starts the finish coroutine by name, so OnDisable can stop it by the same name. The
 * iTween value tweens drive the two label callbacks at the end of the class.
 */
using UnityEngine;
using System.Collections;

public class GameWonPanel : MonoBehaviour {

	public UIPanel mainPanel;
	public UILabel nightLabel; 
	public UILabel nightScoreLabel; 
	public UILabel nightMedalLabel; 
	public UILabel totalScoreLabel; 
	public UILabel totalScoreLabelHeading;
	/// <summary>
	/// Running total before and after the current night is added. These are the endpoints of the
	/// count-up tween.
	/// </summary>
	int oldTotalScore;
	int newTotalScore;

	public UIButton finishButton; 
	public UIGrid nightGrid; 

	public UISprite topBackground;
	public UISprite bottomBackground;
	
	public UILabel title;
	
	void OnEnable ()
	{
		AudioController.PlayMusic("awardScreens");
		oldTotalScore = 0;
		newTotalScore = 0;
		
		finishButton.gameObject.SetActive(false);
		totalScoreLabel.gameObject.SetActive(false);
		totalScoreLabel.text = "0";
		topBackground.gameObject.SetActive(false);
		bottomBackground.gameObject.SetActive(false);
		totalScoreLabelHeading.gameObject.SetActive(false);
		// The night grid is parked at local x 1100 until finish slides it in.
		nightGrid.transform.localPosition = new Vector3(1100, nightGrid.transform.localPosition.y, nightGrid.transform.localPosition.z);
		title.text = "CONGRATULATIONS!\nYOU  SURVIVED ALL NIGHTS!";
		// It is started by string name because StopCoroutine with a string only stops coroutines
		// started that way.
		StartCoroutine("finish");
	}
	
	void OnDisable ()
	{
		StopCoroutine("finish");
	}
	
	public IEnumerator finish() {
		
		mainPanel.alpha = 0.0f;
			TweenAlpha.Begin(mainPanel.gameObject, 1, 1.0f );
		yield return new WaitForSeconds(2.0f);

		topBackground.gameObject.SetActive(true);
			TweenAlpha.Begin(topBackground.gameObject, 1, 1.0f );
		
	// There are 11 iterations, one per night, and each reads scoreDefs[i] and "NightHighScore"+i.
	// Index 0 is shown as "NIGHT 1".
	for(int i = 0; i < 11; i++){
		nightGrid.transform.localPosition =  new Vector3(1200, nightGrid.transform.localPosition.y, nightGrid.transform.localPosition.z);
		
		nightLabel.text = "NIGHT "+(i+1);
		
		// Tiers are tested from highest to lowest, so a score that meets the platinum threshold is
		// shown only as platinum. A score below bronze gets an empty medal label and white text.
		if(PlayerPrefsX.GetInt("NightHighScore"+i,0) >= AppManager.instance.achievements.scoreDefs[i].platScore)
		{
			nightMedalLabel.text = "PLATINUM";
			Color medalColor = GameDefs.platShieldColor;
			nightScoreLabel.color = medalColor;
			nightMedalLabel.color = medalColor;
		}
		else if(PlayerPrefsX.GetInt("NightHighScore"+i,0) >= AppManager.instance.achievements.scoreDefs[i].goldScore)
		{
			nightMedalLabel.text = "GOLD";
			Color medalColor = GameDefs.goldShieldColor;
			nightScoreLabel.color = medalColor;
			nightMedalLabel.color = medalColor;
		}
		else if(PlayerPrefsX.GetInt("NightHighScore"+i,0) >= AppManager.instance.achievements.scoreDefs[i].silverScore)
		{
			nightMedalLabel.text = "SILVER";
			Color medalColor = GameDefs.silverShieldColor;
			nightScoreLabel.color = medalColor;
			nightMedalLabel.color = medalColor;
		}
		else if(PlayerPrefsX.GetInt("NightHighScore"+i,0) >= AppManager.instance.achievements.scoreDefs[i].bronzeScore)
		{
			nightMedalLabel.text = "BRONZE";
			Color medalColor = GameDefs.bronzeShieldColor;
			nightScoreLabel.color = medalColor;
			nightMedalLabel.color = medalColor;
		}
		else
		{
			nightMedalLabel.text = string.Empty;
			nightScoreLabel.color = Color.white;
			nightMedalLabel.color = Color.white;
		}
		nightScoreLabel.text = PlayerPrefsX.GetInt("NightHighScore"+i,0).ToString("n0");
		
		// The grid starts each night at x 1200 and slides to -281.9 in one second while fading in.
		iTween.MoveTo(nightGrid.gameObject, iTween.Hash("x", -281.9, "time" ,1f, "islocal",true));
			TweenAlpha.Begin(nightGrid.gameObject, 1, 1.0f );
		
		AudioController.Play("swoosh");
		yield return new WaitForSeconds(1.0f);
		
		bottomBackground.gameObject.SetActive(true);
		totalScoreLabelHeading.gameObject.SetActive(true);
		totalScoreLabel.gameObject.SetActive(true);
		AudioController.Play("awardSwell");
		oldTotalScore = newTotalScore;
		// For example, with night scores 5000 then 3000, the second pass counts the total from
		// 5000 to 8000 while the night label runs from 3000 to 0. Both tweens take 3 s.
		newTotalScore += PlayerPrefsX.GetInt("NightHighScore"+i,0);
		
		// iTween calls countDownCallback and countUpCallback by name on this object each frame.
		iTween.ValueTo(gameObject, iTween.Hash("from", PlayerPrefsX.GetInt("NightHighScore"+i,0), "to", 0, "time",3, "onupdatetarget",gameObject, "onupdate","countDownCallback", "easetype", iTween.EaseType.linear));
		iTween.ValueTo(gameObject, iTween.Hash("from", oldTotalScore, "to", newTotalScore, "time",3, "onupdatetarget",gameObject, "onupdate","countUpCallback", "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(3.0f);

		// Platinum and gold both play the "goldAward" sound.
		if(PlayerPrefsX.GetInt("NightHighScore"+i,0) >= AppManager.instance.achievements.scoreDefs[i].platScore)
		{
			AudioController.Play("goldAward");
		}
		else if(PlayerPrefsX.GetInt("NightHighScore"+i,0) >= AppManager.instance.achievements.scoreDefs[i].goldScore)
		{
			AudioController.Play("goldAward");
		}
		else if(PlayerPrefsX.GetInt("NightHighScore"+i,0) >= AppManager.instance.achievements.scoreDefs[i].silverScore)
		{
			AudioController.Play("silverAward");
		}
		else if(PlayerPrefsX.GetInt("NightHighScore"+i,0) >= AppManager.instance.achievements.scoreDefs[i].bronzeScore)
		{
			AudioController.Play("bronzeAward");
		}
		iTween.PunchScale(totalScoreLabel.gameObject, new Vector3(30f,30f,0f), 1);
		yield return new WaitForSeconds(1.0f);
		
		if(PlayerPrefsX.GetInt("NightHighScore"+i,0) >= AppManager.instance.achievements.scoreDefs[i].platScore ||
		   PlayerPrefsX.GetInt("NightHighScore"+i,0) >= AppManager.instance.achievements.scoreDefs[i].goldScore)
		{
			// The integer Random.Range excludes its upper bound, so this picks one of cases 0 to
			// 5. Each case names a trap item and adds one to its inventory count.
			int randomAward = Random.Range(0,6);
			switch(randomAward)
			{	
				case 0:
					GameManager.instance.showToastMessage("You earned a [ffd000]Sticky Oil Trap[ffffff]!", null, true, "unlocked", 0);
					PlayerPrefsX.SetInt("NumTarPuddles", PlayerPrefsX.GetInt("NumTarPuddles")+1);					
				break;
				case 1:
					GameManager.instance.showToastMessage("You earned a [ffd000]Jaws of UnDeath Trap[ffffff]!", null, true, "unlocked", 0);
					PlayerPrefsX.SetInt("NumZombieTraps", PlayerPrefsX.GetInt("NumZombieTraps")+1);
				break;
				case 2:
					GameManager.instance.showToastMessage("You earned a [ffd000]Walker Mine[ffffff]!", null, true, "unlocked", 0);
					PlayerPrefsX.SetInt("NumProximityMines", PlayerPrefsX.GetInt("NumProximityMines")+1);
				break;
				case 3:
					GameManager.instance.showToastMessage("You earned a [ffd000]Zomb Bomb[ffffff]!", null, true, "unlocked", 0);
					PlayerPrefsX.SetInt("NumNukes", PlayerPrefsX.GetInt("NumNukes")+1);
				break;
				case 4:
					GameManager.instance.showToastMessage("You earned a [ffd000]Corpse Cocktail[ffffff]!", null, true, "unlocked", 0);
					PlayerPrefsX.SetInt("NumFireRains", PlayerPrefsX.GetInt("NumFireRains")+1);
				break;
				case 5:
					GameManager.instance.showToastMessage("You earned a [ffd000]Stun Grenade[ffffff]!", null, true, "unlocked", 0);
					PlayerPrefsX.SetInt("NumFlashBangs", PlayerPrefsX.GetInt("NumFlashBangs")+1);
				break;
			}
			yield return new WaitForSeconds(2.0f);
		}
		
		// The grid leaves to x -1600 and fades out in half a second before the next night resets
		// it to 1200.
		iTween.MoveTo(nightGrid.gameObject, iTween.Hash("x", -1600, "time" ,0.5f, "islocal", true));
			TweenAlpha.Begin(nightGrid.gameObject, 0, 0.5f );
		yield return new WaitForSeconds(0.5f);
		
		iTween.Stop(nightGrid.gameObject);
	}
		// After all nights, the title changes and the finish button appears after 3 s.
		title.text = "THANKS FOR PLAYING!\nTRY FOR ALL PLATINUM BADGES!";
		totalScoreLabelHeading.GetComponent<SparkleText>().enabled = true;
		topBackground.gameObject.SetActive(false);
		yield return new WaitForSeconds(3.0f);
		finishButton.gameObject.SetActive(true);
	}
	void countDownCallback(int newValue) {
		nightScoreLabel.text = newValue.ToString("n0");
	}
	
	void countUpCallback(int newValue) {
		totalScoreLabel.text = newValue.ToString("n0");
	}
}
