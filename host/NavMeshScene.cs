/*
 * Builds navMeshScene in code. Build creates the Pool_Standard spawn pool first, then the house,
 * the GameManager and, under its transform, the cameras, panels, HUD and tutorial, and last the
 * ReKiller, trap and zombie prefabs that go into the pool. Helpers set GameManager fields either
 * directly or by name through reflection, so each name in those string arrays must match a public
 * GameManager field exactly. Fill(gm) runs after the hand-built parts and before the steps that
 * read fields Build never sets itself. A closing pass over GameManager's fields pools each
 * Transform field and gives each widget or button a ZoneWaveUnlock.
 */
using System.Reflection;
using UnityEngine;
using static ReKillers.Host.SceneBuilder;
using Command = GameManager.GameCommandEnum;

namespace ReKillers.Host
{
	// navMeshScene: the house and what the code finds by path, the cameras, GameManager with blank objects for its references,
	// its panels (inactive until a state shows them), a button named after each command a panel offers, and Pool_Standard with
	// the prefabs a night spawns, in the fewest plain values.
	public static class NavMeshScene
	{
		/// <summary>
		/// Layer index given to the night-1 floor in House; the ground plane takes its layer by
		/// name instead.
		/// </summary>
		const int FloorLayer = 15;

		public static void Build()
		{
			// The pool comes first because Defender, Zombie, Traps.Build and the closing field
			// pass all add prefabs to it.
			SpawnPool pool = PoolManager.Pools.Create("Pool_Standard");
			MinimapZone minimap = House();
			GameManager gm = Add<GameManager>("GameManager");
			gm.minimapZones = new[] { minimap };
			// House must already have built Nav_Entrances for this Find to succeed; the true
			// argument makes inactive EntranceInfo children count as well.
			gm.entrances = GameObject.Find("Nav_Entrances").GetComponentsInChildren<EntranceInfo>(true);
			Transform root = gm.transform;
			// Cameras has to run before Panels, because EndOfNightPanels parents its panels to
			// gm.NGUI_AwardMenuCamera, which Cameras sets.
			Cameras(gm);
			Panels(gm, root);
			Hud(gm, root);
			TutorialObjects(gm, root);
			gm.titleMessage = Add<iTweenTitle>("titleMessage", root);
			Fill(gm.titleMessage);
			// One empty occlusion list and one blank roof per entry of GameDefs.zones, so both
			// arrays have exactly that length and no null entries.
			gm.zoneOcclusions = new GameManager.OcclusionList[GameDefs.zones.Length];
			gm.roofs = new GameObject[GameDefs.zones.Length];
			for (int i = 0; i < GameDefs.zones.Length; i++)
			{
				gm.zoneOcclusions[i] = new GameManager.OcclusionList { renderers = new Renderer[0] };
				gm.roofs[i] = Blank("Roof" + i, root);
			}
			// A GameObject field, so the closing field pass does not pool it; it is added to the
			// pool by hand at the end.
			gm.zombieSpawnerPrefab = Blank("ZombieSpawner", root);
			gm.zombieSpawnerPrefab.AddComponent<ZombieSpawner>();
			// Starts inactive, with a mesh filter and a renderer that has a fresh material.
			gm.rangeMesh = Blank("rangeMesh", root, false);
			gm.rangeMesh.AddComponent<MeshFilter>();
			gm.rangeMesh.AddComponent<MeshRenderer>().sharedMaterial = new Material();
			Add<HealthBarManager>("HealthBarManager");
			gm.skipCinemaButton = CommandButton(Command.SkipCinema, root);
			gm.skipCinemaButton.gameObject.SetActive(false);
			// Off but for the cinema, which blocks the front door with it (SimpleSeeker.SearchingForEntranceState).
			gm.frontDoorBlocker = Blank("frontDoorBlocker", root, false);
			// The intro mine, off until the cinema shows it, in front of the front door.
			gm.introMine = Blank("introMine", root, false);
			// z = -12 puts the mine between Entry1 at z = -10 and the Cin_IntroFrontDoor shot at z
			// = -16.
			gm.introMine.transform.position = new Vector3(0f, 0f, -12f);
			// Runs after the hand-built parts above and before anything below that reads fields
			// Build does not assign.
			Fill(gm);
			// Fill gives the selection a blank too; it is the night's state, empty at the start.
			UnityEngine.Object.Destroy(gm.selectedPlaceable.gameObject);
			// Destroy only takes effect at the end of the frame, so the field is cleared here at
			// once.
			gm.selectedPlaceable = null;
			// Each printer logs its label's text whenever it changes to a non-empty value,
			// prefixed "toast" or "title"; titleMessage.label comes from the earlier
			// Fill(gm.titleMessage).
			Printer(gm.toastLabel, "toast");
			Printer(gm.titleMessage.label, "title");
			// Defenders needs gm.defPanel and gm.shieldPanel from Hud and takes
			// gm.bloodSplatEffect, which Build never sets itself, so it runs after Fill(gm).
			Defenders(gm, pool);
			Traps.Build(gm, pool);
			// The enum names give the prefab names, here Zombie_MaleGeneric and
			// Zombie_FemaleGeneric.
			Zombie(GameDefs.ZombieType.MaleGeneric, gm, pool);
			Zombie(GameDefs.ZombieType.FemaleGeneric, gm, pool);
			// The chained assignment starts both the money and score labels at "0".
			gm.moneyLabel.text = gm.scoreLabel.text = "0";
			gm.lightPulseEffect.gameObject.AddComponent<Light>();
			gm.lightPulseEffect.gameObject.AddComponent<LightPulse>();
			gm.gib.gameObject.AddComponent<Rigidbody>();
			// Walks every public field of GameManager. A Transform field's value goes into the
			// pool. A UIWidget or UIButton value gets a ZoneWaveUnlock unless it already has one,
			// so the ones UpgradePanel set up with tutorialStates or zoneNum are kept. A null
			// value matches neither test.
			foreach (FieldInfo field in typeof(GameManager).GetFields())
			{
				object value = field.GetValue(gm);
				if (field.FieldType == typeof(Transform))
				{
					pool.Add((Transform)value);
				}
				// The HUD's widgets say when they unlock.
				if ((value is UIWidget || value is UIButton) && !((Component)value).GetComponent<ZoneWaveUnlock>())
				{
					((Component)value).gameObject.AddComponent<ZoneWaveUnlock>();
				}
			}
			// Added by hand because the field pass only pools fields typed Transform.
			pool.Add(gm.zombieSpawnerPrefab.transform);
			// Finish is the last call of Build.
			Finish();
		}

