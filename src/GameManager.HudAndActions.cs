/*
 * Keeps the HUD in step with the GameManager's state and carries out the player's HUD actions.
 * syncUI rebuilds the HUD from the zone and wave indices, money, score, breach count, living
 * defenders and the trap and power counts held in PlayerPrefsX. The award, breach, add, remove,
 * sell and upgrade methods change that state first and then call syncUI, so the HUD shows the new
 * values. Sell, upgrade and booster actions work on selectedPlaceable, then move it into
 * prevSelectedPlaceable and fade the action panels back to full opacity. Zombie, spawner, defender
 * and trap lists are kept paired with the "Pool_Standard" pool: removing an entity despawns it
 * there, and CleanUp and Reset empty the lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public partial class GameManager : MonoBehaviour
{
	/// <summary>
	/// Rebuilds the HUD from current state; with immediate false, the money and score labels count
	/// from their shown value to the new total instead of jumping. moneyTime sets only the money
	/// tween's length, and the score tween always runs for 0.6 seconds.
	/// </summary>
	public void syncUI( bool immediate = false, float moneyTime = 0.6f )
	{
		// A zone index past the defined zones has no zoneDefs entry to read, so nothing is
		// updated.
		if( zoneNum >= GameDefs.zoneDefs.Length )
			return;

		// ZoneWaveUnlock is given 1-based zone and wave numbers, while zoneNum and waveNum are
		// 0-based indices.
		pauseButton.gameObject.SetActive( pauseButton.GetComponent<ZoneWaveUnlock>().unlocked( zoneNum + 1, waveNum + 1 ) );
		speedButton.gameObject.SetActive( speedButton.GetComponent<ZoneWaveUnlock>().unlocked( zoneNum + 1, waveNum + 1 ) );
		
		coinSprite.enabled = coinSprite.GetComponent<ZoneWaveUnlock>().enabledInTutorialState();
		moneyLabel.enabled = moneyLabel.GetComponent<ZoneWaveUnlock>().enabledInTutorialState();
		shieldSprite.enabled = shieldSprite.GetComponent<ZoneWaveUnlock>().enabledInTutorialState();
		defenderCountLabel.enabled = defenderCountLabel.GetComponent<ZoneWaveUnlock>().enabledInTutorialState();
		scoreLabel.enabled = scoreLabel.GetComponent<ZoneWaveUnlock>().enabledInTutorialState();
		waveSprite.enabled = waveSprite.GetComponent<ZoneWaveUnlock>().enabledInTutorialState();
		waveLabel.enabled = waveLabel.GetComponent<ZoneWaveUnlock>().enabledInTutorialState();
		gemSprite.enabled = gemSprite.GetComponent<ZoneWaveUnlock>().enabledInTutorialState();
		gemLabel.enabled = gemLabel.GetComponent<ZoneWaveUnlock>().enabledInTutorialState();
		
		// While the tutorial is active the breach label's visibility follows the tutorial state,
		// and its text is left unchanged.
		if( tutorial.gameObject.activeSelf )
		{
			breachLabel.gameObject.SetActive( breachLabel.GetComponent<ZoneWaveUnlock>().enabledInTutorialState() );
		}
		else
		{
            breachLabel.gameObject.SetActive(true);
            // Remaining zone health is the zone's health minus the breaches so far, floored at 0
            // so the label never shows a negative number.
            int zoneHealth = GameDefs.zoneDefs[zoneNum].zoneHealth - numZombiesBreachedThisZone;
            if (zoneHealth < 0)
            {
                zoneHealth = 0;
            }
			breachLabel.text = zoneHealth.ToString();
		}
		// Bonus rounds are stored with 1-based zone and wave numbers and are left out of the wave
		// counter. Example: a zone has 10 waves and a bonus round at wave 5; at waveNum 6 that
		// round counts as passed (4 <= 6), so the label reads 6+1-1 = 6 of 10-1 = 9, shown as
		// "6/9".
		int bonusRoundsInZone = 0;
		int bonusRoundsSoFar = 0;
		for( int i = 0; i < bonusRounds.Length; i++ )
		{
			if( bonusRounds[i].waveNum - 1 <= waveNum && bonusRounds[i].zoneNum - 1 == zoneNum )
				bonusRoundsSoFar++;
			if( bonusRounds[i].zoneNum - 1 == zoneNum )
				bonusRoundsInZone++;
		}
		int adjWaveNum = waveNum + 1 - bonusRoundsSoFar;
		int adjWaveCount = GameDefs.zones[zoneNum].waves.Length - bonusRoundsInZone;
		// The clamp keeps the shown wave between 1 and the adjusted wave count.
		adjWaveNum = Mathf.Clamp( adjWaveNum, 1, adjWaveCount );
		waveLabel.text = adjWaveNum.ToString() + "/" + adjWaveCount.ToString();
		
		// Stopping the running tweens first keeps an older tween from writing to the label after
		// this update.
		if( immediate )
		{
			iTween.Stop( moneyLabel.gameObject );
			iTween.Stop( scoreLabel.gameObject );
			
			moneyLabel.text = currentMoney.ToString("n0");
			scoreLabel.text = scoreThisZone.ToString("n0");
		}
		else
		{
			iTween.Stop( moneyLabel.gameObject );
			// The tween starts from the number the label shows now, parsed with thousands
			// separators allowed because the label is written with the "n0" format. Each step goes
			// to the named update callback on this object.
			iTween.ValueTo( moneyLabel.gameObject, iTween.Hash( "from", int.Parse(moneyLabel.text, System.Globalization.NumberStyles.AllowThousands), "to", currentMoney, "time", moneyTime, "onupdatetarget", gameObject, "onupdate", "tweenOnUpdateMoneyCallBack", "easetype", iTween.EaseType.linear ) );
			iTween.Stop( scoreLabel.gameObject );
			iTween.ValueTo( scoreLabel.gameObject, iTween.Hash( "from", int.Parse(scoreLabel.text, System.Globalization.NumberStyles.AllowThousands), "to", scoreThisZone, "time", 0.6, "onupdatetarget", gameObject, "onupdate", "tweenOnUpdateScoreCallBack", "easetype", iTween.EaseType.linear ) );
		}
		
		// True once living defenders reach or pass the zone's maximum; a shield sprite is then
		// shown over each visible defender button.
		bool defenderMaxedOut = GameDefs.zoneDefs[zoneNum].maxDefenders - numberOfLivingDefenders() <= 0;

		for( int i = 0; i < defButtons.Length; i++ )
		{
			bool isActive = false;
			// alwaysShowDefenders shows every defender button whether or not it is unlocked.
			if( alwaysShowDefenders )
				isActive = true;
			else
				isActive = defButtons[i].GetComponent<ZoneWaveUnlock>().unlocked( zoneNum + 1, waveNum + 1 );
			defButtons[i].gameObject.SetActive( isActive );
			defShieldSprites[i].gameObject.SetActive( isActive && defenderMaxedOut );
		}
		
		int numActiveDefButtons = 0;
		for( int i = 0; i < defButtons.Length; i++ )
		{
			if( defButtons[i].gameObject.activeSelf )
				numActiveDefButtons++;
		}
		
		// Shifts the defender grid left by half a cell per button beyond the first so the visible
		// row stays centred. Example: cellWidth 100 with 3 active buttons gives x = -50 * 2 =
		// -100. alwaysShowDefenders lays it out as if nine buttons were shown.
		Vector3 pos = defPanel.transform.localPosition;
		pos.x = -defPanel.GetComponent<UIGrid>().cellWidth / 2.0f * (alwaysShowDefenders ? 8 : numActiveDefButtons - 1);
		defPanel.transform.localPosition = pos;
		
		// The shield panel gets the same offset so each shield sprite stays over its button.
		pos = shieldPanel.transform.localPosition;
		pos.x = -shieldPanel.GetComponent<UIGrid>().cellWidth / 2.0f * (alwaysShowDefenders ? 8 : numActiveDefButtons - 1);
		shieldPanel.transform.localPosition = pos;
		
		// A defender button can be pressed only when current money covers that defender's cost.
		for (int i = 0; i < defButtons.Length; i++)
		{
			if (currentMoney >= defButtons[i].placeablePrefab.getCost())
			{
				defButtons[i].GetComponent<UIButton>().isEnabled = true;
			}
			else
			{
				defButtons[i].GetComponent<UIButton>().isEnabled = false;
			}
		}
		
		// Trap and power panels are shown only outside the tutorial. Each slot is shown only when
		// the player holds at least one of that item, and the label gives the count held.
		if( !tutorial.gameObject.activeSelf )
		{
			trapPanel.gameObject.SetActive( true );
			trapChargePanel.gameObject.SetActive( true );
			powerChargePanel.gameObject.SetActive( true );
			powerPanel.gameObject.SetActive( true );
			powerLabelPanel.gameObject.SetActive( true );
			trapLabelPanel.gameObject.SetActive( true );
			if( PlayerPrefsX.GetInt("NumProximityMines") > 0 )
			{
				trapButtons[0].gameObject.SetActive( true );
				// While the number of traps in play is at MAX_TRAPS_IN_PLAY or above, the trap
				// buttons stay visible but cannot be pressed, and their counts turn grey.
				trapButtons[0].GetComponent<UIButton>().isEnabled = !(currentTraps.Count >= MAX_TRAPS_IN_PLAY);
				trapLabels[0].gameObject.SetActive( true );
				trapLabels[0].color = currentTraps.Count >= MAX_TRAPS_IN_PLAY ? Color.gray : Color.white;
				trapLabels[0].text = PlayerPrefsX.GetInt("NumProximityMines").ToString();
				trapLabels[0].enabled = trapButtons[0].enabled = true;
				trapChargeButtons[0].gameObject.SetActive( true );
			}
			else
			{
				trapButtons[0].gameObject.SetActive( false );
				trapLabels[0].gameObject.SetActive( false );
				trapChargeButtons[0].gameObject.SetActive( false );
			}
			if( PlayerPrefsX.GetInt("NumTarPuddles") > 0 )
			{
				trapButtons[1].gameObject.SetActive( true );
				trapButtons[1].GetComponent<UIButton>().isEnabled = !(currentTraps.Count >= MAX_TRAPS_IN_PLAY);
				trapLabels[1].gameObject.SetActive( true );
				trapLabels[1].color = currentTraps.Count >= MAX_TRAPS_IN_PLAY ? Color.gray : Color.white;
				trapLabels[1].text = PlayerPrefsX.GetInt("NumTarPuddles").ToString();
				trapLabels[1].enabled = trapButtons[1].enabled = true;
				trapChargeButtons[1].gameObject.SetActive( true );
			}
			else
			{
				trapButtons[1].gameObject.SetActive( false );
				trapLabels[1].gameObject.SetActive( false );
				trapChargeButtons[1].gameObject.SetActive( false );
			}
			if( PlayerPrefsX.GetInt("NumZombieTraps") > 0 )
			{
				trapButtons[2].gameObject.SetActive( true );
				trapButtons[2].GetComponent<UIButton>().isEnabled = !(currentTraps.Count >= MAX_TRAPS_IN_PLAY);
				trapLabels[2].gameObject.SetActive( true );
				trapLabels[2].color = currentTraps.Count >= MAX_TRAPS_IN_PLAY ? Color.gray : Color.white;
				trapLabels[2].text = PlayerPrefsX.GetInt("NumZombieTraps").ToString();
				trapLabels[2].enabled = trapButtons[2].enabled = true;
				trapChargeButtons[2].gameObject.SetActive( true );
			}
			else
			{
				trapButtons[2].gameObject.SetActive( false );
				trapLabels[2].gameObject.SetActive( false );
				trapChargeButtons[2].gameObject.SetActive( false );
			}
			// resize panels to fit
			trapPanel.GetComponent<UIGrid>().Reposition();			trapPanel.Refresh();
			trapChargePanel.GetComponent<UIGrid>().Reposition();	trapChargePanel.Refresh();
			trapLabelPanel.GetComponent<UIGrid>().Reposition();		trapLabelPanel.Refresh();
			
			
			// Powers use the same pattern as traps but have no in-play limit, so their buttons are
			// never greyed out here.
			if( PlayerPrefsX.GetInt("NumFlashBangs") > 0 )
			{
				powerButtons[0].gameObject.SetActive( true );
				powerLabels[0].gameObject.SetActive( true );
				powerLabels[0].text = PlayerPrefsX.GetInt("NumFlashBangs").ToString();
				powerLabels[0].enabled = powerButtons[0].enabled = true;
				powerChargeButtons[0].gameObject.SetActive( true );
			}
			else
			{
				powerButtons[0].gameObject.SetActive( false );
				powerLabels[0].gameObject.SetActive( false );
				powerChargeButtons[0].gameObject.SetActive( false );
			}
			if( PlayerPrefsX.GetInt("NumFireRains") > 0 )
			{
				powerButtons[1].gameObject.SetActive( true );
				powerLabels[1].gameObject.SetActive( true );
				powerLabels[1].text = PlayerPrefsX.GetInt("NumFireRains").ToString();
				powerLabels[1].enabled = powerButtons[1].enabled = true;
				powerChargeButtons[1].gameObject.SetActive( true );
			}
			else
			{
				powerButtons[1].gameObject.SetActive( false );
				powerLabels[1].gameObject.SetActive( false );
				powerChargeButtons[1].gameObject.SetActive( false );
			}
			if( PlayerPrefsX.GetInt("NumNukes") > 0 )
			{
				powerButtons[2].gameObject.SetActive( true );
				powerLabels[2].gameObject.SetActive( true );
				powerLabels[2].text = PlayerPrefsX.GetInt("NumNukes").ToString();
				powerLabels[2].enabled = powerButtons[2].enabled = true;
				powerChargeButtons[2].gameObject.SetActive( true );
			}
			else
			{
				powerButtons[2].gameObject.SetActive( false );
				powerLabels[2].gameObject.SetActive( false );
				powerChargeButtons[2].gameObject.SetActive( false );
			}
			
			// resize panels to fit
			powerPanel.GetComponent<UIGrid>().Reposition();			powerPanel.Refresh();
			powerChargePanel.GetComponent<UIGrid>().Reposition();	powerChargePanel.Refresh();
			powerLabelPanel.GetComponent<UIGrid>().Reposition();	powerLabelPanel.Refresh();
		}
		else
		{
			trapPanel.gameObject.SetActive( false );
			trapChargePanel.gameObject.SetActive( false );
			powerChargePanel.gameObject.SetActive( false );
			powerPanel.gameObject.SetActive( false );
			powerLabelPanel.gameObject.SetActive( false );
			trapLabelPanel.gameObject.SetActive( false );
		}
	
		// tutorial overrides
		if( tutorial.gameObject.activeSelf )
		{
			defButtons[0].GetComponent<UIButton>().isEnabled = defButtons[0].GetComponent<ZoneWaveUnlock>().enabledInTutorialState();
			defButtons[1].GetComponent<UIButton>().isEnabled = defButtons[1].GetComponent<ZoneWaveUnlock>().enabledInTutorialState();
		}
	}
	
	/// <summary>
	/// Clears waitForiTween once an iTween calls back on completion.
	/// </summary>
	public void iTweenOnComplete( )
	{
		waitForiTween = false;
	}
	
	/// <summary>
	/// On low-detail vignette, the vignette texture flag is cleared; otherwise the vignette
	/// component itself is turned off.
	/// </summary>
	public void OnVignetteComplete()
	{
		if( lodVignette )
			enableVigTex = false;
		else
			vignette.enabled = false;
	}
	
	public void OnAddTrap(Placeable placeablePrefab)
	{
	}
	
	/// <summary>
	/// Enters placement mode for a prefab. Nothing happens if a placement is already under way, if
	/// the prefab is a defender and the zone's defender limit is reached, or if its cost is more
	/// than current money.
	/// </summary>
	public void OnPlace(Placeable placeablePrefab)
	{
		if( placeableBeingPlaced )
			return;
		if( placeablePrefab.GetComponent<SimpleDefender>() && numberOfLivingDefenders() >= GameDefs.zoneDefs[zoneNum].maxDefenders )
			return;
		int cost = placeablePrefab.getCost();
		if( cost > currentMoney )
			return;
		else
		{
			if( onPlaceModeStarted != null )
				onPlaceModeStarted.Invoke( );
			// A selected placeable is deselected first, so selection mode and placement mode are
			// not active together.
			if( selectedPlaceable )
			{
				DeselectCurrentSelection( );
			}
			placeableBeingPlaced = placeablePrefab;
		}
	}
	
	/// <summary>
	/// Sells the selected defender or picks up the selected trap, then clears the selection either
	/// way.
	/// </summary>
	public void RelieveSelectedDefender()
	{
		if( selectedPlaceable )
		{
			if( selectedPlaceable.GetComponent<SimpleDefender>() )
			{
				PlayerPrefsX.SetBool("TIP_HelpSellLabel", true);
				defendersSoldThisZone++;
				PoolManager.Pools["Pool_Standard"].SpawnEffect(coinEffect, selectedPlaceable.transform.position + new Vector3(0,1,0), transform.rotation);
				AudioController.Play("coin5");
				// Money is added before syncUI so the money tween counts up to the total after the
				// sale.
				currentMoney += selectedPlaceable.getSalePrice(); syncUI( immediate: false );
				selectedPlaceable.relieve();
				AudioController.Play("coin3");
				if( onDefenderRelieved != null )
					onDefenderRelieved.Invoke( );
			}
			else if( selectedPlaceable.GetComponent<SimpleTrap>() )
			{
				AudioController.Play("trapPickup");
				selectedPlaceable.relieve();
				// A picked-up trap goes back to the player's stock: the count stored under the
				// trap's ES2ID key goes up by one, and the charge button for that trap type is
				// reset.
				int numTraps = PlayerPrefsX.GetInt(selectedPlaceable.GetComponent<SimpleTrap>().ES2ID);
				numTraps++;
				PlayerPrefsX.SetInt(selectedPlaceable.GetComponent<SimpleTrap>().ES2ID, numTraps);
				updateTrapSaves(false);
				switch( selectedPlaceable.GetComponent<SimpleTrap>().ES2ID )
				{
				case "NumProximityMines":
					trapChargeButtons[0].reset();
					break;
				case "NumTarPuddles":
					trapChargeButtons[1].reset();
					break;
				case "NumZombieTraps":
					trapChargeButtons[2].reset();
					break;
				}
				syncUI( immediate: false );
			}
			
			// Clearing the selection restores the action panels: each fades back to alpha 1, in
			// 0.15 seconds for most panels and 0.1 seconds for the charge panels.
			selectedPlaceable.deselect();
			prevSelectedPlaceable = selectedPlaceable;
			selectedPlaceable = null;
			TweenAlpha.Begin(defPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(trapPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(trapChargePanel.gameObject, 0.1f, 1.0f);
			TweenAlpha.Begin(powerChargePanel.gameObject, 0.1f, 1.0f);
			TweenAlpha.Begin(powerPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(powerLabelPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(trapLabelPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(shieldPanel.gameObject, 0.15f, 1.0f);
		}
	}
	
	/// <summary>
	/// A booster type is accepted if it is owned, enabled as a trial, or covered by owning all
	/// boosters. Off and any type not listed reach the default case and are always accepted.
	/// </summary>
	public void SetBooster( GameDefs.BoosterType type, int param )
	{
		bool acceptBooster = true;
		switch( type )
		{
		case GameDefs.BoosterType.Damage:
			if( !PlayerPrefsX.GetBool("OwnsBoosterDamage") && !PlayerPrefsX.GetBool("Config_TrialPlay_DamageBooster", false) && !PlayerPrefsX.GetBool("OwnsAllBoosters") )
				acceptBooster = false;
			break;
		case GameDefs.BoosterType.Health:
			if( !PlayerPrefsX.GetBool("OwnsBoosterHealth") && !PlayerPrefsX.GetBool("Config_TrialPlay_HealthBooster", false) && !PlayerPrefsX.GetBool("OwnsAllBoosters") )
				acceptBooster = false;
			break;
		case GameDefs.BoosterType.Armor:
			if( !PlayerPrefsX.GetBool("OwnsBoosterArmor") && !PlayerPrefsX.GetBool("Config_TrialPlay_ArmorBooster", false) && !PlayerPrefsX.GetBool("OwnsAllBoosters") )
				acceptBooster = false;
			break;
		case GameDefs.BoosterType.Rage:
			if( !PlayerPrefsX.GetBool("OwnsBoosterRage") && !PlayerPrefsX.GetBool("Config_TrialPlay_RageBooster", false) && !PlayerPrefsX.GetBool("OwnsAllBoosters") )
				acceptBooster = false;
			break;
		case GameDefs.BoosterType.Money:
			if( !PlayerPrefsX.GetBool("OwnsBoosterCoins") && !PlayerPrefsX.GetBool("Config_TrialPlay_CoinBooster", false) && !PlayerPrefsX.GetBool("OwnsAllBoosters") )
				acceptBooster = false;
			break;
		default:
			break;
		}
		
		if( selectedPlaceable )
		{
			SimpleDefender defender = selectedPlaceable.GetComponent<SimpleDefender>();
			if( acceptBooster )
			{
				if( type != GameDefs.BoosterType.Off )
					AudioController.Play("boostUp");
				// Each booster type can be held by only one defender. Any defender already holding
				// the requested type is switched to Off before the selected defender gets it.
				foreach( SimpleDefender boostedDefender in GameManager.instance.currentDefenders )
				{
					if( boostedDefender.boosterType != GameDefs.BoosterType.Off )
					{
						if( boostedDefender.boosterType == type )
							boostedDefender.setBoosterType( GameDefs.BoosterType.Off );
					}
				}
				defender.setBoosterType( type );
			}
			else
			{
				defender.setBoosterType( GameDefs.BoosterType.Off );
			}
			
			
			selectedPlaceable.deselect();
			prevSelectedPlaceable = selectedPlaceable;
			selectedPlaceable = null;
			TweenAlpha.Begin(defPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(trapPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(trapChargePanel.gameObject, 0.1f, 1.0f);
			TweenAlpha.Begin(powerChargePanel.gameObject, 0.1f, 1.0f);
			TweenAlpha.Begin(powerPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(powerLabelPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(trapLabelPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(shieldPanel.gameObject, 0.15f, 1.0f);
		}
	}
	
	/// <summary>
	/// Opens or closes the booster selection and marks the booster tip as seen.
	/// </summary>
	public void ToggleBoosterRing()
	{
		AudioController.Play("upgradeMenu");
		inBoosterSelection = !inBoosterSelection;
		PlayerPrefsX.SetBool("TIP_HelpBoosterLabel", true);
	}
	
	/// <summary>
	/// Deducts the upgrade cost and updates the HUD at once, with no count-down tween. The cost is
	/// read before upgrade() runs, and the upgraded event is raised with the selected object's
	/// SimpleDefender.
	/// </summary>
	public void UpgradeSelectedDefender()
	{
		if( selectedPlaceable )
		{
			PlayerPrefsX.SetBool("TIP_HelpUpgradeLabel", true);
			PoolManager.Pools["Pool_Standard"].SpawnEffect(upgradeEffect, selectedPlaceable.transform.position + new Vector3(0,0.5f,0), transform.rotation);
			currentMoney -= selectedPlaceable.getUpgradeCost( ); syncUI( immediate: true );
			selectedPlaceable.upgrade( );
			if( onDefenderUpgraded != null )
				onDefenderUpgraded.Invoke( selectedPlaceable.GetComponent<SimpleDefender>() );
			
			selectedPlaceable.deselect();
			prevSelectedPlaceable = selectedPlaceable;
			selectedPlaceable = null;
			TweenAlpha.Begin(defPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(trapPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(trapChargePanel.gameObject, 0.1f, 1.0f);
			TweenAlpha.Begin(powerChargePanel.gameObject, 0.1f, 1.0f);
			TweenAlpha.Begin(powerPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(powerLabelPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(trapLabelPanel.gameObject, 0.15f, 1.0f);
			TweenAlpha.Begin(shieldPanel.gameObject, 0.15f, 1.0f);
		}
	}
	
	public void AwardMoney( int money, float moneyTime = 0.6f )
	{
		currentMoney += money;
		syncUI( immediate: false, moneyTime: moneyTime );
	}
	
	/// <summary>
	/// Bonus money is only added up here; the HUD is not updated.
	/// </summary>
	public void AwardBonusMoney( int money )
	{
		bonusMoney += money;
	}
	
	/// <summary>
	/// During a bonus wave a kill adds only to bonusMoney and shows a title, with no score, kill
	/// count or HUD update. Otherwise money, score, the zone kill count and the defender's kill
	/// count all go up and are reported to the achievements system.
	/// </summary>
	public void AwardKill( int money, int score, SimpleDefender defender )
	{
		if( inBonusWave )
		{
			titleMessage.displayTitle( "KILL BONUS!", 0.0f, 0.1f, 1f, 0.3f, 0.5f, true, iTweenTitle.Style.Clown );
			bonusMoney += money;
		}
		else
		{
			moneyEarnedThisZone += money;
			currentMoney += money;
			scoreThisZone += score;
			zombiesKilledThisZone++;
			if( defender )
				defender.numZombieKills++;
			AppManager.instance.achievements.reportKill( scoreThisZone, currentMoney, defender );
			syncUI( immediate: false );
		}
	}
	
	/// <summary>
	/// The wave breach count always goes up; the zone breach count, which uses up zone health, goes
	/// up only outside bonus waves.
	/// </summary>
	public void ZombieBreach()
	{
		numZombiesBreachedThisWave++;
		if( !inBonusWave )
		{
			numZombiesBreachedThisZone++;
			syncUI( immediate: false );
			iTween.PunchScale( breachLabel.gameObject, new Vector3( 100, 100, 0 ), 1.0f );
			// The warning fires when 5 or fewer health remain, e.g. zoneHealth 20 with 15
			// breaches. zombieBreachTimer is reset to 0 here, so the warning does not repeat until
			// the timer reaches 10 again.
			if( GameDefs.zoneDefs[zoneNum].zoneHealth - numZombiesBreachedThisZone <= 5 && zombieBreachTimer >= 10.0f )
			{
				zombieBreachTimer = 0.0f;
				instance.doFlash( 1.0f, 0.0f, 0.0f, 0.25f, 0.25f );
				AudioController.Play("losingSurvivors");
				titleMessage.displayTitle( "LOSING SURVIVORS!", 0.0f, 0.25f, 2.5f, 0.5f, 0.5f, true, iTweenTitle.Style.RedFade );
			}
		}
		// The zone is lost when its remaining health reaches 0, unless neverLose is set or a bonus
		// wave is running; fast forward is turned off before the state changes to GameOver.
		if( GameDefs.zoneDefs[zoneNum].zoneHealth - numZombiesBreachedThisZone <= 0 && !neverLose && !inBonusWave )
		{
			changeSpeed( false, true, false );
			fastForward = false;
			gameOverMessage = "SURVIVORS WERE EATEN!";
			state = State.GameOver;
		}
	}
	
	/// <summary>
	/// Adding a zombie or trap does not update the HUD; adding a defender does, because it changes
	/// the defender limit shields.
	/// </summary>
	public void AddZombie( SimpleSeeker zombie )
	{
		currentZombies.Add( zombie );
	}
	
	public void AddDefender( SimpleDefender defender )
	{
		currentDefenders.Add( defender );
		syncUI( immediate: false );
	}
	
	public void AddTrap( SimpleTrap trap )
	{
		currentTraps.Add( trap );
	}
	
	/// <summary>
	/// Each Remove method takes the entity out of its list and despawns it into the shared pool.
	/// </summary>
	public void RemoveZombie( SimpleSeeker zombie )
	{
		currentZombies.Remove( zombie );
		PoolManager.Pools["Pool_Standard"].Despawn(zombie.transform);
	}
	
	public void RemoveSpawner( ZombieSpawner spawner )
	{
		currentSpawners.Remove( spawner );
		PoolManager.Pools["Pool_Standard"].Despawn(spawner.transform);
	}
	
	public void RemoveDefender( SimpleDefender defender )
	{
		currentDefenders.Remove( defender );
		PoolManager.Pools["Pool_Standard"].Despawn(defender.transform);
		syncUI( immediate: false );
	}
	
	public void RemoveTrap( SimpleTrap trap )
	{
		currentTraps.Remove( trap );
		PoolManager.Pools["Pool_Standard"].Despawn(trap.transform);
		syncUI( immediate: false );
	}
	
	/// <summary>
	/// Before the zone 1 tutorial is finished every entrance shows its intact model. After that an
	/// entrance shows its broken model once its opening zone and wave are reached. Example: at
	/// zoneNum 1 and waveNum 3 (zone 2, wave 4), an entrance set to zone 2 wave 4 is broken, and
	/// one set to zone 2 wave 5 is not yet.
	/// </summary>
	public void syncEntranceModels()
	{
		// tutorial override
		if( !PlayerPrefsX.GetBool("Z1TutorialFinished") )
		{
			foreach( EntranceInfo entrance in entrances )
			{
				entrance.defaultModel.SetActive(true);
				entrance.brokenModel.SetActive(false);
			}
		}
		else
		{
			foreach( EntranceInfo entrance in entrances )
			{
				if( entrance.openAtZone < zoneNum + 1 || ( entrance.openAtZone == zoneNum + 1 && entrance.openAtWave <= waveNum + 1 ) )
				{
					entrance.defaultModel.SetActive(false);
					entrance.brokenModel.SetActive(true);
				}
				else
				{
					entrance.defaultModel.SetActive(true);
					entrance.brokenModel.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Combines the masks of every zone from 0 to currentZone with OR, so areas opened in earlier
	/// zones stay active. The nav mask always keeps bit 0, because it starts at 1; the floor mask
	/// starts empty. Example: zone nav masks 2 and 4 at currentZone 1 give 1|2|4 = 7.
	/// </summary>
	private void UpdateLayerMasks( int currentZone )
	{		
		// which layers are active in nav mesh
		currentNavMeshLayerMask = 1;
		for( int i = 0; i <= currentZone; i++ )
		{
			currentNavMeshLayerMask = currentNavMeshLayerMask | GameDefs.zoneDefs[i].navMeshLayerMask;
		}
		// which layers are active to a stationary mine
		currentFloorLayerMask = 0;
		for( int i = 0; i <= currentZone; i++ )
		{
			currentFloorLayerMask = currentFloorLayerMask | GameDefs.zoneDefs[i].floorLayerMask;
		}
	}
	
	/// <summary>
	/// Removes only spawners and zombies, so defenders and traps stay in place. Each list is
	/// cleared after its despawn loop, so the loop indexes a list that is not changing.
	/// </summary>
	private void CleanUp()
	{
		for( int i = 0; i < currentSpawners.Count; i++ )
		{
			PoolManager.Pools["Pool_Standard"].Despawn(currentSpawners[i].transform);
		}
		currentSpawners.Clear();
		for( int i = 0; i < currentZombies.Count; i++ )
		{
			PoolManager.Pools["Pool_Standard"].Despawn(currentZombies[i].transform);
		}
		currentZombies.Clear();
	}
	
	/// <summary>
	/// Unlike CleanUp, it also despawns and clears all defenders and traps.
	/// </summary>
	private void Reset()
	{
		for( int i = 0; i < currentSpawners.Count; i++ )
		{
			PoolManager.Pools["Pool_Standard"].Despawn(currentSpawners[i].transform);
		}
		currentSpawners.Clear();
		for( int i = 0; i < currentZombies.Count; i++ )
		{
			PoolManager.Pools["Pool_Standard"].Despawn(currentZombies[i].transform);
		}
		currentZombies.Clear();
		for( int i = 0; i < currentDefenders.Count; i++ )
		{
			PoolManager.Pools["Pool_Standard"].Despawn(currentDefenders[i].transform);
		}
		currentDefenders.Clear();
		for( int i = 0; i < currentTraps.Count; i++ )
		{
			PoolManager.Pools["Pool_Standard"].Despawn(currentTraps[i].transform);
		}
		currentTraps.Clear();
	}
	/// <summary>
	/// The game restarts after the tutorial through the delayedStartAfterTutorial coroutine, not
	/// directly in this method.
	/// </summary>
	public void tutorialCompleted()
	{
		StartCoroutine(delayedStartAfterTutorial());
	}
}
