using UnityEngine;
using System;

using Utils;

public partial class GameManager : MonoBehaviour {
	
	public void OnCommand( GameCommandEnum command, int param ) {
		if ( command == GameCommandEnum.EnterMainMenu ) {
			state = State.MainMenu;
		} else if ( command == GameCommandEnum.EnterOptionsMenu ) {
			state = State.OptionsMenu;
		} else if ( command == GameCommandEnum.EnterPauseMenu ) {
			paused = true;
		} else if ( command == GameCommandEnum.ResumeGame ) {
			paused = false;
		} else if ( command == GameCommandEnum.ToggleSpeed ) {
			fastForward = !fastForward;
			if ( fastForward ) {
				changeSpeed( true, true, true );
			} else {
				changeSpeed( false, true, true );
			}
		} else if ( command == GameCommandEnum.SwitchToGemsPanel ) {
			saveStoreTabPosition();
			storePanelElites.gameObject.SetActive(false);
			storePanelBoosters.gameObject.SetActive(false);
			storePanelItems.gameObject.SetActive(false);
			NGUI_SubStorePanel = storePanelGems;
		    storePanelGems.gameObject.SetActive(true);
			storeTabSwitch();
		} else if ( command == GameCommandEnum.SwitchToElitesPanel ) {
			saveStoreTabPosition();
			storePanelGems.gameObject.SetActive(false);
			storePanelBoosters.gameObject.SetActive(false);
			storePanelItems.gameObject.SetActive(false);
			NGUI_SubStorePanel = storePanelElites;
		    storePanelElites.gameObject.SetActive(true);
			storeTabSwitch();
		} else if ( command == GameCommandEnum.SwitchToBoostersPanel ) {
			
			saveStoreTabPosition();
			
			storePanelElites.gameObject.SetActive(false);
			storePanelGems.gameObject.SetActive(false);
			storePanelItems.gameObject.SetActive(false);
			NGUI_SubStorePanel = storePanelBoosters;
			storePanelBoosters.gameObject.SetActive(true);
			
			storeTabSwitch();
		} else if ( command == GameCommandEnum.SwitchToItemsPanel ) {
			saveStoreTabPosition();
			storePanelElites.gameObject.SetActive(false);
			storePanelBoosters.gameObject.SetActive(false);
			storePanelGems.gameObject.SetActive(false);
			NGUI_SubStorePanel = storePanelItems;
			storePanelItems.gameObject.SetActive(true);
			storeTabSwitch();
		} else if ( command == GameCommandEnum.RestartGame ) {
			confirmButtonText.text = "Restart";
			cancelButtonText.text = "Cancel";
			confirmButton.GetComponent<GameCommand>().command = GameCommandEnum.ConfirmRestart;
			cancelButton.GetComponent<GameCommand>().command = GameCommandEnum.CancelConfirm;
			confirmationMessage.text = "You will start over at wave 1 of this night.  Restart the night?";
			confirmPanel.alpha = 0f;
			confirmPanel.gameObject.SetActive(true);
			TweenAlpha.Begin(confirmPanel.gameObject, 0.3f, 1.0f);
		} else if ( command == GameCommandEnum.ConfirmRestart ) {
			StopCoroutine("delayedZoneStart");
			titleMessage.stop();
			StartCoroutine("FadeOutConfirmPanel");
			pickupUnusedTraps();
			saveCheckpoint(true);
			state = State.RestartGame;
		} else if ( command == GameCommandEnum.CancelConfirm ) {
			StartCoroutine("FadeOutConfirmPanel");
		} else if ( command == GameCommandEnum.ExitGame ) {
			
			if ( AppManager.instance.startGameType == AppManager.StartGameType.Play ) {
				confirmButtonText.text = "Quit";
				cancelButtonText.text = "Cancel";
				confirmButton.GetComponent<GameCommand>().command = GameCommandEnum.ConfirmExit;
				cancelButton.GetComponent<GameCommand>().command = GameCommandEnum.CancelConfirm;
				confirmationMessage.text = "You will continue from this wave next time.  Save and quit?";
			} else {
				confirmButtonText.text = "Quit";
				cancelButtonText.text = "Cancel";
				confirmButton.GetComponent<GameCommand>().command = GameCommandEnum.ConfirmExit;
				cancelButton.GetComponent<GameCommand>().command = GameCommandEnum.CancelConfirm;
				confirmationMessage.text = "Your replay game will not be saved.  Quit this replay?";
			}
			
			confirmPanel.alpha = 0f;
			confirmPanel.gameObject.SetActive(true);
			TweenAlpha.Begin(confirmPanel.gameObject, 0.3f, 1.0f);
		} else if ( command == GameCommandEnum.ConfirmExit ) {
			
			if ( AppManager.instance.startGameType == AppManager.StartGameType.Replay ) {
				pickupUnusedTraps();
			}
			
			Time.timeScale = 1.0f;
			
			iTween.Stop();
			
			AudioController.StopAll(0.5f);
			
			iTween.CameraFadeTo(iTween.Hash(
	            "amount",1,
	            "time",0.5f
	        ));
			
			TweenAlpha.Begin(confirmPanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_PausePanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_ZoneCompletePanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(gameWonPanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_ZoneLostPanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_GemBonusPanel.gameObject, 0.5f, 0.0f);
			StartCoroutine(Misc.runCodeAfterDelay(0.5f, new Action(() => {
				Application.LoadLevel("mainScene");
				})));
			
		} else if ( command == GameCommandEnum.ExitGameNoConfirm ) {
			
			if ( AppManager.instance.startGameType == AppManager.StartGameType.Replay ) {
				pickupUnusedTraps();
			}
			
			Time.timeScale = 1.0f;
			
			iTween.Stop();
			
			AudioController.StopAll(0.5f);
			
			iTween.CameraFadeTo(iTween.Hash(
	            "amount",1,
	            "time",0.5f
	        ));
			
			TweenAlpha.Begin(confirmPanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_PausePanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_ZoneCompletePanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(gameWonPanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_ZoneLostPanel.gameObject, 0.5f, 0.0f);
	        TweenAlpha.Begin(NGUI_GemBonusPanel.gameObject, 0.5f, 0.0f);
			StartCoroutine(Misc.runCodeAfterDelay(0.5f, new Action(() => {
				Application.LoadLevel("mainScene");
				})));
			
		} else if ( command == GameCommandEnum.RestartGameNoConfirm ) {
			saveCheckpoint(true);
			state = State.RestartGame;
		} else if ( command == GameCommandEnum.RestartReplay ) {
			state = State.RestartGame;
		} else if ( command == GameCommandEnum.CallWave ) {
			readyForFirstWave = true;
		} else if ( command == GameCommandEnum.GetFreeGems ) {
			TapjoyAndroid.showOffers();
		} else if ( command == GameCommandEnum.GemTransaction ) {

		} else if ( command == GameCommandEnum.OpenStoreFromTip ) {
			GA.API.Design.NewEvent ("OpenStore:TipButton");
			NGUI_SubStorePanel.gameObject.SetActive(true);
			
			int position = 0;
			if ( param < 99 ) {
				OnCommand( GameCommandEnum.SwitchToBoostersPanel, 0 );
				position = param;
			} else if ( param < 199 ) {
				OnCommand( GameCommandEnum.SwitchToItemsPanel, 0 );
				position = param-100;
			} else if ( param < 299 ) {
				OnCommand( GameCommandEnum.SwitchToElitesPanel, 0 );
				position = param-200;
			} else if ( param < 399 ) {
				OnCommand( GameCommandEnum.SwitchToGemsPanel, 0 );
				position = param-300;
			}
			
			storeSpringTo = new Vector3( position*-365, 353.20f, -62.06f );
			
			showStore = true;
			
		} else if ( command == GameCommandEnum.OKPressed ) {
			
			StartCoroutine("FadeOutOKPanel");
			
		} else if ( command == GameCommandEnum.FacebookPostScore || command == GameCommandEnum.TwitterPostScore ) {


		} else if ( command == GameCommandEnum.UpgradeDefender ) {
			UpgradeSelectedDefender();
		} else if ( command == GameCommandEnum.ToggleBoosterRing ) {

			ToggleBoosterRing();
		} else if ( command == GameCommandEnum.RelieveDefender ) {
			RelieveSelectedDefender();
		} else if ( command == GameCommandEnum.EnterGemBonusScreen ) {
			NGUI_ZoneCompletePanel.gameObject.SetActive(false);
			NGUI_GemBonusPanel.gameObject.SetActive(true);
			NGUI_GemBonusPanel.GetComponent<GemBonusPanel>().go();
		} else if ( command == GameCommandEnum.NextAwardScreen ) {
			currentAwardScreen ++;
		} else if ( command == GameCommandEnum.EnterAwardScreen ) {
			awardState = AwardState.ZoneAwards;
			NGUI_GemBonusPanel.gameObject.SetActive(false);
			NGUI_AwardPanel.gameObject.SetActive(true);
		} else if ( command == GameCommandEnum.DoWaveSave ) {
			state = State.WaveSaverEffect;
		} else if ( command == GameCommandEnum.SkipWaveSave ) {
			state = State.ReplayMenu;
		} else if ( command == GameCommandEnum.Store ) {
			showStore = true;
		} else if ( command == GameCommandEnum.CloseStore ) {
			closeStore = true;
		} else if ( command == GameCommandEnum.OpenScoreTable ) {
			if ( lodVignette ) {
				enableVigTex = false;
			}
			scoreTablePanel.gameObject.SetActive(true);
		} else if ( command == GameCommandEnum.CloseScoreTable ) {
			if ( lodVignette ) {
				enableVigTex = true;
			}
			scoreTablePanel.gameObject.SetActive(false);
		} else if ( command == GameCommandEnum.SkipCinema ) {
			
			skipCinemaButton.gameObject.SetActive(false);
			
			StopCoroutine("IntroCinemaState");
			
			state = State.SkipCinema;
			NextState();
			
		} else if ( command == GameCommandEnum.SkipTutorial ) {
			GA.API.Design.NewEvent ("SkipTutorialPrompt");
			if ( PlayerPrefsX.GetInt("TutorialMaxAwards", 0) < 3 ) {
				NGUI_PauseMenuCamera.gameObject.SetActive(true);
				confirmButtonText.text = "Skip";
				cancelButtonText.text = "Cancel";
				confirmButton.GetComponent<GameCommand>().command = GameCommandEnum.ConfirmSkipTutorial;
				cancelButton.GetComponent<GameCommand>().command = GameCommandEnum.CancelSkipTutorial;
				confirmationMessage.text = "If you complete the short gameplay tutorial you'll get a special reward at the end.  Skip the tutorial anyway?";
				confirmPanel.gameObject.SetActive(true);
				confirmPanel.alpha = 1f;
				Time.timeScale = 0f;
				TweenAlpha.Begin(confirmPanel.gameObject, 0.3f, 1f);
			} else {
				Time.timeScale = 1.0f;
				NGUI_InGameCamera.gameObject.SetActive(false);
				AudioController.StopMusic(0.9f);
				StartCoroutine("FadeOutConfirmPanel");
				tutorial.gameObject.SetActive(false);
				PlayerPrefsX.SetBool("Z1TutorialFinished", true);
				PlayerPrefsX.Save();
				state = State.RestartGame;
			}
			
		} else if ( command == GameCommandEnum.ConfirmSkipTutorial ) {
			GA.API.Design.NewEvent ("SkipTutorialConfirm");
			Time.timeScale = 1.0f;
			NGUI_InGameCamera.gameObject.SetActive(false);
			AudioController.StopMusic(0.9f);
			StartCoroutine("FadeOutConfirmPanel");
			tutorial.gameObject.SetActive(false);
			PlayerPrefsX.SetBool("Z1TutorialFinished", true);
			PlayerPrefsX.Save();
			state = State.RestartGame;
		} else if ( command == GameCommandEnum.CancelSkipTutorial ) {
			Time.timeScale = 1.0f;
			StartCoroutine("FadeOutConfirmPanel");
		} else if ( command == GameCommandEnum.DefenderHelp ) {
			
			if ( selectedPlaceable ) {
				
				selectedPlaceable.showHelp();
				selectedPlaceable.deselect();
				
				prevSelectedPlaceable = selectedPlaceable;
				
				selectedPlaceable = null;
				
				TweenAlpha.Begin(defPanel.gameObject, 0.15f, 1f);
				TweenAlpha.Begin(trapPanel.gameObject, 0.15f, 1f);
				TweenAlpha.Begin(trapChargePanel.gameObject, 0.1f, 1f);
				TweenAlpha.Begin(powerChargePanel.gameObject, 0.1f, 1f);
				TweenAlpha.Begin(powerPanel.gameObject, 0.15f, 1f);
				TweenAlpha.Begin(powerLabelPanel.gameObject, 0.15f, 1f);
				TweenAlpha.Begin(trapLabelPanel.gameObject, 0.15f, 1f);
				TweenAlpha.Begin(shieldPanel.gameObject, 0.15f, 1f);
				
			}
			
		} else if ( command == GameCommandEnum.RestorePurchases ) {
			GA.API.Design.NewEvent ("RestorePurchases");

		}
	}

	
	
	public void VignettingPump(float newValue) {
		
		if ( lodVignette ) {
			lodVigIntensity = newValue;
		} else {
			vignette.intensity = newValue;
			vignette.blur = newValue;
		}
	}
	
	
	private void OnToggleMiniMap() {
	}
	
	private void OnSpeed5x() {
		
		
		Time.timeScale = 5f;
	}
	

private void FingerGestures_OnFingerDown(int fingerIndex, Vector2 fingerPos) {

	
	if ( inBonusWave ) {

		Ray ray = Camera.main.ScreenPointToRay(fingerPos);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 500f, 1<< LayerMask.NameToLayer("GroundPlane"))) {
			


			float min = 99999f;
			SimpleSeeker closestZombie = null;
			
			foreach ( SimpleSeeker zombie in currentZombies ) {
				float tmpDist = Vector3.Distance( hit.point, zombie.transform.position );
				if ( tmpDist <= 2f && tmpDist < min ) {
					min = tmpDist;
					closestZombie = zombie;
				}
				
			}

			if ( closestZombie ) {
				closestZombie.takeDamageInBonusWave(34f);
			}
			
		}
	}
	
	
	if ( state == State.IntroCinema ) {
		
		skipCinemaButton.gameObject.SetActive(true);
		TweenAlpha.Begin(skipCinemaButton.gameObject, 1.0f, 1.0f);
		
	}
	
}

private void FingerGestures_OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
{
	if ( lockInput ) {
		return;
	}
	
	if ( FingerGestures.Touches.Count != 0 )
		return;
	

	if ( !draggingPlaceableBegan ) {
		placeableBeingPlaced = null;
		if ( onPlaceModeStopped != null ) {
			onPlaceModeStopped();
		}
	}
		
}


private void FingerGestures_OnFingerLongPress(int fingerIndex, Vector2 fingerPos) {
	
	if ( lockInput ) {
		return;
	}
	
}

private void FingerGestures_OnFingerTap(int fingerIndex, Vector2 fingerPos) {

	
	if ( lockInput ) {
		return;
	}
	
	if ( FingerGestures.Touches.Count != 0 )
		return;
	
	if ( inBonusWave ) {
		return;
	}

	
	Ray ray = Camera.main.ScreenPointToRay(fingerPos);
	RaycastHit hit;
	if(Physics.Raycast(ray, out hit, 500f, 1<< LayerMask.NameToLayer("GroundPlane"))) {
		
		float min = 99999f;
		Component closest = null;
		foreach ( SimpleDefender defender in currentDefenders ) {
			
			if ( !defender.gameObject.activeSelf )
				continue;
			
			float tmpDist = Vector3.Distance( hit.point, defender.transform.position );
			if ( tmpDist <= 3f && tmpDist < min ) {
				min = tmpDist;
				closest = defender;
			}
			
		}
		
		foreach ( SimpleTrap trap in currentTraps ) {
			
			if ( !trap.gameObject.activeSelf )
				continue;
			
			float tmpDist2 = Vector3.Distance( hit.point, trap.transform.position );
			if ( tmpDist2 <= 3f && tmpDist2 < min ) {
				min = tmpDist2;
				closest = trap;
			}
			
		}
		

		if ( selectedPlaceable ) {
			DeselectCurrentSelection();
		} else if ( closest ) {
			var c = closest.GetComponent<Placeable>();
			if ( c.canSelect() ) {
				AudioController.Play("upgradeMenu");
				PoolManager.Pools["Pool_Standard"].SpawnEffect( selectedEffect, closest.transform.position + new Vector3(0f,0.025f,0f), transform.rotation, true );
				c.select();
				selectedPlaceable = c;
				
				TweenAlpha.Begin(defPanel.gameObject, 0.05f, 0f);
				TweenAlpha.Begin(trapPanel.gameObject, 0.05f, 0f);
				TweenAlpha.Begin(trapChargePanel.gameObject, 0.15f, 0f);
				TweenAlpha.Begin(powerChargePanel.gameObject, 0.15f, 0f);
				TweenAlpha.Begin(powerPanel.gameObject, 0.05f, 0f);
				TweenAlpha.Begin(powerLabelPanel.gameObject, 0.05f, 0f);
				TweenAlpha.Begin(trapLabelPanel.gameObject, 0.05f, 0f);
				TweenAlpha.Begin(shieldPanel.gameObject, 0.05f, 0f);
				
				Vector3 vp = Camera.main.WorldToViewportPoint(c.transform.position);
				Vector3 distToMove = Vector3.zero;
				float distScale = 1f;
				if ( Camera.main.transform.position.y > 12f ) {
					distScale += ( Camera.main.transform.position.y - 12f ) * 0.1f;
				}
				if ( vp.x > 0.8f ) {
					distToMove.x += (1.0f - ( 1f - vp.x ) / 0.2f) * 3.5f * distScale;
				}
				if ( vp.x < 0.2f ) {
					distToMove.x -= (0.2f - vp.x ) / 0.2f * 3.5f * distScale;
				}
				if ( vp.y > 0.75f ) {
					distToMove.z += (1.0f - ( 1f - vp.y ) / 0.25f) * 4.5f * distScale;
				}
				if ( vp.y < 0.2f ) {
					distToMove.z -= (0.2f - vp.y ) / 0.2f * 2.5f  * distScale;
				}
				
				if ( distToMove != Vector3.zero ) {
					iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", Camera.main.transform.position + distToMove, "time", 0.2f, "easeType", iTween.EaseType.easeInOutQuad));
				}
				
				if ( c.GetComponent<SimpleDefender>() && onDefenderSelected != null ) { 
					onDefenderSelected(selectedPlaceable.GetComponent<SimpleDefender>());
				}
				
			}
			
		}

	}

}
}