		// The house: zones, spawners, entrances, cinematic points, the closet, the ground and a floor for night 1 with its minimap zone.
		static MinimapZone House()
		{
			// The one minimap zone: every entrance below points at it, and Build stores it in
			// gm.minimapZones.
			MinimapZone minimap = Add<MinimapZone>("Minimap0");
			minimap.gameObject.AddComponent<UISprite>();
			Transform zones = Blank("Nav_Zones").transform;
			// One blank under Nav_Zones per zone def, named after its zoneName.
			foreach (GameDefs.ZoneDef zone in GameDefs.zoneDefs)
			{
				Blank(zone.zoneName, zones);
			}
			Transform spawners = Blank("Nav_Spawners").transform;
			foreach (string name in new[] { "Front", "Tutorial", "IntroCinema1", "IntroCinema2", "IntroCinema3" })
			{
				// All five spawners stand at the same point, z = -30, twenty units out from the
				// entrances at z = -10.
				Blank("Spawner_" + name, spawners).transform.position = new Vector3(0f, 0f, -30f);
			}
			Transform entrances = Blank("Nav_Entrances").transform;
			// Each night opens one entrance at its first wave: Entry1, the front door the intro cinema breaks, at night 1,
			// SouthBedroom1 at night 2, and so on.
			for (int night = 1; night <= GameDefs.zoneDefs.Length; night++)
			{
				// Night 1 gives "Entrance_Entry1", night 2 "Entrance_SouthBedroom1" and night 3
				// "Entrance_Night3", and so on up to GameDefs.zoneDefs.Length.
				string name = night == 1 ? "Entry1" : night == 2 ? "SouthBedroom1" : "Night" + night;
				EntranceInfo entrance = Add<EntranceInfo>("Entrance_" + name, entrances);
				// openAtZone takes the one-based night number, and every entrance opens at wave 1
				// of its night.
				entrance.openAtZone = night;
				entrance.openAtWave = 1;
				entrance.transform.position = new Vector3(0f, 0f, -10f);
				entrance.minimapZone = minimap;
				// The interior point sits at z = -6, four units in from the entrance at z = -10,
				// and the stair target sits further in at z = 2.
				entrance.interior = Blank("interior", entrance.transform);
				entrance.interior.transform.position = new Vector3(0f, 0f, -6f);
				entrance.stairTargets = new[] { Blank("stairs", entrance.transform) };
				entrance.stairTargets[0].transform.position = new Vector3(0f, 0f, 2f);
				// Fill runs after the entrance's own fields are set.
				Fill(entrance);
			}
			// The cinema's shots around the house and the views over it, at plain points (the scene's own are lost).
			Transform cinematics = Blank("Nav_Cinematics").transform;
			// A blank at its default place, since no point is given for it.
			Blank("BonusWave", cinematics);
			foreach ((string name, Vector3 at) in new[] { ("Cin_IntroFrontDoor", new Vector3(0f, 2f, -16f)),
				("Cin_BilliardWindow", new Vector3(-8f, 2f, -12f)), ("Cin_LoungeWindow", new Vector3(8f, 2f, -12f)),
				("Cin_DiningWindow", new Vector3(-12f, 2f, 0f)), ("Cin_Bedroom", new Vector3(12f, 2f, 0f)),
				("Cin_FrontPatio", new Vector3(0f, 2f, -20f)), ("Cin_Garage", new Vector3(-16f, 2f, -8f)),
				("Zombies1", new Vector3(0f, 2f, -28f)), ("CIN_SecurityCam", new Vector3(0f, 8f, -12f)),
				("Stairs", new Vector3(0f, 14f, 2f)), ("Tutorial", new Vector3(0f, 20f, -4f)) })
			{
				Blank(name, cinematics).transform.position = at;
			}
			// The closet target sits at z = 8, across the floor from the entrances.
			Blank("ClosetTarget").transform.position = new Vector3(0f, 0f, 8f);
			GameObject ground = Blank("GroundPlane");
			ground.layer = LayerMask.NameToLayer("GroundPlane");
			// The ground's collider is 200 by 200 units, ten times the side of the 20 by 20 floor
			// below it.
			ground.AddComponent<BoxCollider>().size = new Vector3(200f, 0.1f, 200f);
			GameObject floor = Blank("Floor");
			floor.layer = FloorLayer;
			// The floor sits half a unit down, on FloorLayer.
			floor.transform.position = new Vector3(0f, -0.5f, 0f);
			floor.AddComponent<BoxCollider>().size = new Vector3(20f, 0.1f, 20f);
			return minimap;
		}

