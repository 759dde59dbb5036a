using UnityEngine;
using static ReKillers.Host.SceneBuilder;

namespace ReKillers.Host
{
	// trainingScene: the main camera with TrainingCamera and blank objects for its references, its panels under the UI camera, a
	// button named after each TrainingCamera method it calls (NGUI's UIButtonMessage), the nine ReKillers at their locators, and the
	// Training pool with the effects a training step spawns.
	public static class TrainingScene
	{
		// Plain values: each ReKiller (its select method's name, its saved training keys' kill id), the key of its elite, the night
		// its button unlocks on, and the damage and fire interval of its top level (Batter's and Handgun's as in navMeshScene).
		static readonly (string name, string elite, int night, float damage, float interval)[] rekillers = {
			("Batter", GameDefs.DATA_OwnsEliteMelee, 1, 100f, 1f),
			("Handgun", GameDefs.DATA_OwnsEliteHandgun, 1, 40f, 0.5f),
			("Crossbow", GameDefs.DATA_OwnsEliteCrossbow, 2, 60f, 1.5f),
			("Shotgun", GameDefs.DATA_OwnsEliteShotgun, 3, 80f, 1.2f),
			("Flamethrower", GameDefs.DATA_OwnsEliteFlamethrower, 4, 20f, 0.2f),
			("Rifle", GameDefs.DATA_OwnsEliteRifle, 5, 120f, 2f),
			("ShockRifle", GameDefs.DATA_OwnsEliteShockRifle, 6, 90f, 1.5f),
			("GrenadeLauncher", GameDefs.DATA_OwnsEliteGrenadeLauncher, 7, 150f, 2.5f),
			("MachineGun", GameDefs.DATA_OwnsEliteMachineGun, 8, 30f, 0.1f) };

		public static void Build()
		{
			SpawnPool pool = PoolManager.Pools.Create("Training");
			foreach (string effect in new[] { "trainDamageEffect", "trainArmorEffect", "trainRageEffect" })
			{
				pool.Add(Blank(effect, pool.transform).transform);
			}
			Camera camera = Add<Camera>("MainCamera");
			camera.tag = "MainCamera";
			TrainingCamera training = camera.gameObject.AddComponent<TrainingCamera>();
			training.inGameCamera = Add<UICamera>("inGameCamera");
			Transform ui = training.inGameCamera.transform;
			training.defPanel = Add<UIPanel>("defPanel", ui);
			training.defPanel.gameObject.AddComponent<UIGrid>();
			training.welcomePanel = Add<UIPanel>("welcomePanel", ui);
			training.damagePanel = Add<UIPanel>("damagePanel", ui);
			training.armorPanel = Add<UIPanel>("armorPanel", ui);
			training.ragePanel = Add<UIPanel>("ragePanel", ui);
			training.trainDamageButton = Method(training, "trainDamage", training.damagePanel.transform);
			training.trainArmorButton = Method(training, "trainArmor", training.armorPanel.transform);
			training.trainRageButton = Method(training, "trainRage", training.ragePanel.transform);
			training.damageSegLabels = new UILabel[6];
			for (int i = 0; i < 6; i++)
			{
				training.damageSegLabels[i] = Add<UILabel>("damageSeg" + (i + 1), training.damagePanel.transform);
			}
			Method(training, "exitTraining", ui);
			Method(training, "exitToGemStore", ui);
			ReKillers(training);
			Fill(training);
			Finish();
		}

		// Each ReKiller's button on defPanel, its training prices (plain: rising ReKiller by ReKiller), the prefab whose levels the
		// screen reads (the first level's kill id, the top level's damage), and the model shown at its locator.
		static void ReKillers(TrainingCamera training)
		{
			int count = rekillers.Length;
			training.defButtons = new UIButton[count];
			training.defButtonBackgrounds = new UISprite[count];
			training.trainingDefs = new TrainingCamera.TrainingDef[count];
			for (int i = 0; i < count; i++)
			{
				var r = rekillers[i];
				UIButton button = Method(training, "select" + r.name, training.defPanel.transform);
				training.defButtons[i] = button;
				training.defButtonBackgrounds[i] = button.gameObject.AddComponent<UISprite>();
				ZoneWaveUnlock unlock = button.gameObject.AddComponent<ZoneWaveUnlock>();
				unlock.zoneNum = r.night;
				unlock.waveNum = 1;
				button.gameObject.AddComponent<TrainingButtonBackground>().eliteID = r.elite;
				button.gameObject.AddComponent<DefButtonBackgroundTraining>().eliteID = r.elite;

				SimpleDefender prefab = Blank("Defender_" + r.name, training.transform, false).AddComponent<SimpleDefender>();
				prefab.eliteID = r.elite;
				prefab.levels = new SimpleDefender.DefenderLevel[4];
				for (int level = 0; level < 4; level++)
				{
					prefab.levels[level] = new SimpleDefender.DefenderLevel { achKillID = r.name, damageAmount = r.damage, damageInterval = r.interval };
				}
				Transform locator = Blank("Locator_" + r.name).transform;
				GameObject model = Blank(r.name, locator);
				model.AddComponent<Animation>();
				training.trainingDefs[i] = new TrainingCamera.TrainingDef {
					rekillerName = r.name, prefab = prefab, locatorNode = locator, defender = model.transform,
					damageCost = 10 + 5 * i, armorCost = 8 + 4 * i, rageCost = 6 + 3 * i };
			}
		}

		// A button that calls a TrainingCamera method when clicked, named after it.
		static UIButton Method(TrainingCamera training, string method, Transform parent)
		{
			UIButtonMessage message = Button<UIButtonMessage>(method, parent);
			message.target = training.gameObject;
			message.functionName = method;
			return message.GetComponent<UIButton>();
		}
	}
}
