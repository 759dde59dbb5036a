/*
 * setData stores a night's results, and go then starts a single run coroutine that reveals the
 * rows one after another with sounds and punches, counts the score up, picks a medal from that
 * night's ScoreDef thresholds, flags a new best and finally shows the continue button. OnEnable
 * hides every row and the button, so each showing starts blank. OnDisable stops the coroutines and
 * tweens and clears running, so a later go can start again. setData has to come before go, because
 * run reads the stored fields as it goes.
 */
using UnityEngine;
using System.Collections;

// The night's summary after a night is survived: score, kills, breaches, losses, coins, the medal earned and a new best.
public class ZoneWonPanel : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel scoreLabel;
	public UILabel killsLabel;
	public UILabel breachesLabel;
	public UILabel lossesLabel;
	public UILabel coinsLabel;
	public UILabel medalLabel;
	public UILabel newBestLabel;
	public UIButton continueButton;

	int zoneNum;
	int score;
	int zombiesKilled;
	int zombiesBreached;
	int defendersLost;
	int coins;
	int previousNightHighScore;
	/// <summary>
	/// Set while a run is in progress so a second go is ignored; cleared at the end of run and in
	/// OnDisable.
	/// </summary>
	bool running;

	/// <summary>
	/// countTime is both the score tween's length and the wait that follows it.
	/// </summary>
	static float countTime = 1.5f;
	static float rowTime = 0.4f;

	void OnEnable()
	{
		// Start all hidden
		running = false;
		foreach (UILabel label in new UILabel[] { scoreLabel, killsLabel, breachesLabel, lossesLabel, coinsLabel, medalLabel, newBestLabel })
		{
			label.gameObject.SetActive(false);
		}
		continueButton.gameObject.SetActive(false);
	}

	void OnDisable()
	{
		StopAllCoroutines();
		iTween.Stop(gameObject);
		running = false;
	}

	public void setData(int zoneNum, int score, int zombiesKilled, int zombiesBreached, int defendersLost, int coins, int previousNightHighScore)
	{
		this.zoneNum = zoneNum;
		this.score = score;
		this.zombiesKilled = zombiesKilled;
		this.zombiesBreached = zombiesBreached;
		this.defendersLost = defendersLost;
		this.coins = coins;
		this.previousNightHighScore = previousNightHighScore;
	}

	public void go()
	{
		if (running)
		{
			return;
		}
		running = true;
		StartCoroutine(run());
	}

	IEnumerator run()
	{
		// zoneNum is zero-based: 0 shows "NIGHT 1 SURVIVED!".
		titleLabel.text = "NIGHT " + (zoneNum + 1).ToString() + " SURVIVED!";
		iTween.PunchScale(gameObject, new Vector3(0.2f, 0.2f, 0.0f), 1.0f);
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(showRow(killsLabel, zombiesKilled.ToString("n0")));
		yield return StartCoroutine(showRow(breachesLabel, zombiesBreached.ToString("n0")));
		yield return StartCoroutine(showRow(lossesLabel, defendersLost.ToString("n0")));
		yield return StartCoroutine(showRow(coinsLabel, coins.ToString("n0")));

		scoreLabel.text = "0";
		scoreLabel.gameObject.SetActive(true);
		AudioController.Play("awardSwell");
		// The label is set to the exact score after the wait, since the last tween update may fall
		// short of it.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", (float)score, "time", countTime, "onupdatetarget", gameObject, "onupdate", "scoreCountCallback", "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(countTime);
		scoreLabel.text = score.ToString("n0");
		iTween.PunchScale(scoreLabel.gameObject, new Vector3(30f, 30f, 0f), 1.0f);

		// zoneNum indexes scoreDefs directly, so it must be in range. The thresholds are checked
		// from the highest down and the first one met wins: a score that meets goldScore but not
		// platScore shows GOLD. Below bronzeScore the medal label stays hidden.
		Achievements.ScoreDef scoreDef = AppManager.instance.achievements.scoreDefs[zoneNum];
		if (score >= scoreDef.platScore)
		{
			showMedal("PLATINUM", GameDefs.platShieldColor, "goldAward");
		}
		else if (score >= scoreDef.goldScore)
		{
			showMedal("GOLD", GameDefs.goldShieldColor, "goldAward");
		}
		else if (score >= scoreDef.silverScore)
		{
			showMedal("SILVER", GameDefs.silverShieldColor, "silverAward");
		}
		else if (score >= scoreDef.bronzeScore)
		{
			showMedal("BRONZE", GameDefs.bronzeShieldColor, "bronzeAward");
		}
		yield return new WaitForSeconds(1.0f);

		// Strictly greater, so tying the previous best does not count.
		if (score > previousNightHighScore)
		{
			newBestLabel.text = "NEW BEST!";
			newBestLabel.gameObject.SetActive(true);
			AudioController.Play("sting");
			iTween.PunchScale(newBestLabel.gameObject, new Vector3(30f, 30f, 0f), 1.0f);
			yield return new WaitForSeconds(1.0f);
		}

		continueButton.gameObject.SetActive(true);
		running = false;
	}

	IEnumerator showRow(UILabel label, string text)
	{
		label.text = text;
		label.gameObject.SetActive(true);
		AudioController.Play("swoosh");
		yield return new WaitForSeconds(rowTime);
	}

	void showMedal(string medal, Color color, string sound)
	{
		medalLabel.text = medal;
		medalLabel.color = color;
		medalLabel.gameObject.SetActive(true);
		AudioController.Play(sound);
	}

	void scoreCountCallback(float newValue)
	{
		// The cast truncates, so 1234.7 shows as 1,234 in an English culture.
		scoreLabel.text = ((int)newValue).ToString("n0");
	}
}