		// The tutorial: its instructions and arrow, its skip button, the floor points where it asks for the first ReKiller, the
		// second and the third, the trigger on the tutorial wave's way from Spawner_Tutorial to the front door, and one step for
		// each name Tutorial.syncStep asks for. The steps' texts and layout are scene data, lost: these texts are plain ones.
		static void TutorialObjects(GameManager gm, Transform root)
		{
			// The tutorial starts inactive and is stored in gm.tutorial by the same chained
			// assignment.
			Tutorial tutorial = gm.tutorial = Add<Tutorial>("Tutorial", root, false);
			tutorial.instructionsBackground = Add<UISprite>("instructionsBackground", root, false);
			tutorial.instructionsBackground.gameObject.AddComponent<UIAnchor>();
			tutorial.instructions = Add<UILabel>("instructions", root, false);
			tutorial.arrow = Add<UISprite>("arrow", root, false);
			tutorial.arrow.gameObject.AddComponent<UIAnchor>();
			tutorial.arrow.gameObject.AddComponent<SwayForever>();
			tutorial.skipButton = CommandButton(Command.SkipTutorial, root);
			tutorial.skipButton.gameObject.SetActive(false);
			tutorial.placementObject = Blank("placementObject", root, false);
			// The three marked spots, (1, -5), (-2, -4) and (1, -1) in x and z, all lie on the 20
			// by 20 floor.
			tutorial.placementObject.transform.position = new Vector3(1f, 0f, -5f);
			tutorial.placementObject2 = Blank("placementObject2", root, false);
			tutorial.placementObject2.transform.position = new Vector3(-2f, 0f, -4f);
			tutorial.placementObject3 = Blank("placementObject3", root, false);
			tutorial.placementObject3.transform.position = new Vector3(1f, 0f, -1f);
			tutorial.pauseTrigger = Add<WavePauser>("pauseTrigger", tutorial.transform);
			// At z = -20 the trigger sits halfway between the spawners at z = -30 and the
			// entrances at z = -10.
			tutorial.pauseTrigger.transform.position = new Vector3(0f, 0f, -20f);
			BoxCollider trigger = tutorial.pauseTrigger.gameObject.AddComponent<BoxCollider>();
			trigger.isTrigger = true;
			// The trigger box is 10 wide, 2 high and 1 deep, and isTrigger lets zombies walk
			// through it instead of being stopped.
			trigger.size = new Vector3(10f, 2f, 1f);
			tutorial.tutorialSteps = tutorial.gameObject.AddComponent<TutorialSteps>();
			var texts = new[] {
				("Place First Defender", "Drag a Batter to the marked spot."),
				("Zombie Coins", "Killing zombies earns coins. Tap to go on."),
				("Defender Limit", "Only so many ReKillers fit in the house. Tap to go on."),
				("Score", "Kills and coins make your score. Tap to go on."),
				("Wave Label", "This is the wave you are on. Tap to go on."),
				("Zombie Gems", "Zombie Gems buy training and items. Tap to go on."),
				("Map", "The map shows where zombies come in. Tap to go on."),
				("Breach Label", "This many breaches lose the night. Tap to go on."),
				("First Wave", "Here comes a zombie!"),
				("Select Batter", "Tap your Batter."),
				("Upgrade Batter", "Tap Upgrade."),
				("Second Wave", "More zombies!"),
				("Place Second Defender", "Drag a Handgun to the marked spot."),
				("Third Wave", "Hold them off!"),
				("Reveal Entrance", "Zombies have found another way in."),
				("Batter Selection 2", "Tap your Batter."),
				("Batter Sell", "Tap Sell."),
				("Batter 2 Drop", "Drag a Batter to the marked spot."),
				("Fourth Wave", "Hold them off!") };
			// Order is kept: pair i becomes steps[i], with Item1 as stepName and Item2 as
			// stepText, and every step has indicatorOn set.
			tutorial.tutorialSteps.steps = new TutorialSteps.TutorialStepInfo[texts.Length];
			for (int i = 0; i < texts.Length; i++)
			{
				tutorial.tutorialSteps.steps[i] = new TutorialSteps.TutorialStepInfo { stepName = texts[i].Item1, stepText = texts[i].Item2, indicatorOn = true };
			}
			// Fill runs after all the tutorial's own fields are set.
			Fill(tutorial);
		}

