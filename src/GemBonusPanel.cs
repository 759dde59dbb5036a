/*
 * Shows the gem reward for finishing a night, based on the coins earned. setData stores the zone
 * and coins, then go starts run once. run finds the highest coin tier reached, caps its gem value
 * by zone, reveals each tier row up to that one, and dims the rest. It then sets the continue
 * button's command for a replay or a normal game, awards the gems through AppManager, and logs an
 * analytics event.
 */
using UnityEngine;
using System.Collections;

public class GemBonusPanel : MonoBehaviour {
	public UILabel statusLabel;
	public UILabel tipLabel;
	public UILabel[] coinLabels;
	public UISprite[] gemSprites;
	public UISprite[] coinSprites;
	public UILabel[] gemLabels;
	public UIButton continueButton;
	public UISprite continueButtonBg;
	public UIButton replayButton;
	public UISprite replayButtonBg;
	
	public UILabel continueButtonLabel;
	
	int moneyEarned;
	int zoneNum;
	/// <summary>
	/// Set by go and cleared at the end of run, so extra go calls during the animation are ignored.
	/// </summary>
	bool running;

	/// <summary>
	/// These tables are parallel: earning at least COIN_VALUES[i] coins is worth GEM_VALUES[i] gems
	/// before the zone cap. Both must match the row arrays in length.
	/// </summary>
	static int[] GEM_VALUES = new int[] { 1, 2, 3, 5, 10, 25, 50, 100 };
	static int[] COIN_VALUES = new int[] { 0, 1000, 2500, 5000, 10000, 15000, 25000, 50000 };

	static float dimAlpha = 0.33f;

