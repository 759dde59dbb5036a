/*
 * Runs the end-of-zone sequence as three Unity coroutines that hand off to each other through the
 * shared state field: the award screens, the camera fly-over that reveals the next zone, and the
 * cinematic where zombies break through a new entrance. The first two coroutines poll state each
 * frame and leave once they change it themselves. Each of the three ends by calling NextState.
 * Input stays locked while each one runs. Several steps wait on flags such as awardState,
 * currentAwardScreen and waitForiTween, which the code here only reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Shows the zone-complete panel and then pages through awardScreenQueue one entry per
    /// currentAwardScreen value. It ends by moving to RevealingZone, or to GameWon once zoneNum has
    /// passed the last zone award.
    /// </summary>
    private IEnumerator AwardMenuState()
	{
		lockInput = true;
		DropPlaceable(false);
		DeselectCurrentSelection();

        AudioController.StopMusic(1f);
        AudioController.PlayMusic("awardScreens");

		NGUI_AwardMenuCamera.gameObject.SetActive(true);
		NGUI_ZoneCompletePanel.gameObject.SetActive(true);
		NGUI_GemBonusPanel.gameObject.SetActive(false);
		NGUI_AwardPanel.gameObject.SetActive(false);

		NGUI_ZoneCompletePanel.GetComponent<ZoneWonPanel>().go();

        while (state == State.AwardMenu)
        {
            // The ZoneComplete and ZoneGemBonus cases only hide panels. awardState moves past them
            // only when something outside this loop changes it.
            switch (awardState)
            {
			case AwardState.ZoneComplete:
				NGUI_ZoneContinuePanel.gameObject.SetActive(false);
				break;
			case AwardState.ZoneGemBonus:
				NGUI_GemBonusPanel.gameObject.SetActive(false);
				break;
			case AwardState.ZoneAwards:
				// Reaching the queue length means every screen has been shown. For a queue of 2,
				// indexes 0 and 1 are drawn, and 2 == Count moves on to ZoneContinue.
				if(currentAwardScreen == awardScreenQueue.Count){
					awardState = AwardState.ZoneContinue;
				} else if(currentAwardScreen != lastAwardScreen) {
					
					if(awardScreenQueue[currentAwardScreen].type == 1){

						AudioController.Play("swoosh");

						iTween.PunchScale(NGUI_AwardPanel.gameObject, new Vector3(0.05f, 0.05f, 0.0f), 1f);
						unlockContainer.SetActive(true);
						unlockContainer2.gameObject.SetActive(false);

						awardTitleLabel.text = awardScreenQueue[currentAwardScreen].name;
						awardDescLabel.text = awardScreenQueue[currentAwardScreen].description;
						awardSprite.spriteName = awardScreenQueue[currentAwardScreen].spriteName;

						awardPrice.text = awardScreenQueue[currentAwardScreen].price;
						awardStats.text = awardScreenQueue[currentAwardScreen].stats;

					} else if(awardScreenQueue[currentAwardScreen].type == 2) {

						AudioController.Play("swoosh");

						iTween.PunchScale(NGUI_AwardPanel.gameObject, new Vector3(0.2f, 0.2f, 0.0f), 1f);

						unlockContainer2.gameObject.SetActive(true);
						unlockContainer.gameObject.SetActive(false);
						awardTitleLabel2.text = awardScreenQueue[currentAwardScreen].name;
						awardDescLabel2.text = awardScreenQueue[currentAwardScreen].description;
						awardSprite2.spriteName = awardScreenQueue[currentAwardScreen].spriteName;
						awardSprite3.spriteName = awardScreenQueue[currentAwardScreen].spriteName2;

						awardPrice.text = awardScreenQueue[currentAwardScreen].price;
					}

					lastAwardScreen = currentAwardScreen;
					// The short pause lets the punch and swoosh play before the loop polls again.
					yield return new WaitForSeconds(0.4f);
				}
                break;
			// Setting state here makes the while condition fail on the next check, so the loop
			// exits after the following yield.
			case AwardState.ZoneContinue:
            	state = State.RevealingZone;
            	break;
            }

            yield return 0;
        }

		NGUI_AwardMenuCamera.gameObject.SetActive(false);

		// The vignette is reset through whichever of the two implementations lodVignette selects.
		if(lodVignette){

			enableVigTex = false;
			lodVigIntensity = 0.0f;

		} else {

			vignette.enabled = false;
			vignette.intensity = 0f;
			vignette.blur = 0f;
		}

		lockInput = false;
		// This check runs after the loop, so even a finished award sequence is redirected to
		// GameWon on the last zone. The unused traps are picked up first.
		if(zoneNum >= GameDefs.zoneAwards.Length){

			pickupUnusedTraps();
			state = State.GameWon;
		}

		// The music change is skipped for restart and game-won, leaving their own audio in place.
		if(state != State.RestartGame && state != State.GameWon){
			AudioController.StopMusic(1f);
       	 	AudioController.PlayMusicPlaylist();
		}

		NextState();
    }


    /// <summary>
    /// Flies the main camera in three timed legs: up, across to the zone's Nav_Zones marker, then
    /// down. It advances a step only when waitForiTween is false again, and each MoveTo names
    /// iTweenOnComplete as its completion callback.
    /// </summary>
    private IEnumerator RevealingZoneState()
    {
    	// Turns on this zone's occlusion renderers before the camera pulls back.
    	foreach(var r in zoneOcclusions[zoneNum].renderers){
    		r.enabled = true;
    	}

        lockInput = true;
        DropPlaceable(false);
        DeselectCurrentSelection();
        zoneState = ZoneState.MoveOut;
        waitForiTween = true;

        // The first leg keeps the camera's x and z and only changes height to the zone's
        // zoomOutDistance.
        Vector3 moveToPos = Camera.main.gameObject.transform.position;
		moveToPos.y = GameDefs.zoneDefs[zoneNum].zoomOutDistance;

        iTween.MoveTo(Camera.main.gameObject,
        	iTween.Hash(
        		"position", moveToPos,
        		"time", 2.0f,
        		"easeType", iTween.EaseType.easeInOutQuad,
        		"oncomplete", "iTweenOnComplete",
        		"oncompletetarget", gameObject)
        );

        // The two vignette paths start from different values (1 or 6) but both tween to 0 through
        // VignettingPump.
        if(lodVignette){

        	iTween.ValueTo(gameObject,iTween.Hash("name", "vignette",
				"from", 1,
				"to", 0,
				"time", 1.0f,
				"onupdate", "VignettingPump",
				"oncomplete", "OnVignetteComplete"
			));
        
    	} else {

        	iTween.ValueTo(gameObject,iTween.Hash("name", "vignette",
				"from", 6,
				"to", 0,
				"time", 1.0f,
				"onupdate", "VignettingPump",
				"oncomplete", "OnVignetteComplete"
			));

        }


        while (state == State.RevealingZone)
        {
        	if(!waitForiTween){
				switch(zoneState)
				{
				// The second leg travels level at zoom-out height to above the zone marker.
				case ZoneState.MoveOut:
					AudioController.Play("crescendo2", 1.0f, 1.3f);

					moveToPos = GameObject.Find("Nav_Zones/" + GameDefs.zoneDefs[zoneNum].zoneName).transform.position;
					moveToPos.y = GameDefs.zoneDefs[zoneNum].zoomOutDistance;

					iTween.MoveTo(Camera.main.gameObject,
						iTween.Hash(
							"position", moveToPos,
							"time", 2.5f,
							"easeType", iTween.EaseType.easeInOutQuad,
							"oncomplete", "iTweenOnComplete",
							"oncompletetarget", gameObject)
					);
					waitForiTween = true;
					zoneState = ZoneState.MoveOver;
					break;
				// The third leg descends to zoomInDistance over 7 seconds. Meanwhile the roof
				// fades out and the night title shows.
				case ZoneState.MoveOver:
					moveToPos = GameObject.Find("Nav_Zones/" + GameDefs.zoneDefs[zoneNum].zoneName).transform.position;
					moveToPos.y = GameDefs.zoneDefs[zoneNum].zoomInDistance;

					iTween.MoveTo(Camera.main.gameObject,
						iTween.Hash(
							"position", moveToPos,
							"time", 7.0f,
							"easeType", iTween.EaseType.easeInOutQuad,
							"oncomplete", "iTweenOnComplete",
							"oncompletetarget", gameObject)
					);

					iTween.FadeTo(roofs[zoneNum],0.0f,1.5f);
					 			 
					nightTitlePanel.displayTime = 4.0f;
        			nightTitlePanel.delayTime = 2.0f;

					// The night number is 1-based, so zoneNum 0 reads "NIGHT 1". The tag before
					// the description is NGUI color markup.
					nightTitlePanel.nightLabel.text = "NIGHT " + (zoneNum+1).ToString() + "\n"+ "[ff0000]" + GameDefs.zoneDefs[zoneNum].zoneDesc;
					nightTitlePanel.gameObject.SetActive(true);

					waitForiTween = true;
					zoneState = ZoneState.MoveIn;
					break;
				// This step starts no tween, so waitForiTween stays false and the check below ends
				// the reveal in the same frame.
				case ZoneState.MoveIn:
					roofs[zoneNum].gameObject.SetActive(false);
					zoneState = ZoneState.Finished;
					break;
				}

				if(!waitForiTween){
					state = State.RevealingEntrance;
					// This break leaves the while loop, skipping the final yield.
					break;
				}

			}
            yield return 0;
        }

        lockInput = false;
        NextState();
    }

    /// <summary>
    /// Plays a scripted break-in on a separate cinema camera. It restores the normal view, blows
    /// open the entrance, and then either yields to the tutorial or starts play.
    /// </summary>
    private IEnumerator RevealingEntranceState()
    {
        lockInput = true;
        DropPlaceable(false);
        DeselectCurrentSelection();

        changeSpeed(false, true, false);
        fastForward = false;

        // Fades to black and waits for the fade to finish, so the scene can be rearranged out of
        // sight.
        iTween.CameraFadeTo(iTween.Hash("amount", 1, "time", 1.5f));
        yield return new WaitForSeconds(1.5f);

        foreach (SimpleDefender d in currentDefenders)
        {
            d.gameObject.SetActive(false);
        }

        // openAtZone and openAtWave are 1-based, hence the +1. If nothing matches, entranceInfo
        // keeps its previous value.
        foreach (EntranceInfo ei in entrances)
        {
            if (ei.openAtZone == zoneNum + 1 && ei.openAtWave == waveNum + 1)
            {
                entranceInfo = ei;
                break;
            }
        }

        NGUI_GameMessageCamera.gameObject.SetActive(false);

        // fixed camera
        cinemaCam.transform.position = entranceInfo.zombieMobLocation.transform.position + new Vector3(0, 1.8f, 0);
        cinemaCam.transform.rotation = entranceInfo.zombieMobLocation.transform.rotation;

        cinemaCam.transform.Translate(0f, 0f, -3.3f, Space.Self);
        cinemaCam.transform.Rotate(10f, 0f, 0f);

        // For the cinematic view, black boxes and traps are hidden and ceilings shown. All three
        // are reversed after the cutscene.
        foreach (GameObject bb in blackBoxes)
        {
            bb.SetActive(false);
        }

        foreach (GameObject ceiling in ceilings)
        {
            ceiling.SetActive(true);
        }

        foreach (SimpleTrap trap in currentTraps)
        {
            trap.show(false);
        }

        cinemaCam.gameObject.SetActive(true);
        mainCam.gameObject.SetActive(false);

        Vector3 moveToPos = entranceInfo.gameObject.transform.position;

        zombieMob.transform.position = entranceInfo.zombieMobLocation.transform.position;
        zombieMob.transform.rotation = entranceInfo.zombieMobLocation.transform.rotation;
        zombieMob.SetActive(true);

        // The main camera is placed over the entrance while it is inactive, ready for when it is
        // switched back on.
        moveToPos.y = 9;
        mainCam.gameObject.transform.position = moveToPos;

        iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", 1f));
        yield return new WaitForSeconds(0.5f);
        AudioController.Play("breakin");

        // The third argument is a delay in seconds, so the screams, then the mine arming at 4.5 s
        // and firing at 5 s, are spread across the 6-second shot.
        AudioController.Play("zombiePainNormal", 1f, 1.0f);
        AudioController.Play("zombiePainGirl", 1f, 1.4f);

        AudioController.Play("zombiePainNormal", 1f, 2.2f);
        AudioController.Play("zombiePainGirl", 1f, 2.8f);

        AudioController.Play("zombiePainNormal", 1f, 3.2f);
        AudioController.Play("zombiePainGirl", 1f, 3.5f);

        AudioController.Play("mineArmed", 1f, 4.5f);
        AudioController.Play("mineTriggered", 1f, 5.0f);

        iTween.MoveTo(cinemaCam.gameObject, iTween.Hash(
        	"position", cinemaCam.transform.position + (cinemaCam.transform.forward * 5f) + new Vector3(0, 1, 0), "time", 6));

        // The 70-degree tilt starts at 5 s and lasts 0.5 s, finishing as the 6-second wait below
        // ends.
        iTween.RotateAdd(cinemaCam.gameObject, iTween.Hash(
        	"x", 70, "delay", 5, "time", 0.5f, "easeType", iTween.EaseType.easeOutQuad));
        
        moveToPos = entranceInfo.gameObject.transform.position + new Vector3(0, 0, -2.8f);
        moveToPos.y = 12;

        mainCam.gameObject.transform.position = moveToPos;
        yield return new WaitForSeconds(6);

        foreach (SimpleDefender d in currentDefenders)
        {
            d.gameObject.SetActive(true);
        }

        PoolManager.Pools["Pool_Standard"].SpawnEffect(instance.gibBlood, zombieMob.transform.position + new Vector3(-1, 1, 0),
            instance.gibBlood.transform.rotation, true);
        PoolManager.Pools["Pool_Standard"].SpawnEffect(instance.gibBlood, zombieMob.transform.position + new Vector3(0, 1, 0),
            instance.gibBlood.transform.rotation, true);
        PoolManager.Pools["Pool_Standard"].SpawnEffect(instance.gibBlood, zombieMob.transform.position + new Vector3(1, 1, 0), 
            instance.gibBlood.transform.rotation, true);
            
        // Stopping tweens on the cinema camera before disabling it ends any move or rotation that
        // has not finished.
        iTween.Stop(cinemaCam.gameObject);
        cinemaCam.gameObject.SetActive(false);
        mainCam.gameObject.SetActive(true);

        foreach (GameObject bb in blackBoxes)
        {
            bb.SetActive(true);
        }

        foreach (GameObject ceiling in ceilings)
        {
            ceiling.SetActive(false);
        }

        foreach (SimpleTrap trap in currentTraps)
        {
            trap.show(true);
        }

        // The explosion is created at the mob spot and raised 2 units.
        Detonator explosion = Instantiate(entranceInfo.detonator, entranceInfo.zombieMobLocation.transform.position, Quaternion.identity) as Detonator;
        explosion.transform.Translate(0, 2f, 0);

        AudioController.Play(entranceInfo.exposionSound, entranceInfo.gameObject.transform.position);
        explosion.Explode();

        iTween.ShakePosition(mainCam.gameObject, new Vector3(0.3f, 0, 0.3f), 1);

        entranceInfo.defaultModel.SetActive(false);
        entranceInfo.brokenModel.SetActive(true);
        zombieMob.SetActive(false);

        paused = false;
        NGUI_GameMessageCamera.gameObject.SetActive(true);

        if (onEntranceRevealed != null)
    	{
        	onEntranceRevealed();
    	}

        // With the tutorial active, control goes to Idle and none of the wave-start logic below
        // runs.
        if (tutorial.gameObject.activeSelf)
        {
            state = State.Idle;
        }
        else
        {
            if (entranceInfo.openAtWave == 1 && entranceInfo.openAtZone == 2)
            {
                // The toasts are scheduled at 3, 6 and 9 seconds. The 12.5 s countdown uses scaled
                // deltaTime and keeps the coroutine here until they have shown.
                float delay = 12.5f;

                showToastMessage("[ffd000]2X Points Booster[ffffff] now available!", "Icon_Booster_2xPoints", true, "unlocked", 3f);
                showToastMessage("To apply it, select a ReKiller then tap the booster icon.", "Icon_Booster_None", true, null, 6f);
                showToastMessage("Boosters last forever, but only affect one ReKiller at a time.", null, true, null, 9f);

                while (delay > 0.0f)
                {
                    delay -= Time.deltaTime;
                    yield return null;
                }
            }
            else if (entranceInfo.openAtWave == 1 && entranceInfo.openAtZone == 3)
            {
				// showSign runs about 8.5 s in total, but only 5 s are waited here, so the sign
				// finishes while the zone plays.
				StartCoroutine(showSign("Tip_ZombieXing"));

                float delay = 5f;
                while (delay > 0.0f)
                {
                    delay -= Time.deltaTime;
                    yield return null;
                }
            }
            else if (entranceInfo.openAtWave == 1 && entranceInfo.openAtZone == 4)
            {
                StartCoroutine(showSign("Tip_MiniMap"));

                float delay = 5f;
                while (delay > 0.0f)
                {
                    delay -= Time.deltaTime;
                    yield return null;
                }
            }
            else if (entranceInfo.openAtWave == 5 && entranceInfo.openAtZone == 1)
            {
                showToastMessage("[ffd000]Watch out![ffffff]  Zombies have found another way in!", null, true, null, 3.5f);
            }


            state = State.PlayingZone;

            // The first wave of a zone hides the HUD panels and starts delayedZoneStart by name.
            // Later waves start straight away.
            if (entranceInfo.openAtWave == 1)
            {
                scoreLabel.gameObject.SetActive(false);
                defPanel.alpha = 0;
                trapPanel.alpha = 0;
                trapChargePanel.alpha = 0;
                powerChargePanel.alpha = 0;
                trapLabelPanel.alpha = 0;
                powerPanel.alpha = 0;
                powerLabelPanel.alpha = 0;
                topPanel.alpha = 0;
                shieldPanel.alpha = 0;

                StartCoroutine("delayedZoneStart");
            }
            else
            {
                startWave(false);
            }
        }
        lockInput = false;
        NextState();
    }

    /// <summary>
    /// Shows a sign panel, then after 3 s sets the sprite, fades it in with a punch, and holds it
    /// for 5 s. It then fades out over 0.5 s and hides the panel. Alpha is zeroed first so the old
    /// sprite never shows.
    /// </summary>
    private IEnumerator showSign(string sign)
    {
        signTip.alpha = 0;

        signPanel.gameObject.SetActive(true);
        yield return new WaitForSeconds(3f);

        signTip.spriteName = sign;
        TweenAlpha.Begin(signTip.gameObject, 0.3f, 1f);
        iTween.PunchScale(signTip.gameObject, new Vector3(30f, 30f, 0.0f), 0.8f);
        AudioController.Play("achieve");
        yield return new WaitForSeconds(5f);

        TweenAlpha.Begin(signTip.gameObject, 0.5f, 0f);
        yield return new WaitForSeconds(0.5f);
        signPanel.gameObject.SetActive(false);
    }
}