		static void Cameras(GameManager gm)
		{
			// The main camera is tagged MainCamera and carries GameCamera, the image effects and
			// the AudioListener.
			gm.mainCam = Add<Camera>("MainCamera");
			GameObject main = gm.mainCam.gameObject;
			main.tag = "MainCamera";
			main.AddComponent<GameCamera>();
			main.AddComponent<Vignetting>();
			main.AddComponent<GrayscaleEffect>();
			main.AddComponent<TwirlEffect>();
			main.AddComponent<NoiseEffect>();
			main.AddComponent<Fisheye>();
			main.AddComponent<AudioListener>();
			// Fill runs on GameCamera only once all the components are on the object.
			Fill(main.GetComponent<GameCamera>());
			// The cinema's camera stands in for the main one while the main one is off, so it is Camera.main too.
			gm.cinemaCam = Add<Camera>("cinemaCam", null, false);
			gm.cinemaCam.gameObject.tag = "MainCamera";
			gm.cinemaCam.gameObject.AddComponent<AudioListener>();
			// The three NGUI cameras are set by field name, each inactive and placed under
			// GameManager.
			foreach (string name in new[] { "NGUI_AwardMenuCamera", "NGUI_BonusWaveCamera", "NGUI_PauseMenuCamera" })
			{
				typeof(GameManager).GetField(name).SetValue(gm, Add<Camera>(name, gm.transform, false));
			}
		}

		static void Panels(GameManager gm, Transform root)
		{
			gm.confirmPanel = Add<UIPanel>("confirmPanel", root, false);
			gm.confirmButton = Button<GameCommand>("confirmButton", gm.confirmPanel.transform).GetComponent<UIButton>();
			gm.cancelButton = Button<GameCommand>("cancelButton", gm.confirmPanel.transform).GetComponent<UIButton>();
			gm.confirmButtonText = Add<UILabel>("confirmButtonText", gm.confirmButton.transform);
			gm.cancelButtonText = Add<UILabel>("cancelButtonText", gm.cancelButton.transform);
			gm.confirmationMessage = Add<UILabel>("confirmationMessage", gm.confirmPanel.transform);
			gm.okPanel = Add<UIPanel>("okPanel", root, false);
			gm.okMessage = Add<UILabel>("okMessage", gm.okPanel.transform);
			Buttons(gm.okPanel, Command.OKPressed);
			gm.NGUI_PausePanel = Add<UIPanel>("NGUI_PausePanel", root, false);
			gm.pauseQuitLabel = Add<UILabel>("pauseQuitLabel", gm.NGUI_PausePanel.transform);
			Buttons(gm.NGUI_PausePanel, Command.ResumeGame, Command.RestartGame, Command.ExitGame, Command.Store);
			gm.NGUI_StorePanel = Add<UIPanel>("NGUI_StorePanel", root, false);
			gm.NGUI_StorePanel.gameObject.AddComponent<UIAnchor>();
			Buttons(gm.NGUI_StorePanel, Command.CloseStore, Command.SwitchToGemsPanel, Command.SwitchToElitesPanel,
				Command.SwitchToBoostersPanel, Command.SwitchToItemsPanel);
			// As in the menu, the gems sub-panel is the one left active and is also the current
			// NGUI_SubStorePanel.
			gm.NGUI_SubStorePanel = gm.storePanelGems = Add<UIPanel>("storePanelGems", gm.NGUI_StorePanel.transform);
			gm.storePanelElites = Add<UIPanel>("storePanelElites", gm.NGUI_StorePanel.transform, false);
			gm.storePanelBoosters = Add<UIPanel>("storePanelBoosters", gm.NGUI_StorePanel.transform, false);
			gm.storePanelItems = Add<UIPanel>("storePanelItems", gm.NGUI_StorePanel.transform, false);
			StoreItems(gm.storePanelGems, gm.storePanelElites, gm.storePanelBoosters, gm.storePanelItems);
			gm.scoreTablePanel = Add<UIPanel>("scoreTablePanel", root, false);
			// The score table is filled before Buttons adds its close button under it.
			Fill(gm.scoreTablePanel.gameObject.AddComponent<ScoreTablePanel>());
			Buttons(gm.scoreTablePanel, Command.CloseScoreTable);
			// EndOfNightPanels reads gm.NGUI_AwardMenuCamera, which Cameras has already set.
			EndOfNightPanels(gm, root);
			UpgradePanel(gm, root);
			// Three more inactive panels, each set by field name.
			foreach (string name in new[] { "NGUI_ZoneContinuePanel", "NGUI_WaveSaverPanel", "signPanel" })
			{
				typeof(GameManager).GetField(name).SetValue(gm, Add<UIPanel>(name, root, false));
			}
			gm.nightTitlePanel = Add<NightTitlePanel>("nightTitlePanel", root, false);
			// mainPanel and nightLabel are set before Fill(gm.nightTitlePanel).
			gm.nightTitlePanel.mainPanel = Add<UIPanel>("mainPanel", gm.nightTitlePanel.transform);
			gm.nightTitlePanel.nightLabel = Add<UILabel>("nightLabel", gm.nightTitlePanel.mainPanel.transform);
			Fill(gm.nightTitlePanel);
			gm.flashSprite = Add<UISprite>("flashSprite", root, false);
		}

