/*
 * Coroutine handlers for the restart, wave-saver and zone-lost replay-menu states of the game
 * loop, plus the tween callbacks they drive. Each handler ends by calling NextState, and the
 * wave-saver and replay handlers wait frame by frame for the shared state field to change. They
 * also poll flags such as showStore, closeStore and readyForFirstWave, which no code here sets.
 * RestartGameState fades the screen out, rebuilds the zone, then either hands off to the intro or
 * starts delayedZoneStart. delayedZoneStart runs the pre-wave sequence of rewards, the call-wave
 * countdown and the first startWave call. PlayerPrefsX holds the persistent counters and one-time
 * tip keys that these steps read and write.
 */
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;

public partial class GameManager : MonoBehaviour
{
  /// <summary>
  /// Rebuilds the zone while the camera is faded out and picks the follow-up state. The fade-out
  /// time and the first wait are both 1 second, so Reset and everything after it run only once the
  /// screen is fully covered.
  /// </summary>
  private IEnumerator RestartGameState()
  {
    // Keeps the device screen from dimming while play resumes.
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
    changeSpeed(false, true);
    fastForward = false;
    callWaveButton.gameObject.SetActive(false);
    callWaveFill.fillAmount = 1f;
    iTween.CameraFadeTo(iTween.Hash(
        "amount", 1,
        "time", 1f,
        "easetype", iTween.EaseType.linear)
    );
    yield return new WaitForSeconds(1f);
    // zoneNum is read only after Reset and loadCheckpoint have run, so the layer masks, camera
    // position and money cap below all use the zone those calls leave in place.
    Reset();
    loadCheckpoint();
    syncEntranceModels();
    UpdateLayerMasks(zoneNum);
    AudioController.StopMusic(1f);
    // The camera is placed over the zone's nav object at the cinematic start height. This requires
    // a "Nav_Zones/<zoneName>" object to exist for the current zone.
    Vector3 pos = GameObject.Find("Nav_Zones/" + GameDefs.zoneDefs[zoneNum].zoneName).transform.position;
    pos.y = Camera.main.GetComponent<GameCamera>().cinemaStartHeight;
    Camera.main.transform.position = pos;
    // Exactly three trap and three power charge buttons are reset, so each array needs at least
    // three entries.
    trapChargeButtons[0].reset();
    trapChargeButtons[1].reset();
    trapChargeButtons[2].reset();
    powerChargeButtons[0].reset();
    powerChargeButtons[1].reset();
    powerChargeButtons[2].reset();
    paused = false;
    state = GameManager.State.PlayingZone;
    // Caps money to the current zone's maximum: zoneNum 0 uses MAX_COINS_Z1, and so on up to
    // zoneNum 10 with MAX_COINS_Z11. For example, at zoneNum 3 a balance of -5 becomes 0 and one
    // above MAX_COINS_Z4 drops to it. Any zoneNum outside 0–10 leaves currentMoney unclamped.
    if (this.zoneNum == 0)
    {
      this.currentMoney = Mathf.Clamp(this.currentMoney, 0, GameDefs.MAX_COINS_Z1);
    }
    else
    {
      if (this.zoneNum == 1)
      {
        this.currentMoney = Mathf.Clamp(this.currentMoney, 0, GameDefs.MAX_COINS_Z2);
      }
      else
      {
        if (this.zoneNum == 2)
        {
          this.currentMoney = Mathf.Clamp(this.currentMoney, 0, GameDefs.MAX_COINS_Z3);
        }
        else
        {
          if (this.zoneNum == 3)
          {
            this.currentMoney = Mathf.Clamp(this.currentMoney, 0, GameDefs.MAX_COINS_Z4);
          }
          else
          {
            if (this.zoneNum == 4)
            {
              this.currentMoney = Mathf.Clamp(this.currentMoney, 0, GameDefs.MAX_COINS_Z5);
            }
            else
            {
              if (this.zoneNum == 5)
              {
                this.currentMoney = Mathf.Clamp(this.currentMoney, 0, GameDefs.MAX_COINS_Z6);
              }
              else
              {
                if (this.zoneNum == 6)
                {
                  this.currentMoney = Mathf.Clamp(this.currentMoney, 0, GameDefs.MAX_COINS_Z7);
                }
                else
                {
                  if (this.zoneNum == 7)
                  {
                    this.currentMoney = Mathf.Clamp(this.currentMoney, 0, GameDefs.MAX_COINS_Z8);
                  }
                  else
                  {
                    if (this.zoneNum == 8)
                    {
                      this.currentMoney = Mathf.Clamp(this.currentMoney, 0, GameDefs.MAX_COINS_Z9);
                    }
                    else
                    {
                      if (this.zoneNum == 9)
                      {
                        this.currentMoney = Mathf.Clamp(this.currentMoney, 0, GameDefs.MAX_COINS_Z10);
                      }
                      else
                      {
                        if (this.zoneNum == 10)
                        {
                          this.currentMoney = Mathf.Clamp(this.currentMoney, 0, GameDefs.MAX_COINS_Z11);
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    // Triggers when any of the six consumable counters is above 20 or any elite weapon or booster
    // ownership flag is set. For example, a stored NumNukes of 21 qualifies, while 20 does not.
    if (PlayerPrefsX.GetInt("NumProximityMines") > 20 || PlayerPrefsX.GetInt("NumNukes") > 20 || PlayerPrefsX.GetInt("NumTarPuddles") > 20 || PlayerPrefsX.GetInt("NumFireRains") > 20 || PlayerPrefsX.GetInt("NumFlashBangs") > 20 || PlayerPrefsX.GetInt("NumZombieTraps") > 20 || PlayerPrefsX.GetBool("OwnsEliteMelee") || PlayerPrefsX.GetBool("OwnsEliteHandgun") || PlayerPrefsX.GetBool("OwnsEliteCrossbow") || PlayerPrefsX.GetBool("OwnsEliteShotgun") || PlayerPrefsX.GetBool("OwnsEliteFlamethrower") || PlayerPrefsX.GetBool("OwnsEliteRifle") || PlayerPrefsX.GetBool("OwnsEliteShockRifle") || PlayerPrefsX.GetBool("OwnsEliteGrenadeLauncher") || PlayerPrefsX.GetBool("OwnsEliteMachineGun") || PlayerPrefsX.GetBool("OwnsAllBoosters") || PlayerPrefsX.GetBool("OwnsBoosterArmor") || PlayerPrefsX.GetBool("OwnsBoosterHealth") || PlayerPrefsX.GetBool("OwnsBoosterRage") || PlayerPrefsX.GetBool("OwnsBoosterCoins") || PlayerPrefsX.GetBool("OwnsBoosterDamage"))
    {
      // The reset runs only if neither purchase flag is set. Both flags default to false, so a
      // profile that never recorded a purchase counts as having none.
      if (!PlayerPrefsX.GetBool("HasPurchasedSomething", false) && !PlayerPrefsX.GetBool("HasPurchasedSomethingWithGems", false))
      {
        // Every counter and ownership key tested above is cleared, and Save writes the prefs
        // immediately instead of waiting.
        PlayerPrefsX.SetInt("NumProximityMines", 0);
        PlayerPrefsX.SetInt("NumNukes", 0);
        PlayerPrefsX.SetInt("NumTarPuddles", 0);
        PlayerPrefsX.SetInt("NumFireRains", 0);
        PlayerPrefsX.SetInt("NumFlashBangs", 0);
        PlayerPrefsX.SetInt("NumZombieTraps", 0);
        PlayerPrefsX.SetBool("OwnsEliteMelee", false);
        PlayerPrefsX.SetBool("OwnsEliteHandgun", false);
        PlayerPrefsX.SetBool("OwnsEliteCrossbow", false);
        PlayerPrefsX.SetBool("OwnsEliteShotgun", false);
        PlayerPrefsX.SetBool("OwnsEliteFlamethrower", false);
        PlayerPrefsX.SetBool("OwnsEliteRifle", false);
        PlayerPrefsX.SetBool("OwnsEliteShockRifle", false);
        PlayerPrefsX.SetBool("OwnsEliteGrenadeLauncher", false);
        PlayerPrefsX.SetBool("OwnsEliteMachineGun", false);
        PlayerPrefsX.SetBool("OwnsAllBoosters", false);
        PlayerPrefsX.SetBool("OwnsBoosterArmor", false);
        PlayerPrefsX.SetBool("OwnsBoosterHealth", false);
        PlayerPrefsX.SetBool("OwnsBoosterRage", false);
        PlayerPrefsX.SetBool("OwnsBoosterCoins", false);
        PlayerPrefsX.SetBool("OwnsBoosterDamage", false);
        PlayerPrefsX.Save();
      }
    }
    if (zoneNum >= GameDefs.zoneAwards.Length)
    {
      // A checkpoint past the last night: the game is won, as AwardMenuState ends it.
      iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", 1f));
      state = GameManager.State.GameWon;
    }
    else if (!PlayerPrefsX.GetBool("Z1TutorialFinished"))
    {
      state = GameManager.State.IntroCinema;
      int i = 0;
      // zoneOcclusions and roofs are indexed by zone, so each needs at least GameDefs.zones.Length
      // entries.
      while (i < GameDefs.zones.Length)
      {
        foreach (Renderer r in zoneOcclusions[i].renderers)
        {
          r.enabled = false;
        }
        roofs[i].gameObject.SetActive(true);
        ++i;
      }
    }
    else
    {
      // Zones up to and including the current one have their occlusion renderers enabled and their
      // roofs hidden, and later zones get the reverse. With zoneNum 2, zones 0–2 are open and
      // roofs appear from zone 3 on.
      int i = 0;
      while (i < GameDefs.zones.Length)
      {
        foreach (Renderer r in zoneOcclusions[i].renderers)
        {
          r.enabled = (i <= zoneNum);
        }
        roofs[i].gameObject.SetActive((i > zoneNum));
        ++i;
      }
      // The HUD panels start fully transparent. delayedZoneStart fades them in 3.5 seconds after
      // it starts.
      defPanel.alpha = 0f;
      trapPanel.alpha = 0f;
      trapChargePanel.alpha = 0f;
      powerChargePanel.alpha = 0f;
      trapLabelPanel.alpha = 0f;
      powerPanel.alpha = 0f;
      powerLabelPanel.alpha = 0f;
      topPanel.alpha = 0f;
      shieldPanel.alpha = 0f;
      AudioController.PlayMusicPlaylist();
      iTween.CameraFadeTo(iTween.Hash(
          "amount", 0,
          "time", 1f)
      );
      yield return new WaitForSeconds(1f);
      this.nightTitlePanel.displayTime = 2.5f;
      this.nightTitlePanel.delayTime = 0f;
      // The bracketed hex is NGUI colour markup. For zoneNum 2 the label reads "NIGHT 3" followed
      // by the zone description in red on the next line.
      this.nightTitlePanel.nightLabel.text = "NIGHT " + (this.zoneNum + 1).ToString() + "\n[ff0000]" + GameDefs.zoneDefs[this.zoneNum].zoneDesc;
      this.nightTitlePanel.gameObject.SetActive(true);
      this.NGUI_InGameCamera.gameObject.SetActive(true);
      this.scoreLabel.gameObject.SetActive(false);
      // Starting the coroutine by name lets it run on its own schedule. This coroutine carries
      // straight on to syncUI and NextState without waiting for the pre-wave sequence.
      StartCoroutine("delayedZoneStart");
      syncUI(true, 0.6f);
    }
    // Reached on all three branches, including the game-won branch, where no camera fade-in wait
    // occurs.
    NextState();
  }

  /// <summary>
  /// Runs the pre-wave sequence for waveNum in zoneNum and keeps delayZoneStart true until the
  /// score label is shown at the very end.
  /// </summary>
  private IEnumerator delayedZoneStart()
  {
    // MAX_TRAPS_IN_PLAY only sets the initial capacity, and the list grows to one entry per
    // spawner in the current wave. Each spawner's entrance must match an existing
    // "Nav_Entrances/Entrance_<n>" object, or GetComponent is called on a null result.
    this.firstWaveEntrances = new List<EntranceInfo>(MAX_TRAPS_IN_PLAY);
    int i = 0;
    while (i < GameDefs.zones[zoneNum].waves[waveNum].spawners.Length)
    {
      GameDefs.SpawnInfo spawnInfo = GameDefs.zones[zoneNum].waves[waveNum].spawners[i];
      EntranceInfo ent = GameObject.Find("Nav_Entrances/Entrance_" + spawnInfo.entrance).GetComponent<EntranceInfo>();
      this.firstWaveEntrances.Add(ent);
      ++i;
    }
    // Holds the countdown time left when the wave is called. It stays 0 when no countdown runs,
    // and it feeds the bravery bonus check after startWave.
    float delaySeconds = 0f;
    // The countdown below ends early once readyForFirstWave becomes true. It is cleared here so an
    // earlier value cannot skip this wave's countdown.
    this.readyForFirstWave = false;
    this.delayZoneStart = true;
    yield return new WaitForSeconds(3.5f);
    moneyLabel.text = "0";
    TweenAlpha.Begin(this.topPanel.gameObject, 0.3f, 1f);
    TweenAlpha.Begin(this.defPanel.gameObject, 0.3f, 1f);
    TweenAlpha.Begin(this.trapPanel.gameObject, 0.3f, 1f);
    TweenAlpha.Begin(this.trapChargePanel.gameObject, 0.2f, 1f);
    TweenAlpha.Begin(this.powerChargePanel.gameObject, 0.2f, 1f);
    TweenAlpha.Begin(this.powerPanel.gameObject, 0.3f, 1f);
    TweenAlpha.Begin(this.powerLabelPanel.gameObject, 0.3f, 1f);
    TweenAlpha.Begin(this.trapLabelPanel.gameObject, 0.3f, 1f);
    TweenAlpha.Begin(this.shieldPanel.gameObject, 0.3f, 1f);
    // The daily bonus is awarded, logged and then zeroed, so a later restart in the same session
    // does not award it again.
    if (AppManager.instance.dailyGemBonus > 0)
    {
      showToastMessage("Welcome Back Bonus! You earned [27ff59]" + AppManager.instance.dailyGemBonus.ToString() + " Zombie Gems![ffffff]", "ZombieGem_Med", true, "unlocked");
      AppManager.instance.awardGems(AppManager.instance.dailyGemBonus);
      GA.API.Design.NewEvent("DailyBonus");
      AppManager.instance.dailyGemBonus = 0;
      yield return new WaitForSeconds(4.5f);
      // The tip is keyed on whether the pref exists rather than its value, so it appears at most
      // once per profile.
      if (!PlayerPrefsX.HasKey("TIP_DailyBonus"))
      {
        PlayerPrefsX.SetBool("TIP_DailyBonus", true);
        showToastMessage("[ffd000]TIP: [ffffff]Come back each day to [27ff59]earn more Zombie Gems!", null, true);
        yield return new WaitForSeconds(3.5f);
      }
    }
    // A pending reward adds its count to the same PlayerPrefs counter the restart check reads. An
    // ID with no matching case changes no counter but is still logged and cleared.
    if (AppManager.instance.pendingItemRewardID != null)
    {
      switch (AppManager.instance.pendingItemRewardID)
      {
        case "RID_OIL":
          showToastMessage("Bonus Reward!  You got [ffd000]" + AppManager.instance.pendingItemRewardCount + " Sticky Oil Trap(s)!", "StoreIcon_Trap_Oil", true, "unlocked");
          PlayerPrefsX.SetInt("NumTarPuddles", PlayerPrefsX.GetInt("NumTarPuddles") + AppManager.instance.pendingItemRewardCount);
          break;
        case "RID_JAWS":
          showToastMessage("Bonus Reward!  You got [ffd000]" + AppManager.instance.pendingItemRewardCount + " Jaws of UnDeath Trap(s)!", "StoreIcon_Trap_Bear", true, "unlocked");
          PlayerPrefsX.SetInt("NumZombieTraps", PlayerPrefsX.GetInt("NumZombieTraps") + AppManager.instance.pendingItemRewardCount);
          break;
        case "RID_WALKER_MINE":
          showToastMessage("Bonus Reward!  You got [ffd000]" + AppManager.instance.pendingItemRewardCount + " Walker Mine(s)!", "StoreIcon_PowerUp_ExplosiveMine", true, "unlocked");
          PlayerPrefsX.SetInt("NumProximityMines", PlayerPrefsX.GetInt("NumProximityMines") + AppManager.instance.pendingItemRewardCount);
          break;
        case "RID_ZOMB_BOMB":
          showToastMessage("Bonus Reward!  You got [ffd000]" + AppManager.instance.pendingItemRewardCount + " Zomb Bomb(s)!", "StoreIcon_PowerUp_Nuke", true, "unlocked");
          PlayerPrefsX.SetInt("NumNukes", PlayerPrefsX.GetInt("NumNukes") + AppManager.instance.pendingItemRewardCount);
          break;
        case "RID_CORPSE_COCKTAIL":
          showToastMessage("Bonus Reward!  You got [ffd000]" + AppManager.instance.pendingItemRewardCount + " Corpse Cocktail(s)!", "StoreIcon_PowerUp_Molotov", true, "unlocked");
          PlayerPrefsX.SetInt("NumFireRains", PlayerPrefsX.GetInt("NumFireRains") + AppManager.instance.pendingItemRewardCount);
          break;
        case "RID_STUN_GRENADE":
          showToastMessage("Bonus Reward!  You got [ffd000]" + AppManager.instance.pendingItemRewardCount + " Stun Grenade(s)!", "StoreIcon_PowerUp_FlashBang", true, "unlocked");
          PlayerPrefsX.SetInt("NumFlashBangs", PlayerPrefsX.GetInt("NumFlashBangs") + AppManager.instance.pendingItemRewardCount);
          break;
      }
      GA.API.Design.NewEvent("PendingItemReward");
      AppManager.instance.pendingItemRewardID = null;
      yield return new WaitForSeconds(3.5f);
    }
    // The first wave plays the coin sound and runs a slower UI sync followed by a 2.5-second wait.
    // Later waves sync immediately with the shorter 0.6-second value.
    if (waveNum == 0)
    {
      AudioController.Play("coinLong");
      syncUI(false, 2f);
      yield return new WaitForSeconds(2.5f);
    }
    else
    {
      this.syncUI(true, 0.6f);
    }
    titleMessage.displayTitle("GET READY!", 0f, 0.5f, 1f, 0.8f, 0f);
    yield return new WaitForSeconds(2.3f);
    // The call-wave countdown runs on the first wave, or on a later wave when no defenders are
    // placed. Otherwise the wave starts right after "GET READY!".
    if (waveNum == 0 || GameManager.instance.currentDefenders.Count == 0)
    {
      callWaveButton.gameObject.SetActive(true);
      callWaveFill.fillAmount = 1f;
      TweenAlpha.Begin(callWaveButton.gameObject, 0.1f, 1f);
      TweenAlpha.Begin(callWaveFill.gameObject, 0.1f, 1f);
      AudioController.Play("achieve");
      iTween.PunchScale(this.callWaveButton.gameObject, new Vector3(0.4f, 0.4f, 0f), 1.5f);
      yield return new WaitForSeconds(1f);
      // The one-time tip anchors the instruction box and a vertically swaying arrow to the
      // call-wave fill. It waits up to 4.5 seconds, or until readyForFirstWave is set, before the
      // countdown starts ticking.
      if (!PlayerPrefsX.HasKey("TIP_CallWaveButton"))
      {
        PlayerPrefsX.SetBool("TIP_CallWaveButton", true);
        tutorial.instructions.text = "Place ReKillers then tap here to call the [ffd000]first wave![a8a8a8]";
        tutorial.instructionsBackground.GetComponent<UIAnchor>().side = UIAnchor.Side.Bottom;
        tutorial.instructionsBackground.GetComponent<UIAnchor>().relativeOffset = new Vector2(0f, -1.5f);
        tutorial.instructionsBackground.GetComponent<UIAnchor>().widgetContainer = callWaveFill;
        tutorial.instructionsBackground.transform.localScale = new Vector3(350f, 162f, 1f);
        tutorial.instructions.lineWidth = 339;
        tutorial.arrow.GetComponent<UIAnchor>().side = UIAnchor.Side.Bottom;
        tutorial.arrow.GetComponent<UIAnchor>().relativeOffset = new Vector2(0f, -0.34f);
        tutorial.arrow.GetComponent<UIAnchor>().widgetContainer = callWaveFill;
        tutorial.arrow.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        tutorial.arrow.GetComponent<SwayForever>().xAxis = false;
        tutorial.arrow.GetComponent<SwayForever>().yAxis = true;
        tutorial.arrow.GetComponent<SwayForever>().reset();
        tutorial.arrow.alpha = 0f;
        tutorial.instructionsBackground.alpha = 0f;
        tutorial.instructions.alpha = 0f;
        tutorial.arrow.gameObject.SetActive(true);
        tutorial.instructionsBackground.gameObject.SetActive(true);
        tutorial.instructions.gameObject.SetActive(true);
        TweenAlpha.Begin(tutorial.arrow.gameObject, 0.5f, 1f);
        TweenAlpha.Begin(tutorial.instructions.gameObject, 0.5f, 1f);
        TweenAlpha.Begin(tutorial.instructionsBackground.gameObject, 0.5f, 1f);
        float tipDelay = 0f;
        while (tipDelay < 4.5f && !this.readyForFirstWave)
        {
          yield return null;
          tipDelay += Time.deltaTime;
        }
      }
      // The int cast drops the fraction, so the fill can start slightly below full. With
      // startDelay 20.7, the countdown begins at 20 and the first fill is 20/20.7 ≈ 0.97.
      delaySeconds = (int)GameDefs.zoneDefs[zoneNum].startDelay;
      while (delaySeconds > 0f)
      {
        // Calling the wave early leaves the remaining time in delaySeconds for the bravery check.
        if (this.readyForFirstWave)
        {
          break;
        }
        callWaveFill.fillAmount = delaySeconds / GameDefs.zoneDefs[zoneNum].startDelay;
        delaySeconds -= Time.deltaTime;
        // Once the countdown is running, any visible tip fades out. The tip objects are only
        // deactivated after the loop ends.
        if (tutorial.arrow.gameObject.activeSelf)
        {
          TweenAlpha.Begin(tutorial.arrow.gameObject, 0.5f, 0f);
          TweenAlpha.Begin(tutorial.instructions.gameObject, 0.5f, 0f);
          TweenAlpha.Begin(tutorial.instructionsBackground.gameObject, 0.5f, 0f);
        }
        yield return null;
      }
      if (tutorial.arrow.gameObject.activeSelf)
      {
        tutorial.arrow.gameObject.SetActive(false);
        tutorial.instructions.gameObject.SetActive(false);
        tutorial.instructionsBackground.gameObject.SetActive(false);
      }
      AudioController.Play("callWaveButton");
      iTween.PunchScale(this.callWaveButton.gameObject, new Vector3(1f, 1f, 0f), 1f);
      TweenAlpha.Begin(this.callWaveButton.gameObject, 0.25f, 0f);
      TweenAlpha.Begin(this.callWaveFill.gameObject, 0.25f, 0f);
	  // Deactivation is deferred 1 second, so the 0.25-second fade and the punch-scale animation
	  // on the button can play first.
	  System.Action action = delegate {
		this.callWaveButton.gameObject.SetActive(false);
	  };
      StartCoroutine(Utils.Misc.runCodeAfterDelay(1f, action));
      yield return new WaitForSeconds(1f);
    }
    AudioController.Play("zombiesIncoming");
    titleMessage.displayTitle("ZOMBIES INCOMING!", 0f, 0.2f, 1.5f, 0.8f, 0.5f, true, iTweenTitle.Style.RedFade);
    // The wave starts here, after either the countdown or the "GET READY!" wait.
    startWave(false);
    yield return new WaitForSeconds(3.5f);
    // A bravery bonus is given when the first wave is called with more than 75% of the countdown
    // left. With startDelay 20, calling at 16 seconds remaining gives 0.8 and earns it, while 14
    // seconds gives 0.7 and does not.
    if (waveNum == 0 && delaySeconds / GameDefs.zoneDefs[zoneNum].startDelay > 0.75f)
    {
      showToastMessage("[ffd000]Bravery Bonus!  [ffffff]" + GameDefs.zoneDefs[zoneNum].braveryBonus.ToString() + " points!", null, true, "unlocked");
      scoreThisZone += GameDefs.zoneDefs[zoneNum].braveryBonus;
      syncUI(false, 0.6f);
    }
    this.scoreLabel.alpha = 0f;
    this.scoreLabel.gameObject.SetActive(true);
    TweenAlpha.Begin(this.scoreLabel.gameObject, 0.5f, 1f);
    // Cleared only after the full sequence, including the 3.5-second wait after startWave.
    this.delayZoneStart = false;
  }

  /// <summary>
  /// The iTween onupdate target for the wave-saver effect. The same value drives both effects: a
  /// tweened 1 gives ramp offset 1 and a 360° twirl, and 0 returns the twirl to 0°.
  /// </summary>
  private void WaveSaverPump(float newValue)
  {
    grayscaleEffect.rampOffset = newValue;
    twirlEffect.angle = newValue * 360f;
  }

  /// <summary>
  /// Offers a wave saver and waits until state leaves WaveSaver. It plays the rewind effect and
  /// spends a saver only if the new state is WaveSaverEffect.
  /// </summary>
  private IEnumerator WaveSaverState()
  {
    this.lockInput = true;
    DeselectCurrentSelection();
    DropPlaceable(false);
    // The singular wording is used for counts of 1 or less. The coin amount comes from the
    // "Config_StartMoney_Z<zone+1>" pref, falling back to the zone's startMoney, so zoneNum 0
    // reads "Config_StartMoney_Z1".
    if (PlayerPrefsX.GetInt("NumWaveSavers") > 1)
    {
      this.waveSaverText.text = "You have [ffd000]" + PlayerPrefsX.GetInt("NumWaveSavers").ToString() + "[ffffff] Wave Savers! Use one to restart Wave " + (this.waveNum + 1).ToString() + " with " + PlayerPrefsX.GetInt("Config_StartMoney_Z" + (zoneNum + 1).ToString(), GameDefs.zoneDefs[this.zoneNum].startMoney).ToString() + " Zombie Coins?\n\nOtherwise, you'll restart the Night from Wave 1.";
    }
    else
    {
      this.waveSaverText.text = "You have [ffd000]" + PlayerPrefsX.GetInt("NumWaveSavers").ToString() + "[ffffff] Wave Saver! Use it to restart Wave " + (this.waveNum + 1).ToString() + " with " + PlayerPrefsX.GetInt("Config_StartMoney_Z" + (zoneNum + 1).ToString(), GameDefs.zoneDefs[this.zoneNum].startMoney).ToString() + " Zombie Coins?\n\nOtherwise, you'll restart the Night from Wave 1.";
    }
    this.NGUI_PauseMenuCamera.gameObject.SetActive(true);
    this.NGUI_WaveSaverPanel.gameObject.SetActive(true);
    // Yields one frame at a time until some other code changes state.
    while (this.state == GameManager.State.WaveSaver)
    {
      yield return 0;
    }
    if (this.state == GameManager.State.WaveSaverEffect)
    {
      // State is set to RestartGame before the 6-second effect, and NextState is only called after
      // it.
      this.state = GameManager.State.RestartGame;
      this.NGUI_WaveSaverPanel.gameObject.SetActive(false);
      this.NGUI_PauseMenuCamera.gameObject.SetActive(false);
      OnVignetteComplete();
      // The effects start from the tween's own start value of -1 with no twirl, so they are
      // enabled without a visible jump.
      this.grayscaleEffect.rampOffset = -1f;
      this.grayscaleEffect.enabled = true;
      this.noiseEffect.enabled = true;
      this.twirlEffect.angle = 0f;
      this.twirlEffect.enabled = true;
      AudioController.Play("fastForward");
      // The first half ramps from -1 to 1 over 3 seconds and speeds up, with the twirl reaching
      // 360°. The second half eases from 1 back to 0 over another 3 seconds.
      iTween.ValueTo(base.gameObject, iTween.Hash(
          "name", "wavesaver",
          "from", -1,
          "to", 1,
          "time", 3f,
          "onupdate", "WaveSaverPump",
          "easetype", iTween.EaseType.easeInQuart)
      );
      yield return new WaitForSeconds(3f);
      // Both tweens share the name "wavesaver", so the first is stopped by name before the second
      // starts and they never drive WaveSaverPump together.
      iTween.StopByName(base.gameObject, "wavesaver");
      iTween.ValueTo(base.gameObject, iTween.Hash(
          "name", "wavesaver",
          "from", 1,
          "to", 0,
          "time", 3f,
          "onupdate", "WaveSaverPump",
          "easetype", iTween.EaseType.easeOutQuart)
      );
      yield return new WaitForSeconds(3f);
      iTween.StopByName(base.gameObject, "wavesaver");
      this.grayscaleEffect.enabled = false;
      this.twirlEffect.enabled = false;
      this.noiseEffect.enabled = false;
      this.lockInput = false;
      // The saver is consumed and money is reset to the configured start amount shown in the
      // prompt. CurrentWave is set to waveNumOnDeath, and Save writes all three before the restart
      // reads them.
      PlayerPrefsX.SetInt("NumWaveSavers", PlayerPrefsX.GetInt("NumWaveSavers") - 1);
      PlayerPrefsX.SetInt("PlayerMoney", PlayerPrefsX.GetInt("Config_StartMoney_Z" + (zoneNum + 1).ToString(), GameDefs.zoneDefs[this.zoneNum].startMoney));
      PlayerPrefsX.SetInt("CurrentWave", this.waveNumOnDeath);
      PlayerPrefsX.Save();
    }
    else
    {
      // On any other outcome, only the panel is hidden and no saver is spent. Input stays locked
      // here, as set at the start.
      this.NGUI_WaveSaverPanel.gameObject.SetActive(false);
    }
    NextState();
  }

  /// <summary>
  /// Shows the zone-lost menu and services store open and close requests until state leaves
  /// ReplayMenu, then fades the vignette out and advances.
  /// </summary>
  private IEnumerator ReplayMenuState()
  {
    this.lockInput = true;
    DeselectCurrentSelection();
    DropPlaceable(false);
    // Zones 0 and 1 each get their own tip sign. It slides from x 0 to x 385 while fading in over
    // 0.5 seconds, and later zones hide the sign.
    if (zoneNum == 0)
    {
      loseTipSign.spriteName = "Tip_Upgrades";
      loseTipSign.alpha = 0f;
      loseTipSign.gameObject.transform.localPosition = new Vector3(0f, -27f, 0f);
      loseTipSign.gameObject.SetActive(true);
      HOTween.To(loseTipSign, 0.5f, "alpha", 1);
      HOTween.To(loseTipSign.gameObject.transform, 0.5f, "localPosition", new Vector3(385f, -27f, 0f));
    } 
    else if (zoneNum == 1)
    {
      loseTipSign.spriteName = "Tip_BuddySystem";
      loseTipSign.alpha = 0f;
      loseTipSign.gameObject.transform.localPosition = new Vector3(0f, -27f, 0f);
      loseTipSign.gameObject.SetActive(true);
      HOTween.To(loseTipSign, 0.5f, "alpha", 1);
      HOTween.To(loseTipSign.gameObject.transform, 0.5f, "localPosition", new Vector3(385f, -27f, 0f));
    }
    else
    {
      loseTipSign.gameObject.SetActive(false);
    }
    this.NGUI_PauseMenuCamera.gameObject.SetActive(true);
    this.NGUI_ZoneLostPanel.gameObject.SetActive(true);
    // The mask is saved when the store opens, so closing it restores the exact mask in use before
    // the store covered the scene.
    int oldMask = Camera.main.cullingMask;
    bool showingStore = false;
    while (this.state == GameManager.State.ReplayMenu)
    {
      // showingStore makes repeated showStore requests open the store only once, until a close
      // request clears it.
      if (showStore && !showingStore)
      {
        if (this.lodVignette)
        {
          this.enableVigTex = false;
        }
        showingStore = true;
        GA.API.Design.NewEvent("OpenStore:ZoneLostMenu");
        oldMask = Camera.main.cullingMask;
        // Clears the Default layer's bit so the scene behind the store is not drawn. Default is
        // layer 0, so this clears bit 0 of the mask.
        Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("Default"));
        TweenAlpha.Begin(this.NGUI_ZoneLostPanel.gameObject, 0.3f, 0f);
        showStore = false;
        this.NGUI_StorePanel.GetComponent<UIAnchor>().relativeOffset = new Vector2(this.NGUI_StorePanel.GetComponent<UIAnchor>().relativeOffset.x, -1f);
        this.NGUI_StorePanel.alpha = 0f;
        this.NGUI_SubStorePanel.alpha = 0f;
        this.NGUI_StorePanel.gameObject.SetActive(true);
        TweenAlpha.Begin(this.NGUI_StorePanel.gameObject, 0.3f, 1f);
        TweenAlpha.Begin(this.NGUI_SubStorePanel.gameObject, 0.3f, 1f);
        AudioController.Play("swoosh");
        this.anchorToMove = this.NGUI_StorePanel.GetComponent<UIAnchor>();
        // The store panel's vertical anchor offset is tweened from -1 to 0 through
        // anchorMoveCallback, which reads anchorToMove, so the panel slides up into place over 0.3
        // seconds.
        this.anchorToMove.relativeOffset = new Vector2(this.anchorToMove.relativeOffset.x, -1f);
        iTween.ValueTo(this.NGUI_StorePanel.gameObject, iTween.Hash(
            "from", -1f,
            "to", 0,
            "time", 0.3f,
            "easetype", iTween.EaseType.easeInOutQuart,
            "onupdatetarget", base.gameObject,
            "onupdate", "anchorMoveCallback")
        );
        yield return new WaitForSeconds(0.3f);
        this.NGUI_SubStorePanel.gameObject.SetActive(true);
        // A pending spring target is applied once to the sub-store panel and then reset to zero. A
        // zero vector means no target.
        if (this.storeSpringTo != Vector3.zero)
        {
          SpringPanel.Begin(this.NGUI_SubStorePanel.gameObject, this.storeSpringTo, 8f);
        }
        this.storeSpringTo = Vector3.zero;
      }
      // Close requests are handled even if the store was never opened. The mask is restored from
      // the value saved when the menu started or the store last opened.
      if (closeStore)
      {
        if (this.lodVignette)
        {
          this.enableVigTex = true;
        }
        showingStore = false;
        Camera.main.cullingMask = oldMask;
        this.closeStore = false;
        this.anchorToMove = this.NGUI_StorePanel.GetComponent<UIAnchor>();
        iTween.ValueTo(this.NGUI_StorePanel.gameObject, iTween.Hash(
            "from", 0,
            "to", -1,
            "time", 0.3f,
            "easetype", iTween.EaseType.easeInOutQuart,
            "onupdatetarget", base.gameObject,
            "onupdate", "anchorMoveCallback")
        );
        yield return new WaitForSeconds(0.3f);
        this.NGUI_StorePanel.gameObject.SetActive(false);
        // Stops any iTween left on the panel after the 0.3-second slide-out, then fades the
        // zone-lost panel back in.
        iTween.Stop(this.NGUI_StorePanel.gameObject);
        TweenAlpha.Begin(this.NGUI_ZoneLostPanel.gameObject, 0.3f, 1f);
      }
      yield return 0;
    }
    this.NGUI_ZoneLostPanel.gameObject.SetActive(false);
    this.NGUI_PauseMenuCamera.gameObject.SetActive(false);
    this.lockInput = false;
    // The vignette fades out over 0.3 seconds, starting from 1 in the lodVignette mode and from 6
    // otherwise. In both cases OnVignetteComplete runs when the tween ends.
    if (this.lodVignette)
    {
      iTween.ValueTo(base.gameObject, iTween.Hash(
          "name", "vignette",
          "from", 1,
          "to", 0,
          "time", 0.3f,
          "onupdate", "VignettingPump",
          "oncomplete", "OnVignetteComplete")
      );
    }
    else
    {
      iTween.ValueTo(base.gameObject, iTween.Hash(
          "name", "vignette",
          "from", 6,
          "to", 0,
          "time", 0.3f,
          "onupdate", "VignettingPump",
          "oncomplete", "OnVignetteComplete")
      );
    }
    // The 0.4-second wait outlasts the 0.3-second vignette tween, so the tween normally finishes
    // before NextState is called.
    yield return new WaitForSeconds(0.4f);
    NextState();
  }

  /// <summary>
  /// Uses the tweened value as the award panel's horizontal relative offset and keeps the vertical
  /// offset at 0.
  /// </summary>
  private void unlockSwooshCallback(float newValue)
  {
    this.NGUI_AwardPanel.GetComponent<UIAnchor>().relativeOffset = new Vector2(newValue, 0f);
  }

  private void onSwooshComplete()
  {
    AudioController.Play("achieve");
  }
}
