/*
 * Builds mainScene in code. Build creates the MenuManager at the root and hangs every other object
 * under its transform or under one of its panels. Panel, Buttons, Slider and Night are small
 * helpers that create objects through SceneBuilder's Add and Button and wire them to the menu. All
 * the explicit assignments come before Fill(menu), and Finish is the last call Build makes.
 */
using UnityEngine;
using static ReKillers.Host.SceneBuilder;
using Command = MenuManager.MenuCommandEnum;

namespace ReKillers.Host
{
	// mainScene: the MenuManager with blank objects for its references, its panels (inactive until a state shows them), a button
	// named after each command a panel offers, and one button a night on the night select list.
	public static class MainScene
	{
		public static void Build()
		{
			MenuManager menu = Add<MenuManager>("MenuManager");
			Transform root = menu.transform;
			// GUIPanel and StartPanel start active and the other four top-level panels start
			// inactive; each of them gets a UIAnchor through Panel.
			menu.GUIPanel = Panel("GUIPanel", root, true);
			menu.StartPanel = Panel("StartPanel", root, true);
			menu.MainPanel = Panel("MainPanel", root, false);
			menu.OptionsPanel = Panel("OptionsPanel", root, false);
			menu.StorePanel = Panel("StorePanel", root, false);
			menu.NightSelectPanel = Panel("NightSelectPanel", root, false);
			// The confirm, ok and score table panels are made with Add directly, so unlike the
			// panels above they get no UIAnchor.
			menu.confirmPanel = Add<UIPanel>("confirmPanel", root, false);
			menu.okPanel = Add<UIPanel>("okPanel", root, false);
			menu.scoreTablePanel = Add<UIPanel>("scoreTablePanel", root, false);
			Fill(menu.scoreTablePanel.gameObject.AddComponent<ScoreTablePanel>());

			// The start button is not built through Buttons because the menu keeps its GameObject
			// in a field; it is switched off right after its command is set.
			menu.startButton = Button<MenuCommand>("startButton", menu.StartPanel.transform).gameObject;
			menu.startButton.GetComponent<MenuCommand>().command = Command.StartMenu;
			menu.startButton.SetActive(false);
			// Each command's enum name becomes a button's object name, so MainPanel gets nine
			// buttons here and OptionsPanel four below.
			Buttons(menu.MainPanel, Command.ContinueGame, Command.NewGame, Command.NightSelectMenu, Command.Options, Command.Store,
				Command.Training, Command.GameCenterLeaderboard, Command.GameCenterAcheivements, Command.SecretButton);
			Buttons(menu.OptionsPanel, Command.Back, Command.GooglePlaySignOut, Command.GetSupport, Command.RestorePurchases);
			Buttons(menu.StorePanel, Command.Back, Command.SwitchToGemsPanel, Command.SwitchToElitesPanel, Command.SwitchToBoostersPanel,
				Command.SwitchToItemsPanel, Command.GetFreeGems);
			Buttons(menu.NightSelectPanel, Command.Back, Command.Store);
			Buttons(menu.okPanel, Command.OKPressed);
			Buttons(menu.scoreTablePanel, Command.CloseScoreTable);
			// The confirm and cancel buttons are MenuCommand buttons whose command is left at its
			// default here.
			menu.confirmButton = Button<MenuCommand>("confirmButton", menu.confirmPanel.transform).GetComponent<UIButton>();
			menu.cancelButton = Button<MenuCommand>("cancelButton", menu.confirmPanel.transform).GetComponent<UIButton>();
			menu.confirmButtonText = Add<UILabel>("confirmButtonText", menu.confirmButton.transform);
			menu.cancelButtonText = Add<UILabel>("cancelButtonText", menu.cancelButton.transform);
			menu.confirmationMessage = Add<UILabel>("confirmationMessage", menu.confirmPanel.transform);
			menu.okMessage = Add<UILabel>("okMessage", menu.okPanel.transform);

			// storePanelGems is the only sub-store panel left active, and it is also the menu's
			// current subStorePanel; the other three start inactive.
			menu.subStorePanel = menu.storePanelGems = Add<UIPanel>("storePanelGems", menu.StorePanel.transform);
			menu.storePanelElites = Add<UIPanel>("storePanelElites", menu.StorePanel.transform, false);
			menu.storePanelBoosters = Add<UIPanel>("storePanelBoosters", menu.StorePanel.transform, false);
			menu.storePanelItems = Add<UIPanel>("storePanelItems", menu.StorePanel.transform, false);
			StoreItems(menu.storePanelGems, menu.storePanelElites, menu.storePanelBoosters, menu.storePanelItems);
			menu.subNightSelectPanel = Add<UIPanel>("subNightSelectPanel", menu.NightSelectPanel.transform, false);
			menu.subNightSelectPanel.gameObject.AddComponent<NightSelectCenter>();
			// Eleven nights, indexes 0 to 10, whose buttons are named Night1 to Night11.
			for (int night = 0; night < 11; night++)
			{
				Night(menu.subNightSelectPanel.transform, night);
			}

			// Each slider sends its change events to the MenuManager's own GameObject under the
			// named function.
			menu.musicSlider = Slider("musicSlider", menu.OptionsPanel.transform, menu.gameObject, "OnMusicVolumeChange");
			menu.sfxSlider = Slider("sfxSlider", menu.OptionsPanel.transform, menu.gameObject, "OnSoundEffectsVolumeChange");
			menu.fire = Blank("fire", root);
			menu.fire.AddComponent<ParticleEmitter>();
			menu.fire.AddComponent<ParticleRenderer>();
			Fill(menu);
			Finish();
		}