		// The HUD: its panels with their grids, the call wave, pause and speed buttons, and the ReKiller, trap and power buttons
		// (each with its cooldown's ChargeIcon over it).
		static void Hud(GameManager gm, Transform root)
		{
			// Each HUD panel is active, carries a UIGrid, and is set by field name.
			foreach (string name in new[] { "defPanel", "shieldPanel", "trapPanel", "trapLabelPanel", "trapChargePanel", "powerPanel",
				"powerLabelPanel", "powerChargePanel" })
			{
				UIPanel panel = Add<UIPanel>(name, root);
				panel.gameObject.AddComponent<UIGrid>();
				typeof(GameManager).GetField(name).SetValue(gm, panel);
			}
			gm.callWaveButton = CommandButton(Command.CallWave, root);
			gm.pauseButton = CommandButton(Command.EnterPauseMenu, root);
			gm.speedButton = CommandButton(Command.ToggleSpeed, root);
			gm.speedButton.gameObject.AddComponent<UISprite>();
			// Three slots each for traps and powers. Index i names Trap<i+1> and Power<i+1>, so i
			// = 0 gives Trap1 with TrapCharge1 under it and TrapCount1 in trapLabelPanel.
			gm.trapButtons = new PlaceableButton[3];
			gm.powerButtons = new PlaceableButton[3];
			gm.trapChargeButtons = new ChargeIcon[3];
			gm.powerChargeButtons = new ChargeIcon[3];
			gm.trapLabels = new UILabel[3];
			gm.powerLabels = new UILabel[3];
			for (int i = 0; i < 3; i++)
			{
				gm.trapButtons[i] = Button<PlaceableButton>("Trap" + (i + 1), gm.trapPanel.transform);
				gm.powerButtons[i] = Button<PlaceableButton>("Power" + (i + 1), gm.powerPanel.transform);
				// Each charge icon is a child of its button, so it sits over that button.
				gm.trapChargeButtons[i] = Charge("TrapCharge" + (i + 1), gm.trapButtons[i].transform);
				gm.powerChargeButtons[i] = Charge("PowerCharge" + (i + 1), gm.powerButtons[i].transform);
				gm.trapLabels[i] = Add<UILabel>("TrapCount" + (i + 1), gm.trapLabelPanel.transform);
				gm.powerLabels[i] = Add<UILabel>("PowerCount" + (i + 1), gm.powerLabelPanel.transform);
			}
			gm.shieldSprite = Add<UISprite>("shieldSprite", root);
			// PunchForever is added but starts disabled.
			gm.shieldSprite.gameObject.AddComponent<PunchForever>().enabled = false;
			gm.mobStopperLabel = Add<UILabel>("mobStopperLabel", root, false);
			// The mob stopper label starts inactive and carries a UIFollowTarget.
			gm.mobStopperLabel.gameObject.AddComponent<UIFollowTarget>();
		}

