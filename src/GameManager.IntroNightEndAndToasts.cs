/*
 * Drives the game's scripted phases as coroutines: the opening cinematic, the game-over sequence
 * and the night-won sequence, plus the helpers run when a wave or a whole zone is cleared. Each
 * phase coroutine ends by setting the state and calling NextState, which raises the exit and enter
 * events and then starts the coroutine whose name is the state's name followed by "State".
 * On-screen notices go through a queue: showToastMessage adds to toastQ, and the long-running
 * toastPump coroutine shows one entry at a time. waveWon and zoneWon move the wave and zone
 * counters forward, store scores and badges in PlayerPrefsX, and save checkpoints.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public partial class GameManager : MonoBehaviour
{
    #region State Functions
    private IEnumerator IntroCinemaState()
    {
        // Input stays locked for the whole cinematic and is released only at the end, just before
        // the tutorial starts.
        lockInput = true;
        // Turns on every zone's occlusion renderers so the whole house is visible to the cinema
        // camera; the same loop near the end turns them back off.
        for (int i = 0; i < GameDefs.zones.Length; i++)
        {
            foreach (Renderer r in zoneOcclusions[i].renderers)
            {
                r.enabled = true;
            }
        }
        foreach (GameObject blackBox in blackBoxes)
        {
            blackBox.SetActive(false);
        }
        foreach (GameObject ceiling in ceilings)
        {
            ceiling.SetActive(true);
        }

        // The cinema camera takes over here; mainCam stays inactive until the security-camera
        // shot.
        cinemaCam.gameObject.SetActive(true);
        mainCam.gameObject.SetActive(false);

        // The first narration toasts show without their background panel; the background is turned
        // back on when the zombie shot begins.
        toastBackground.enabled = false;
        // Each narration line passes interrupt=true, which restarts the pump so the new line
        // replaces the old one at once. A normal toast stays up for 3.5 + 0.8 = 4.3 s, which is
        // longer than the 4 s gap between lines.
        showToastMessage("The [ffd000]Outbreak[ffffff] has just begun...", null, true);
        yield return new WaitForSeconds(4f);
        showToastMessage("Fears of infection forced many to hide... ", null, true);
        yield return new WaitForSeconds(4f);
        showToastMessage("Others, vowed to defend humanity against the undead...", null, true);
        yield return new WaitForSeconds(4f);
        showToastMessage("These brave defenders were dubbed ... [ffd000]\"ReKillers\"", null, true);
        yield return new WaitForSeconds(5f);

        AudioController.PlayMusic("intro");
        AudioController.Play("crickets", 0.3f);
        // Every shot follows the same pattern: place the camera at a named point, fade the overlay
        // to clear over 1 s, drift for 4 s, wait 3 s, fade to opaque over 1 s, then wait 1 s. The
        // screen is therefore covered before the camera jumps to the next point.
        GameObject cinemaPoint = GameObject.Find("Nav_Cinematics/Cin_IntroFrontDoor");
        cinemaCam.transform.position = cinemaPoint.transform.position;
        cinemaCam.transform.rotation = cinemaPoint.transform.rotation;
        iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", 1f));
        iTween.MoveAdd(cinemaCam.gameObject, iTween.Hash("amount", new Vector3(0, 0, 2), "time", 4, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(3f);
        iTween.CameraFadeTo(iTween.Hash("amount", 1, "time", 1f));
        yield return new WaitForSeconds(1f);
        AudioController.Stop("crickets");

        cinemaPoint = GameObject.Find("Nav_Cinematics/Cin_BilliardWindow");
        cinemaCam.transform.position = cinemaPoint.transform.position;
        cinemaCam.transform.rotation = cinemaPoint.transform.rotation;
        iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", 1f));
        AudioController.Play("staticTV");
        iTween.MoveAdd(cinemaCam.gameObject, iTween.Hash("amount", new Vector3(0.5f, 0, 0), "time", 4, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(3f);
        iTween.CameraFadeTo(iTween.Hash("amount", 1, "time", 1f));
        AudioController.Stop("staticTV", 1f);
        yield return new WaitForSeconds(1f);

        cinemaPoint = GameObject.Find("Nav_Cinematics/Cin_LoungeWindow");
        cinemaCam.transform.position = cinemaPoint.transform.position;
        cinemaCam.transform.rotation = cinemaPoint.transform.rotation;
        iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", 1f));
        iTween.MoveAdd(cinemaCam.gameObject, iTween.Hash("amount", new Vector3(-0.5f, 0, 0), "time", 4, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(3f);
        iTween.CameraFadeTo(iTween.Hash("amount", 1, "time", 1f));
        yield return new WaitForSeconds(1f);

        cinemaPoint = GameObject.Find("Nav_Cinematics/Cin_DiningWindow");
        cinemaCam.transform.position = cinemaPoint.transform.position;
        cinemaCam.transform.rotation = cinemaPoint.transform.rotation;
        iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", 1f));
        iTween.MoveAdd(cinemaCam.gameObject, iTween.Hash("amount", new Vector3(0, 0.3f, 0), "time", 4, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(3f);
        iTween.CameraFadeTo(iTween.Hash("amount", 1, "time", 1f));
        yield return new WaitForSeconds(1f);


        cinemaPoint = GameObject.Find("Nav_Cinematics/Cin_Bedroom");
        cinemaCam.transform.position = cinemaPoint.transform.position;
        cinemaCam.transform.rotation = cinemaPoint.transform.rotation;
        iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", 1f));
        iTween.MoveAdd(cinemaCam.gameObject, iTween.Hash("amount", new Vector3(0, 0, 0.5f), "time", 4, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(3f);
        iTween.CameraFadeTo(iTween.Hash("amount", 1, "time", 1f));
        yield return new WaitForSeconds(1f);

        AudioController.Play("crickets", 0.3f);
        cinemaPoint = GameObject.Find("Nav_Cinematics/Cin_FrontPatio");
        cinemaCam.transform.position = cinemaPoint.transform.position;
        cinemaCam.transform.rotation = cinemaPoint.transform.rotation;
        iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", 1f));
        iTween.MoveAdd(cinemaCam.gameObject, iTween.Hash("amount", new Vector3(0, 0, -0.5f), "time", 4, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(3f);
        iTween.CameraFadeTo(iTween.Hash("amount", 1, "time", 1f));
        yield return new WaitForSeconds(1f);

        AudioController.Stop("crickets");
        cinemaPoint = GameObject.Find("Nav_Cinematics/Cin_Garage");
        cinemaCam.transform.position = cinemaPoint.transform.position;
        cinemaCam.transform.rotation = cinemaPoint.transform.rotation;
        iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", 1f));
        iTween.MoveAdd(cinemaCam.gameObject, iTween.Hash("amount", new Vector3(-0.5f, 0, 0), "time", 4, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(3f);
        iTween.CameraFadeTo(iTween.Hash("amount", 1, "time", 1f));
        yield return new WaitForSeconds(1f);

        frontDoorBlocker.gameObject.SetActive(true);
        introMine.gameObject.SetActive(true);
        // Places one spawner at each of the points Spawner_IntroCinema1 up to
        // Spawner_IntroCinemaN, where N is MAX_TRAPS_IN_PLAY, counting from 1.
        for (int i = 1; i <= MAX_TRAPS_IN_PLAY; i++)
        {
            GameObject refPoint = GameObject.Find("/Nav_Spawners/Spawner_IntroCinema" + i.ToString());
            Transform t = PoolManager.Pools["Pool_Standard"].Spawn(zombieSpawnerPrefab.transform, refPoint.transform.position, refPoint.transform.rotation);

            ZombieSpawner spawner = t.GetComponent<ZombieSpawner>();
            spawner.entranceName = "Entry1";
            // Range(0, 1) compared against 0.5 gives about an even split between the male and
            // female types.
            if (UnityEngine.Random.Range(0f, 1f) >= 0.5)
                spawner.type = GameDefs.ZombieType.MaleGeneric;
            else
                spawner.type = GameDefs.ZombieType.FemaleGeneric;
            // With no interval or delay and an amount of 1, each spawner releases a single zombie
            // as soon as startSpawning runs. Both tags are null, so no spawner waits on another.
            spawner.spawnInterval = 0f;
            spawner.spawnAmount = 1;
            spawner.spawnDelay = 0f;
            spawner.randomize = false;
            spawner.waitForSpawnerTag = null;
            spawner.spawnerTag = null;
            // The spawners are added to currentSpawners, presumably so the CleanUp call after the
            // explosion can remove them along with their zombies.
            currentSpawners.Add(spawner);
            spawner.startSpawning();
        }        
        

        AudioController.Play("crickets", 0.3f);
        cinemaPoint = GameObject.Find("Nav_Cinematics/Zombies1");
        cinemaCam.transform.position = cinemaPoint.transform.position;
        cinemaCam.transform.rotation = cinemaPoint.transform.rotation;
        iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", 1f));

        toastBackground.enabled = true;
        nightTitlePanel.displayTime = 3.5f;
        // The 19 s delay holds the night title back while the zombie shot, the security-camera
        // view and the roof fade play. The night number shown is zoneNum + 1, so zoneNum 0 appears
        // as "NIGHT 1".
        nightTitlePanel.delayTime = 19f;
        nightTitlePanel.nightLabel.text = "NIGHT " + (zoneNum+1).ToString() + "\n[ff0000]" + GameDefs.zoneDefs[zoneNum].zoneDesc;
        nightTitlePanel.gameObject.SetActive(true);

        AudioController.Play("zombieMoanIntro", 1f, 10f);

        // A 16 s world-space move, but the coroutine switches to the security view after 8 s while
        // this move keeps running in the background.
        iTween.MoveAdd(cinemaCam.gameObject, iTween.Hash("amount", new Vector3(0, 4, 15), "space", Space.World, "time", 16, "easetype", iTween.EaseType.easeInOutQuad));

        yield return new WaitForSeconds(8f);

        //show defender items and fade out roof
        cinemaPoint = GameObject.Find("Nav_Cinematics/CIN_SecurityCam");
        mainCam.transform.position = cinemaPoint.transform.position;
        mainCam.transform.rotation = cinemaPoint.transform.rotation;

        grayscaleEffect.enabled = true;
        noiseEffect.enabled = true;
        fisheyeEffect.enabled = true;
        // The cinema camera's Camera and AudioListener are turned off instead of its GameObject,
        // so its iTween move keeps going. This also leaves mainCam's listener as the only active
        // one while the security view is shown.
        cinemaCam.camera.enabled = false;
        cinemaCam.GetComponent<AudioListener>().enabled = false;
        mainCam.gameObject.SetActive(true);


        yield return new WaitForSeconds(8f);

        grayscaleEffect.enabled = false;
        noiseEffect.enabled = false;
        fisheyeEffect.enabled = false;
        mainCam.gameObject.SetActive(false);
        cinemaCam.gameObject.SetActive(true);
        cinemaCam.camera.enabled = true;
        cinemaCam.GetComponent<AudioListener>().enabled = true;
        yield return new WaitForSeconds(1f);

        // The roof takes 4 s to fade, the coroutine waits 6 s, and only then is the roof
        // deactivated.
        iTween.FadeTo(roofs[zoneNum], iTween.Hash("amount", 0, "time", 4));
        yield return new WaitForSeconds(6f);
        roofs[zoneNum].gameObject.SetActive(false);
        // Dips the camera by (0, -10, 3), and the move two seconds later adds (0, 10, -3), so the
        // net change is zero. The cinema camera ends where it started before its pose is copied to
        // mainCam.
        iTween.MoveAdd(cinemaCam.gameObject, iTween.Hash("amount", new Vector3(0, -10, 3), "space", Space.World, "time", 1, "easetype", iTween.EaseType.easeInOutQuad));
        yield return new WaitForSeconds(1f);
        foreach (GameObject blackBox in blackBoxes)
        {
            blackBox.SetActive(true);
        }
        foreach (GameObject ceiling in ceilings)
        {
            ceiling.SetActive(false);
        }

        AudioController.Play("mineArmed", 1f, 0.3f);
        introMineArmedEffectInstance = PoolManager.Pools["Pool_Standard"].SpawnEffect(introMineArmed.transform, new Vector3(introMine.transform.position.x, 0.2f, introMine.transform.position.z), introMine.transform.rotation);

        yield return new WaitForSeconds(1f);
        iTween.MoveAdd(cinemaCam.gameObject, iTween.Hash("amount", new Vector3(0, 10, -3), "space", Space.World, "time", 1, "easetype", iTween.EaseType.easeInOutQuad));
        yield return new WaitForSeconds(1f);

        // The armed-mine effect is despawned before the triggered effect is stored in the same
        // field, so only one pooled instance is held at a time.
        if (introMineArmedEffectInstance)
        {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(introMineArmedEffectInstance);
            introMineArmedEffectInstance = null;
        }

        introMineArmedEffectInstance = PoolManager.Pools["Pool_Standard"].SpawnEffect(introMineTriggered.transform, new Vector3(introMine.transform.position.x, 0.2f, introMine.transform.position.z), introMine.transform.rotation);
        AudioController.Play("mineTriggered");

        yield return new WaitForSeconds(1f);
        if (introMineArmedEffectInstance)
        {
            PoolManager.Pools["Pool_Standard"].DespawnEffect(introMineArmedEffectInstance);
            introMineArmedEffectInstance = null;
        }
        introMine.gameObject.SetActive(false);
        // Copying the cinema camera's pose makes the switch to mainCam seamless.
        mainCam.transform.position = cinemaCam.transform.position;
        mainCam.transform.rotation = cinemaCam.transform.rotation;
        cinemaCam.gameObject.SetActive(false);
        mainCam.gameObject.SetActive(true);

        // Picks the first entrance whose openAtZone and openAtWave are both 1. If none matches,
        // entranceInfo keeps whatever it held before.
        foreach (EntranceInfo info in entrances)
        {
            if (info.openAtZone == 1 && info.openAtWave == 1)
            {
                entranceInfo = info;
                break;
            }
        }
        AudioController.Stop("crickets");
        AudioController.PlayMusicPlaylist();


        Detonator explosion = (Detonator)Instantiate(entranceInfo.detonator, entranceInfo.brokenModel.transform.position, Quaternion.identity);
        // Six blood effects go at fixed offsets around the broken model, each 1 unit above its
        // position.
        PoolManager.Pools["Pool_Standard"].SpawnEffect(instance.gibBlood,
                              entranceInfo.brokenModel.transform.position + new Vector3(-1, 1f, -1),
                              instance.gibBlood.transform.rotation,
                              true);
        PoolManager.Pools["Pool_Standard"].SpawnEffect(instance.gibBlood,
                              entranceInfo.brokenModel.transform.position + new Vector3(0, 1f, 0),
                              instance.gibBlood.transform.rotation,
                              true);
        PoolManager.Pools["Pool_Standard"].SpawnEffect(instance.gibBlood,
                              entranceInfo.brokenModel.transform.position + new Vector3(1, 1f, -1),
                              instance.gibBlood.transform.rotation,
                              true);
        PoolManager.Pools["Pool_Standard"].SpawnEffect(instance.gibBlood,
                              entranceInfo.brokenModel.transform.position + new Vector3(1, 1f, -2),
                              instance.gibBlood.transform.rotation,
                              true);
        PoolManager.Pools["Pool_Standard"].SpawnEffect(instance.gibBlood,
                              entranceInfo.brokenModel.transform.position + new Vector3(-1, 1f, -2),
                              instance.gibBlood.transform.rotation,
                              true);
        PoolManager.Pools["Pool_Standard"].SpawnEffect(instance.gibBlood,
                              entranceInfo.brokenModel.transform.position + new Vector3(0, 1f, -3),
                              instance.gibBlood.transform.rotation,
                              true);
        explosion.transform.Translate(0f, 1.5f, 0f);
        AudioController.Play(entranceInfo.exposionSound, entranceInfo.gameObject.transform.position);
        explosion.Explode();
        // CleanUp runs in the same frame as the explosion, so the intro zombies are removed as the
        // door blows.
        CleanUp();
        frontDoorBlocker.gameObject.SetActive(false);
        iTween.ShakePosition(mainCam.gameObject, new Vector3(0.3f, 0f, 0.3f), 1f);
        entranceInfo.defaultModel.SetActive(false);
        entranceInfo.brokenModel.SetActive(true);

        yield return new WaitForSeconds(5f);

        showToastMessage("The house is [ffd000]rigged with explosives[ffffff] to stop zombie break-ins.");
        AudioController.Play("crescendo2");
        // The completion callback iTweenOnComplete is sent to this object; the coroutine does not
        // wait on it and uses fixed waits instead.
        iTween.MoveTo(Camera.main.gameObject, new Hashtable() { 
			{"position", GameObject.Find("Nav_Cinematics/Stairs").transform.position},
			{"time", 8f},
			{"easeType", iTween.EaseType.easeInOutQuad},
			{"oncomplete","iTweenOnComplete"},
			{"oncompletetarget", gameObject}
       });

        yield return new WaitForSeconds(5f);

        showToastMessage("You need to protect the [ffd000]survivors hiding downstairs![ffffff]");

        yield return new WaitForSeconds(5f);

        showToastMessage("Don't let zombies reach the survivors!");

        yield return new WaitForSeconds(2.5f);

        iTween.MoveTo(Camera.main.gameObject, new Hashtable() { 
            {"position", GameObject.Find("Nav_Cinematics/Tutorial").transform.position}, 
            {"time", 4f},
			{"easeType", iTween.EaseType.easeInOutQuad},
			{"oncomplete","iTweenOnComplete"},
			{"oncompletetarget", gameObject}});

        yield return new WaitForSeconds(4f);

        //disble all zone models
        for (int i = 0; i < GameDefs.zones.Length; i++)
        {
            foreach (Renderer r in zoneOcclusions[i].renderers)
            {
                r.enabled = false;
            }
        }
        tutorial.gameObject.SetActive(true);
        tutorial.startTutorial();

        // Setting the state to Idle makes NextState start the coroutine named "IdleState".
        state = GameManager.State.Idle;
        lockInput = false;

        NextState();
    }

    private IEnumerator GameOverState ()
	{
        // Captured before the save and clean-up steps that follow.
        waveNumOnDeath = waveNum;	// Save it off for display on results screen

        pickupUnusedTraps();
        saveCheckpoint(true);    // save the failed level

        // Analytics names count from 1, so zoneNum 0 with waveNum 2 sends "Lost:Zone1" and
        // "Lost:Zone1Wave3".
        GA.API.Design.NewEvent("Lost:Zone" + (zoneNum + 1).ToString());
        GA.API.Design.NewEvent("Lost:Zone" + (zoneNum + 1).ToString() + "Wave" + (waveNum + 1).ToString());
        lockInput = true;
		DeselectCurrentSelection();
		DropPlaceable(false);
		CleanUp();
		
        
        titleMessage.displayTitle(gameOverMessage, 0.7f, 0.7f, 4f, 0.6f, 1f,true, iTweenTitle.Style.RedFade);
        AudioController.StopMusic(1f);
		AudioController.PlayMusic("gameOverMusic");
		// The body runs once at most, because it always ends by setting the state to ReplayMenu.
		// If the state has already left GameOver before the loop starts, the body is skipped and
		// NextState runs for whatever state is current.
		while (state == GameManager.State.GameOver)
		{
			// zombies onscreen making noise
			yield return new WaitForSeconds( 1.5f );
			
			// The low-detail path sets a texture flag and pumps from 0 to 1; the other path turns
			// on the vignette component and pumps from 0 to 6. VignettingPump receives each
			// interpolated value, and the tween is named "vignette".
			if (lodVignette){
				enableVigTex = true;
			}
			else{
				vignette.enabled = true;
			}
				
			doFlash(1f, 0f, 0f, 0.5f, 1f);
			Camera.main.GetComponent<GameCamera>().clawOverlay.enabled = true;
			yield return new WaitForSeconds( 0.5f );
			
			if (lodVignette){
				iTween.ValueTo(gameObject, iTween.Hash("name","vignette", "from",0, "to",1, "time",3.5f, "onupdate","VignettingPump"));
			}
			else{
				iTween.ValueTo(gameObject, iTween.Hash("name","vignette", "from",0, "to",6, "time",3.5f, "onupdate","VignettingPump"));
			}
				
			yield return new WaitForSeconds( 5f );
			Camera.main.GetComponent<GameCamera>().clawOverlay.enabled = false;
			state = GameManager.State.ReplayMenu;
		}

		NextState();
	}
	
	/// <summary>
	/// Like GameOverState, but the break means the loop body runs at most once before the state
	/// becomes AwardMenu.
	/// </summary>
	IEnumerator ZoneWonState ()
	{
		lockInput = true;
		DeselectCurrentSelection();
		DropPlaceable(false);
		CleanUp();
		// Unlike the intro title, this does not add 1 to zoneNum.
		titleMessage.displayTitle("NIGHT " + zoneNum.ToString() + " SURVIVED!", 1.2f, 0.7f, 2f, 0.6f, 1f, true, iTweenTitle.Style.Normal);
		AudioController.StopMusic(2f);
		AudioController.Play("successMusic");
		while (state == GameManager.State.ZoneWon)
		{
			// zombies onscreen making noise
			yield return new WaitForSeconds( 1.5f );
			if (lodVignette){
				enableVigTex = true;
				iTween.ValueTo(gameObject, iTween.Hash("name","vignette", "from",0, "to",1, "time",3.5f, "onupdate","VignettingPump"));
			}else{
				vignette.enabled = true;
				iTween.ValueTo(gameObject, iTween.Hash("name","vignette", "from",0, "to",6, "time",3.5f, "onupdate","VignettingPump"));
			}
			yield return new WaitForSeconds( 5f );
			state = GameManager.State.AwardMenu;
			break;
		}
		
		NextState();
	}
	
	
	/// <summary>
	/// The method name is built from the state: State.GameOver starts "GameOverState". Every State
	/// value therefore needs a coroutine with exactly that name in this class, or StartCoroutine
	/// finds nothing to run. Listeners get _prevState on exit and _state on enter, before the new
	/// coroutine starts.
	/// </summary>
	private void NextState()
	{
		// inform that we're entering a state and leavin a state
		if (this.onStateExit != null)
			this.onStateExit(_prevState);
		
		if (this.onStateEnter != null)
			this.onStateEnter(_state);
		
		string methodName = state.ToString() + "State";
		StartCoroutine(methodName);
	}

	/// <summary>
	/// Checks the queue every 0.1 s and shows at most one toast at a time. A shown toast blocks the
	/// loop for 3.5 + 0.8 s, and the timer does not advance during that time.
	/// </summary>
	IEnumerator toastPump()
	{
		string lastMessage = null;
		float timeSinceLastMessage = 0;
		while (true) {
			yield return new WaitForSeconds (0.1f);
			timeSinceLastMessage += 0.1f;
			if (toastQ.Count > 0) {
				ToastMessage toast = toastQ.Dequeue ();
							
				// A toast with the same text as the last shown one is dropped unless more than 1 s
				// has passed. Example: a repeat queued while the previous toast is on screen is
				// dequeued about 0.1 s after it ends, with the timer at 0.1, so it is dropped.
				// Restarting the pump clears lastMessage.
				if (timeSinceLastMessage > 1.0f || toast.message != lastMessage){
					if (toast.soundName != null){
						AudioController.Play(toast.soundName);	
					}else
					{
						AudioController.Play("achieve");
					}
					timeSinceLastMessage = 0;
					lastMessage = toast.message;
					toastLabel.text = toast.message;
				
				
					// The printed size of the text is scaled by the label's x scale on both axes,
					// then padded by 60 wide and 30 high, so the background fits the text.
					Vector2 size = whiteArmy.CalculatePrintedSize (toast.message,true, UIFont.SymbolStyle.Colored);
					size.Scale (new Vector2 (toastLabel.gameObject.transform.localScale.x, toastLabel.gameObject.transform.localScale.x));
					toastBackground.gameObject.transform.localScale = new Vector3 (size.x + 60, size.y + 30, toastBackground.gameObject.transform.localScale.z);
					iTween.PunchScale (toastPanel.gameObject, new Vector3 (0.03f, 0.03f, 0), 0.8f);
					TweenAlpha.Begin (toastPanel.gameObject, 0.2f, 1.0f);
				
					if (toast.spriteName != null) {
						toastPic.spriteName = toast.spriteName;
						toastPic.gameObject.SetActive (true);
						toastPic.MakePixelPerfect ();
					} else {
						toastPic.gameObject.SetActive (false);
					}
				
					yield return new WaitForSeconds (3.5f);
					TweenAlpha.Begin (toastPanel.gameObject, 0.5f, 0.0f);
					yield return new WaitForSeconds (0.8f);
				}
			}
		}
	}
	private IEnumerator FadeOutOKPanel(){
		// Fades out over 0.3 s and deactivates the panel only after the same 0.3 s wait.
		TweenAlpha.Begin(okPanel.gameObject, 0.3f,0.0f);
		yield return new WaitForSeconds(0.3f);
		okPanel.gameObject.SetActive(false);
	}

	public void showMessageBox(string message,string soundName = "achieve"){
		AudioController.Play(soundName);	
		// Alpha is set to 0 before activation, so the fade-in always starts from transparent and
		// the panel does not flash at its last opacity.
		okPanel.alpha = 0;
		okMessage.text = message;
		okPanel.gameObject.SetActive(true);
		TweenAlpha.Begin(okPanel.gameObject, 0.3f, 1.0f);
	}
	
	public void showToastMessage(string message, string spriteName = null, bool interrupt = false, string soundName = null, float delay = 0)
	{
		// Stops the pump, even partway through a toast, empties the queue and starts a fresh pump.
		// Toasts still waiting in enqueueToastDelayed are not cancelled and join the new queue
		// when their delay ends.
		if (interrupt) {
			StopCoroutine ("toastPump");
			toastQ.Clear ();
			StartCoroutine ("toastPump");
		}
		
		ToastMessage toast = new ToastMessage ();
		toast.message = message;
		toast.spriteName = spriteName;
		toast.soundName = soundName;
		toast.delay = delay;
		// A positive delay holds the toast in its own coroutine and adds it to the queue later;
		// zero or a negative delay queues it at once.
		if (delay > 0) {
			StartCoroutine (enqueueToastDelayed(toast));
		} else {
			toastQ.Enqueue (toast);
		}
	}
	private IEnumerator enqueueToastDelayed(ToastMessage toast){
		yield return new WaitForSeconds(toast.delay);
		toastQ.Enqueue (toast);
	}
	
	#region Helper Functions
	private void waveWon ()
	{
		if ( onWaveWon != null ) this.onWaveWon();
        GA.API.Design.NewEvent("Won:Zone" + (zoneNum+1).ToString() + "Wave" + (waveNum+1).ToString());
        // Achievements get the wave index from before the increment.
        AppManager.instance.achievements.reportWaveWon( waveNum );
		
		waveNum += 1;
		if (!inBonusWave) {
			syncUI (false, 0.6f);
		}
		
		// save the checkpoint, inctr waveNum (current wave doesn't count)
		if (!tutorial.gameObject.activeSelf && waveNum < GameDefs.zones[zoneNum].waves.Length) {
			saveCheckpoint(false);
		}
	}

	private void zoneWon()
	{
		GA.API.Design.NewEvent("Won:Zone" + (zoneNum + 1).ToString());
		// The panel gets the stored high score read before it is updated below, so it shows the
		// previous best next to this night's score.
		NGUI_ZoneCompletePanel.GetComponent<ZoneWonPanel>().setData(	zoneNum,
		                                                            	scoreThisZone,
		                                                            	zombiesKilledThisZone,
		                                                            	numZombiesBreachedThisZone,
		                                                            	defendersLostThisZone,
		                                                            	currentMoney,
		                                                            	PlayerPrefsX.GetInt ("NightHighScore" + zoneNum.ToString (), 0));
		scoreTablePanel.GetComponent<ScoreTablePanel> ().zoneNum = zoneNum;
		NGUI_GemBonusPanel.GetComponent<GemBonusPanel>().setData(zoneNum, currentMoney);
		// The stored score is replaced only when it is strictly higher. The perfect banner and the
		// shield are written only in that case.
		if (scoreThisZone > PlayerPrefsX.GetInt ("NightHighScore" + zoneNum.ToString (), 0)) {
			PlayerPrefsX.SetInt ("NightHighScore" + zoneNum.ToString (), scoreThisZone);
			PlayerPrefsX.SetBool ("NightPerfectBanner" + zoneNum.ToString (), (numZombiesBreachedThisZone == 0));
			// Tiers are checked from highest to lowest. Example: with thresholds of 5000, 3000 and
			// 1500, a score of 3200 stores shield 2 and reports Gold. Any score below the silver
			// threshold stores 0 and reports Bronze.
			if (scoreThisZone >= AppManager.instance.achievements.scoreDefs [zoneNum].platScore) {
				PlayerPrefsX.SetInt ("NightHighShield" + zoneNum.ToString (), 3);
				GA.API.Design.NewEvent("BadgeAwarded:Zone" + (zoneNum + 1).ToString() + ":Platinum");
			} else if (scoreThisZone >= AppManager.instance.achievements.scoreDefs [zoneNum].goldScore) {
				PlayerPrefsX.SetInt ("NightHighShield" + zoneNum.ToString (), 2);
				GA.API.Design.NewEvent("BadgeAwarded:Zone" + (zoneNum + 1).ToString() + ":Gold");
			} else if (scoreThisZone >= AppManager.instance.achievements.scoreDefs [zoneNum].silverScore) {
				PlayerPrefsX.SetInt ("NightHighShield" + zoneNum.ToString (), 1);
				GA.API.Design.NewEvent("BadgeAwarded:Zone" + (zoneNum + 1).ToString() + ":Silver");
			}else {
				PlayerPrefsX.SetInt ("NightHighShield" + zoneNum.ToString (), 0);
				GA.API.Design.NewEvent("BadgeAwarded:Zone" + (zoneNum + 1).ToString() + ":Bronze");
			}		
			PlayerPrefsX.Save ();
		}
		// The per-zone counters are reset only after the panels and saved scores have used them.
		waveNum = 0;
		numZombiesBreachedThisZone = 0;
		defendersLostThisZone = 0;
		zombiesKilledThisZone = 0;
		defendersSoldThisZone = 0;
		moneyEarnedThisZone = 0;
		scoreThisZone = 0;
		
		AppManager.instance.achievements.reportZoneWon( zoneNum );

		// skip awards stuff on endless mode.
		if (AppManager.instance.startGameType == AppManager.StartGameType.StandardGame) {
			awardState = AwardState.ZoneComplete;
			
			lastAwardScreen = -1;
			currentAwardScreen = 0;		
			awardScreenQueue.Clear ();
			
			// The award screens are taken from the zone just finished, before zoneNum is
			// incremented.
			foreach (GameDefs.AwardScreen s in GameDefs.zoneAwards[zoneNum].awards) {
				awardScreenQueue.Add (s);
			}
			
			zoneNum++;
			// After the last zone, zoneNum equals the zone count, so the layer masks are not
			// updated.
			if (zoneNum < GameDefs.zoneDefs.Length) {
				UpdateLayerMasks (zoneNum);
			}
			
			trapChargeButtons [0].reset ();
			trapChargeButtons [1].reset ();
			trapChargeButtons [2].reset ();
			powerChargeButtons [0].reset ();
			powerChargeButtons [1].reset ();
			powerChargeButtons [2].reset ();
			pickupUnusedTraps ();
			Reset ();
			// Saves the new zone's start and then loads it back, so play resumes from that fresh
			// checkpoint.
			saveCheckpoint (true);
			loadCheckpoint ();
		} else {
			// endless mode
			zoneNum++;
			pickupUnusedTraps ();
		}
	}	
	#endregion
	#endregion
}