	void OnEnable() {
		// Start all hidden
		int n=0;
		foreach(UILabel label in coinLabels) {
			// Row 0 is the zero-coin tier and keeps its existing label text.
			if(n!=0 && n<COIN_VALUES.Length)
				label.text = COIN_VALUES[n].ToString("n0");
			n++;
			label.alpha = 0.0f;
		}
		foreach(UILabel label in gemLabels) {
			label.alpha = 0.0f;
		}
		foreach(UISprite sprite in gemSprites) {
			sprite.alpha = 0.0f;
		}
		foreach(UISprite sprite in coinSprites) {
			sprite.alpha = 0.0f;
		}
		tipLabel.alpha = 0.0f;
		continueButton.gameObject.SetActive(false);
		replayButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Must be called before go, since run reads both fields.
	/// </summary>
	public void setData(int zoneNum, int moneyEarnedThisZone) {
		moneyEarned = moneyEarnedThisZone;
		this.zoneNum = zoneNum;
	}
	public void go() {
		if(running)
			return;
		running = true;
		StartCoroutine(run());
	}
	public IEnumerator run() {
		AudioController.Play("gemScreenShimmer");
		int bonusAwarded = 0;
		int n = 0;
		// The scan runs from the top tier down, and the first threshold met wins. For example,
		// 12000 coins gives n = 4 and 10 gems. In zone 3 that is capped to 5, and the event logged
		// is "GemBonus:Zone4x5".
		for(n=COIN_VALUES.Length-1;n>=0;n--) {
			if(moneyEarned >= COIN_VALUES[n]) {
				bonusAwarded = GEM_VALUES[n];
				// These are per-zone caps on the tier's gem value. A zone number above 10 keeps
				// the uncapped value.
				if(zoneNum == 0)
					bonusAwarded = Mathf.Clamp(bonusAwarded, 0, 1);
				if(zoneNum == 1)
					bonusAwarded = Mathf.Clamp(bonusAwarded, 0, 2);
				if(zoneNum == 2)
					bonusAwarded = Mathf.Clamp(bonusAwarded, 0, 2);
				if(zoneNum == 3)
					bonusAwarded = Mathf.Clamp(bonusAwarded, 0, 5);
				if(zoneNum == 4)
					bonusAwarded = Mathf.Clamp(bonusAwarded, 0, 5);
				if(zoneNum == 5)
					bonusAwarded = Mathf.Clamp(bonusAwarded, 0, 10);
				if(zoneNum == 6)
					bonusAwarded = Mathf.Clamp(bonusAwarded, 0, 25);
				if(zoneNum == 7)
					bonusAwarded = Mathf.Clamp(bonusAwarded, 0, 50);
				if(zoneNum == 8)
					bonusAwarded = Mathf.Clamp(bonusAwarded, 0, 50);
				if(zoneNum == 9)
					bonusAwarded = Mathf.Clamp(bonusAwarded, 0, 50);
				if(zoneNum == 10)
					bonusAwarded = Mathf.Clamp(bonusAwarded, 0, 100);
				break;
			}
		}
		// The lowest tier always gives 1 gem, and the top tier omits the hint about earning more
		// coins.
		if(n == 0) {
			tipLabel.text = "You earned [00ff55]1 Zombie Gem![ffffff]  Survive the night with more coins to earn a bigger gem bonus.";
		} else if(n == COIN_VALUES.Length-1) {
			tipLabel.text = "You earned [00ff55]"+bonusAwarded.ToString()+" Zombie Gems!";
		} else {
			tipLabel.text = "You earned [00ff55]"+bonusAwarded.ToString()+" Zombie Gems![ffffff]  Survive the night with more coins to earn a bigger gem bonus.";
		}
		statusLabel.text = "You survived Night "+(zoneNum+1).ToString()+" with [ffd000]"+moneyEarned.ToString("n0")+"[ffffff] Zombie Coins!";
		iTween.PunchScale(gameObject,new Vector3(0.2f,0.2f,0.0f),1.0f);
		yield return new WaitForSeconds(1.0f);
		// Rows 0 to n light up one every half second. Each row except the reached tier is then
		// dimmed to dimAlpha.
		for(int i=0;i<=n;i++) {
			coinLabels[i].alpha = 1.0f;
			gemLabels[i].alpha = 1.0f;
			gemSprites[i].alpha = 1.0f;
			coinSprites[i].alpha = 1.0f;
			AudioController.Play("gemDing");
			iTween.RotateBy(gemSprites[i].gameObject,iTween.Hash("amount",new Vector3(0.0f,2.0f,0.0f),
					"islocal",true,"time",0.5f));
			yield return new WaitForSeconds(0.5f);
			if(i!=n) {
				coinLabels[i].alpha = dimAlpha;
				gemLabels[i].alpha = dimAlpha;
				gemSprites[i].alpha = dimAlpha;
				coinSprites[i].alpha = dimAlpha;
			}
		}
		yield return new WaitForSeconds(1.0f);
		// Rows above the reached tier fade to the dim level.
		n++;
		while(n<COIN_VALUES.Length) {
			TweenAlpha.Begin(coinLabels[n].gameObject,0.5f,dimAlpha);
			TweenAlpha.Begin(coinSprites[n].gameObject,0.5f,dimAlpha);
			TweenAlpha.Begin(gemSprites[n].gameObject,0.5f,dimAlpha);
			TweenAlpha.Begin(gemLabels[n].gameObject,0.5f,dimAlpha);
			n++;
		}
		TweenAlpha.Begin(tipLabel.gameObject,0.5f,1.0f);
		yield return new WaitForSeconds(2.0f);
		// In a replay, the continue button exits without confirmation and the replay button is
		// shown. Otherwise, continue opens the award screen.
		if(AppManager.instance.startGameType == AppManager.StartGameType.Replay) {
			continueButtonLabel.text = "Finish";
			continueButton.GetComponent<GameCommand>().command = GameManager.GameCommandEnum.ExitGameNoConfirm;
		} else {
			continueButton.GetComponent<GameCommand>().command = GameManager.GameCommandEnum.EnterAwardScreen;
			continueButtonLabel.text = "Continue";
		}
		if(AppManager.instance.startGameType == AppManager.StartGameType.Replay) {
			replayButton.gameObject.SetActive(true);
		} else {
			replayButton.gameObject.SetActive(false);
		}
		continueButton.gameObject.SetActive(true);
		// Gems are awarded only after the animation, and running is cleared last so go can start
		// another run.
		AppManager.instance.awardGems(bonusAwarded);
		GA.API.Design.NewEvent("GemBonus:Zone"+(zoneNum+1).ToString()+"x"+bonusAwarded.ToString());
		running = false;
	}
}