		// Two kinds of ReKiller, each with a button on the HUD: cost, upgrade cost, damage, interval, range of level 0; levels 1 to 3
		// hit harder and further, and level 4 is the rage the code switches to (SimpleDefender.StartSpecialAttack).
		static void Defenders(GameManager gm, SpawnPool pool)
		{
			// The arguments are cost, upgrade cost, damage, interval and range: the batter is 100,
			// 75, 25, 1 and 3, and the handgun is 150, 100, 10, 0.5 and 6.
			SimpleDefender batter = Defender("Defender_Batter", 100, 75, 25f, 1f, 3f, gm, pool);
			batter.eliteID = GameDefs.DATA_OwnsEliteMelee;
			SimpleDefender handgun = Defender("Defender_Handgun", 150, 100, 10f, 0.5f, 6f, gm, pool);
			handgun.eliteID = GameDefs.DATA_OwnsEliteHandgun;
			// Index 0 is the batter and index 1 is the handgun; the tutorial states and shield
			// sprites below rely on this order.
			gm.defButtons = new PlaceableButton[] { DefenderButton("Batter", batter, gm), DefenderButton("Handgun", handgun, gm) };
			// In the tutorial a button is pressable only at the steps that ask for its ReKiller.
			gm.defButtons[0].GetComponent<ZoneWaveUnlock>().tutorialStates = new[] { Tutorial.State.WaitingForIconTouch,
				Tutorial.State.WaitingForDefenderDrop, Tutorial.State.WaitingForDefenderDropBatter2 };
			gm.defButtons[1].GetComponent<ZoneWaveUnlock>().tutorialStates = new[] { Tutorial.State.WaitingForIconTouchHandGun,
				Tutorial.State.WaitingForDefenderDropHandGun };
			// One shield sprite per ReKiller button, in the same order as defButtons.
			gm.defShieldSprites = new UISprite[] { Add<UISprite>("BatterShield", gm.shieldPanel.transform), Add<UISprite>("HandgunShield", gm.shieldPanel.transform) };
		}

		static SimpleDefender Defender(string name, int cost, int upgradeCost, float damage, float interval, float range, GameManager gm, SpawnPool pool)
		{
			GameObject go = Blank(name, gm.transform);
			go.AddComponent<Animation>();
			go.AddComponent<HealthBar>();
			SimpleDefender defender = go.AddComponent<SimpleDefender>();
			defender.aimY = go.GetComponent<SmoothLookAtConstraint>();
			defender.costBase = cost;
			defender.costUpgrade = upgradeCost;
			// Both ReKillers use a 30-second rage charge time.
			defender.rageChargeTime = 30f;
			defender.hitParticleEffect = gm.bloodSplatEffect;
			// Levels 0 to 4.
			defender.levels = new SimpleDefender.DefenderLevel[5];
			for (int level = 0; level < 5; level++)
			{
				var l = new SimpleDefender.DefenderLevel();
				l.levelName = "Level " + (level + 1);
				// achKillID is the name without "Defender_", so "Defender_Batter" gives "Batter".
				l.achKillID = name.Substring("Defender_".Length);
				// Damage grows with the level number and range grows by one per level, so the
				// batter at index 2 deals 25 × 3 = 75 at range 5.
				l.damageAmount = damage * (level + 1);
				l.damageInterval = interval;
				l.damageRange = range + level;
				l.animAttackNames = new[] { "Attack" };
				l.animIdleName = "Idle";
				l.muzzleFlashTransforms = new Transform[0];
				l.visibleTransforms = new Transform[0];
				// The sale price is half of the base cost plus one upgrade per level, using
				// integer division: the batter at index 1 sells for (100 + 75) / 2 = 87.
				l.salePrice = (cost + upgradeCost * level) / 2;
				defender.levels[level] = l;
			}
			pool.Add(go.transform);
			return defender;
		}

		static PlaceableButton DefenderButton(string name, SimpleDefender prefab, GameManager gm)
		{
			// ZoneWaveUnlock is added here because Defenders reads it straight back to set
			// tutorialStates.
			PlaceableButton button = Button<PlaceableButton>(name, gm.defPanel.transform);
			button.placeablePrefab = prefab;
			button.gameObject.AddComponent<ZoneWaveUnlock>();
			return button;
		}

		// A zombie of one type, found by the spawners as "Zombie_<type>": health, damage and speed.
		static void Zombie(GameDefs.ZombieType type, GameManager gm, SpawnPool pool)
		{
			GameObject go = Blank("Zombie_" + type, gm.transform);
			// Each zombie prefab is tagged "zombie".
			go.tag = "zombie";
			go.AddComponent<Animation>();
			go.AddComponent<HealthBar>();
			SimpleSeeker zombie = go.AddComponent<SimpleSeeker>();
			zombie.agent = go.GetComponent<NavMeshAgent>();
			zombie.hitParticleEffect = gm.bloodSplatEffect;
			// Each zombie is worth 100 points and 10 coins.
			zombie.killScore = 100;
			zombie.killPrice = 10;
			var level = new SimpleSeeker.SeekerLevel();
			level.type = type;
			level.healthAmount = 100f;
			level.damageAmount = 10f;
			level.damageInterval = 1f;
			level.animAttackNames = new[] { "Attack" };
			level.animDeathNames = new[] { "Death" };
			level.animMoveNames = new[] { "Walk" };
			level.soundAttackNames = new[] { "zombieAttack" };
			level.visibleTransforms = new Transform[0];
			level.agentSpeed = 2f;
			// One level only, with 100 health, 10 damage a second and an agent speed of 2.
			zombie.levels = new[] { level };
			pool.Add(go.transform);
		}