		static UIPanel Panel(string name, Transform parent, bool active)
		{
			UIPanel panel = Add<UIPanel>(name, parent, active);
			panel.gameObject.AddComponent<UIAnchor>();
			return panel;
		}

		/// <summary>
		/// Command.ToString() gives the object name, so Command.Back makes a button named "Back".
		/// </summary>
		static void Buttons(UIPanel panel, params Command[] commands)
		{
			foreach (Command command in commands)
			{
				Button<MenuCommand>(command.ToString(), panel.transform).command = command;
			}
		}

		static UISlider Slider(string name, Transform parent, GameObject receiver, string functionName)
		{
			UISlider slider = Add<UISlider>(name, parent);
			slider.eventReceiver = receiver;
			slider.functionName = functionName;
			return slider;
		}

		// Night n's button ("Night<n>") with its lock, its lock label ("NightLock<n>"), high score label, shield name and score table
		// button ("ScoreTable<n>").
		static void Night(Transform list, int night)
		{
			// Buttons are 300 units apart along x, so night index 3 (Night4) sits at x = 900.
			MenuCommand button = Button<MenuCommand>("Night" + (night + 1), list);
			button.gameObject.AddComponent<NightSelectButtonLock>().nightIndex = night;
			button.transform.localPosition = new Vector3(300f * night, 0f, 0f);
			Transform t = button.transform;
			NightSelectLock nightLock = Add<UILabel>("NightLock" + (night + 1), t).gameObject.AddComponent<NightSelectLock>();
			nightLock.nightIndex = night;
			nightLock.lockedText = "LOCKED";
			nightLock.currentText = "CURRENT";
			nightLock.unlockedText = "SURVIVED";
			Add<UILabel>("NightScore" + (night + 1), t).gameObject.AddComponent<NightSelectScore>().nightIndex = night;
			Add<UILabel>("NightShield" + (night + 1), t).gameObject.AddComponent<NightSelectShieldName>().nightIndex = night;
			MenuCommand scoreTable = Button<MenuCommand>("ScoreTable" + (night + 1), t);
			scoreTable.command = Command.OpenScoreTable;
			// param carries the zero-based night index, so ScoreTable1 opens the table with param
			// 0.
			scoreTable.param = night;
			scoreTable.gameObject.AddComponent<NightSelectInfoButtonLock>().nightIndex = night;
		}
	}
}