		// The end of a night: its summary, the gem bonus, the award screens, the night lost and the game won.
		static void EndOfNightPanels(GameManager gm, Transform root)
		{
			// The zone complete, gem bonus and award panels go under the award camera; the lost
			// and won panels go under root.
			Transform awardCamera = gm.NGUI_AwardMenuCamera.transform;
			gm.NGUI_ZoneCompletePanel = Add<UIPanel>("NGUI_ZoneCompletePanel", awardCamera, false);
			ZoneWonPanel zoneWon = gm.NGUI_ZoneCompletePanel.gameObject.AddComponent<ZoneWonPanel>();
			zoneWon.continueButton = CommandButton(Command.EnterGemBonusScreen, zoneWon.transform);
			Fill(zoneWon);

			gm.NGUI_GemBonusPanel = Add<UIPanel>("NGUI_GemBonusPanel", awardCamera, false);
			GemBonusPanel gemBonus = gm.NGUI_GemBonusPanel.gameObject.AddComponent<GemBonusPanel>();
			gemBonus.continueButton = CommandButton(Command.EnterAwardScreen, gemBonus.transform);
			gemBonus.replayButton = CommandButton(Command.RestartReplay, gemBonus.transform);
			// One row a step of the bonus table (GemBonusPanel's eight coin values).
			gemBonus.coinLabels = new UILabel[8];
			gemBonus.gemLabels = new UILabel[8];
			gemBonus.coinSprites = new UISprite[8];
			gemBonus.gemSprites = new UISprite[8];
			// The four arrays share index i, so row i is coinLabel<i>, gemLabel<i>, coinSprite<i>
			// and gemSprite<i>.
			for (int i = 0; i < 8; i++)
			{
				gemBonus.coinLabels[i] = Add<UILabel>("coinLabel" + i, gemBonus.transform);
				gemBonus.gemLabels[i] = Add<UILabel>("gemLabel" + i, gemBonus.transform);
				gemBonus.coinSprites[i] = Add<UISprite>("coinSprite" + i, gemBonus.transform);
				gemBonus.gemSprites[i] = Add<UISprite>("gemSprite" + i, gemBonus.transform);
			}
			Fill(gemBonus);

			gm.NGUI_AwardPanel = Add<UIPanel>("NGUI_AwardPanel", awardCamera, false);
			gm.NGUI_AwardPanel.gameObject.AddComponent<UIAnchor>();
			Transform award = gm.NGUI_AwardPanel.transform;
			// The next-award button is not kept in any field.
			CommandButton(Command.NextAwardScreen, award);
			gm.unlockContainer = Blank("unlockContainer", award);
			gm.unlockContainer2 = Blank("unlockContainer2", award);
			// Four labels set by field name under unlockContainer, and two more under
			// unlockContainer2 below.
			foreach (string name in new[] { "awardTitleLabel", "awardDescLabel", "awardPrice", "awardStats" })
			{
				typeof(GameManager).GetField(name).SetValue(gm, Add<UILabel>(name, gm.unlockContainer.transform));
			}
			foreach (string name in new[] { "awardTitleLabel2", "awardDescLabel2" })
			{
				typeof(GameManager).GetField(name).SetValue(gm, Add<UILabel>(name, gm.unlockContainer2.transform));
			}
			// awardSprite goes into the first container, while awardSprite2 and awardSprite3 go
			// into the second.
			gm.awardSprite = Add<UISprite>("awardSprite", gm.unlockContainer.transform);
			gm.awardSprite2 = Add<UISprite>("awardSprite2", gm.unlockContainer2.transform);
			gm.awardSprite3 = Add<UISprite>("awardSprite3", gm.unlockContainer2.transform);

			gm.NGUI_ZoneLostPanel = Add<UIPanel>("NGUI_ZoneLostPanel", root, false);
			ZoneLostPanel zoneLost = gm.NGUI_ZoneLostPanel.gameObject.AddComponent<ZoneLostPanel>();
			zoneLost.moreButton = CommandButton(Command.OpenStoreFromTip, zoneLost.transform);
			zoneLost.background = Add<UISprite>("background", zoneLost.transform);
			zoneLost.background.gameObject.AddComponent<UIAnchor>();
			Fill(zoneLost);
			// The restart and exit buttons are added after Fill(zoneLost) and are not stored.
			CommandButton(Command.RestartGameNoConfirm, zoneLost.transform);
			CommandButton(Command.ExitGameNoConfirm, zoneLost.transform);

			gm.gameWonPanel = Add<GameWonPanel>("gameWonPanel", root, false);
			// Finishing the game exits without asking to confirm.
			gm.gameWonPanel.finishButton = CommandButton(Command.ExitGameNoConfirm, gm.gameWonPanel.transform);
			Fill(gm.gameWonPanel);
			// The heading glints once the nights are counted (GameWonPanel.finish enables it).
			gm.gameWonPanel.totalScoreLabelHeading.gameObject.AddComponent<SparkleText>().enabled = false;
		}

		// The panel over a selected ReKiller: upgrade, sell, help and the booster ring, with their labels.
		static void UpgradePanel(GameManager gm, Transform root)
		{
			// The upgrade panel starts inactive; all its controls are children of it.
			gm.NGUI_UpgradePanel = Add<UIPanel>("NGUI_UpgradePanel", root, false);
			Transform panel = gm.NGUI_UpgradePanel.transform;
			gm.upgradeButton = CommandButton(Command.UpgradeDefender, panel);
			gm.sellButton = CommandButton(Command.RelieveDefender, panel);
			// In the tutorial upgrading and selling are pressable only at the steps that ask for them.
			gm.upgradeButton.gameObject.AddComponent<ZoneWaveUnlock>().tutorialStates = new[] { Tutorial.State.WaitingForBatterUpgrade };
			gm.sellButton.gameObject.AddComponent<ZoneWaveUnlock>().tutorialStates = new[] { Tutorial.State.WaitingForBatterSell };
			gm.boosterButton = CommandButton(Command.ToggleBoosterRing, panel);
			// Boosters aren't available until night 2 (MenuManager).
			gm.boosterButton.gameObject.AddComponent<ZoneWaveUnlock>().zoneNum = 2;
			// The help button is not stored.
			CommandButton(Command.DefenderHelp, panel);
			// Nine labels and then seven sprites, each set by field name on the panel.
			foreach (string name in new[] { "costToUpgradeLabel", "costToSellLabel", "statsLabel", "statsValueLabel", "boosterLabel",
				"helpSellLabel", "helpUpgradeLabel", "helpBoosterLabel", "rageLabel" })
			{
				typeof(GameManager).GetField(name).SetValue(gm, Add<UILabel>(name, panel));
			}
			foreach (string name in new[] { "statsBackground", "lockSprite", "boosterSprite", "sellButtonBackground", "upgradeButtonBackground",
				"boosterTutorialArrow", "rageFillShield" })
			{
				typeof(GameManager).GetField(name).SetValue(gm, Add<UISprite>(name, panel));
			}
			// Both tweens start disabled.
			gm.rageLabel.gameObject.AddComponent<TweenAlpha>().enabled = false;
			gm.rageFillShield.gameObject.AddComponent<TweenAlpha>().enabled = false;
			// The off button's boosterType is left at its default.
			gm.boosterButtonNone = Button<BoosterButton>("BoosterOff", panel).GetComponent<UIButton>();
			// boosterButtons[i] holds ring[i]'s button, so index 2 is "BoosterRage".
			GameDefs.BoosterType[] ring = { GameDefs.BoosterType.Armor, GameDefs.BoosterType.Health, GameDefs.BoosterType.Rage,
				GameDefs.BoosterType.Money, GameDefs.BoosterType.Points, GameDefs.BoosterType.Damage };
			gm.boosterButtons = new UIButton[ring.Length];
			for (int i = 0; i < ring.Length; i++)
			{
				BoosterButton button = Button<BoosterButton>("Booster" + ring[i], panel);
				button.boosterType = ring[i];
				gm.boosterButtons[i] = button.GetComponent<UIButton>();
			}
		}

		static UIButton CommandButton(Command command, Transform parent)
		{
			// The command's enum name becomes the object name, and the button's UIButton is
			// returned.
			GameCommand button = Button<GameCommand>(command.ToString(), parent);
			button.command = command;
			return button.GetComponent<UIButton>();
		}

		static void Printer(UILabel label, string prefix)
		{
			// The printer sits on the label's own GameObject.
			LabelPrinter printer = label.gameObject.AddComponent<LabelPrinter>();
			printer.label = label;
			printer.prefix = prefix;
		}

		static ChargeIcon Charge(string name, Transform parent)
		{
			ChargeIcon icon = Add<ChargeIcon>(name, parent);
			// The collider is added before Fill runs on the icon.
			icon.gameObject.AddComponent<BoxCollider>();
			Fill(icon);
			return icon;
		}

		static void Buttons(UIPanel panel, params Command[] commands)
		{
			foreach (Command command in commands)
			{
				// As in MainScene, but with GameCommand buttons.
				Button<GameCommand>(command.ToString(), panel.transform).command = command;
			}
		}
	}
}
