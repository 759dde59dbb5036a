/*
 * Walks a fresh profile through the intro cinema and the first-night tutorial. StartFresh boots to
 * the night and keeps its game manager, SkipCinema reveals and taps the skip button, and WaitFor
 * polls one second at a time up to 90 times. The tutorial property reads game.tutorial on each
 * use, so it follows whichever manager StartFresh last stored. The tests check the camera's shots
 * and toasts, each tutorial state in order, the placement rules, and when the skip and the mine
 * award apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Step = Tutorial.State;

namespace ReKillers.Tests
{
	// The first night of a fresh profile: the intro cinema, then the tutorial, with their skips.
	public class TutorialTests : HostTest
	{
		/// <summary>
		/// The toast logged when the tutorial ends and the Walker Mine is given.
		/// </summary>
		const string Award = "toast: You earned a [ffd000]Walker Mine[ffffff] for completing the tutorial!";

		GameManager game;

		Tutorial tutorial
		{
			get { return game.tutorial; }
		}

		// On a fresh profile the title's start button goes straight to the first night.
		void StartFresh()
		{
			Host.Host.Boot();
			Run("wait 6", "tap startButton", "wait 6");
			Assert.Equal("navMeshScene", Application.loadedLevelName);
			game = GameManager.instance;
		}

		void SkipCinema()
		{
			// The first touch is what reveals the skip button.
			Run("wait 2", "touch 0 0", "wait 1", "tap SkipCinema", "wait 3");
		}

		void WaitFor(Func<bool> done)
		{
			for (int i = 0; i < 90 && !done(); i++)
			{
				Run("wait 1");
			}
			Assert.True(done());
		}

		[Fact]
		public void TheIntroCinemaPlaysItsToastsAndShotsInOrderThenStartsTheTutorial()
		{
			string[] order = { "Cin_IntroFrontDoor", "Cin_BilliardWindow", "Cin_LoungeWindow", "Cin_DiningWindow", "Cin_Bedroom",
				"Cin_FrontPatio", "Cin_Garage", "Zombies1", "CIN_SecurityCam", "Stairs", "Tutorial" };
			StartFresh();
			Transform[] points = order.Select(name => GameObject.Find("Nav_Cinematics/" + name).transform).ToArray();
			var shots = new List<string>();
			int beatingTheDoor = 0;
			// Samples every 0.5 s, up to 300 times, until the tutorial object becomes active.
			for (int i = 0; i < 300 && !tutorial.gameObject.activeSelf; i++)
			{
				Run("wait 0.5");
				// The camera is at a shot when it sits within 0.5 of that cinematic point; a shot
				// seen on consecutive samples is recorded once.
				Transform shot = points.FirstOrDefault(p => Vector3.Distance(p.position, Camera.main.transform.position) < 0.5f);
				if (shot != null && (shots.Count == 0 || shots.Last() != shot.name))
				{
					shots.Add(shot.name);
				}
				// Keeps the largest number of zombies seen beating the door at one time.
				beatingTheDoor = Math.Max(beatingTheDoor, game.currentZombies.Count(z => z.state == SimpleSeeker.State.IntroBeatDoor));
			}
			Assert.Equal(order, shots);
			string[] toasts = { "Outbreak", "Fears of infection", "Others, vowed", "dubbed", "rigged with explosives", "survivors hiding",
				"Don't let zombies" };
			// Each toast's first log line must exist, and those lines must appear in ascending
			// order.
			int[] at = toasts.Select(t => log.FindIndex(l => l.StartsWith("toast: ") && l.Contains(t))).ToArray();
			Assert.DoesNotContain(-1, at);
			Assert.Equal(at.OrderBy(i => i), at);
			// The zombie of each of the three intro spawners beats the front door until the mine goes off.
			Assert.Equal(3, beatingTheDoor);

			Assert.Empty(game.currentZombies);
			Assert.True(GameObject.Find("Nav_Entrances/Entrance_Entry1").GetComponent<EntranceInfo>().brokenModel.activeSelf);
			Assert.Same(game.mainCam, Camera.main);
			Assert.Equal(0, game.zoneNum);
			Assert.Equal(Step.WaitingForIconTouch, tutorial.state);
			Assert.False(Active("SkipCinema"));
		}

		[Fact]
		public void ATouchShowsTheSkipButtonAndSkippingEndsWhereTheCinemaEnds()
		{
			StartFresh();
			Run("wait 2");
			Assert.False(Active("SkipCinema"));
			Run("touch 0 0", "wait 1");
			Assert.True(Active("SkipCinema"));
			Run("tap SkipCinema", "wait 3");
			Assert.False(Active("SkipCinema"));
			Assert.Same(game.mainCam, Camera.main);
			// Skipping leaves the camera at the Tutorial point, where the full cinema ends.
			Assert.True(Vector3.Distance(GameObject.Find("Nav_Cinematics/Tutorial").transform.position, Camera.main.transform.position) < 0.01f);
			Assert.True(GameObject.Find("Nav_Entrances/Entrance_Entry1").GetComponent<EntranceInfo>().brokenModel.activeSelf);
			Assert.Equal(Step.WaitingForIconTouch, tutorial.state);
			Assert.Equal("Drag a Batter to the marked spot.", tutorial.instructions.text);
			Assert.True(Active("placementObject"));
		}

		[Fact]
		public void FollowingEachStepWalksTheTutorialToItsEndAndItsAwardFinishesIt()
		{
			StartFresh();
			SkipCinema();
			int start = game.currentMoney;
			int pauses = 0;
			tutorial.pauseTrigger.onWavePaused += () => pauses++;
			Run("drag Batter 1 -5", "wait 2");
			Assert.Equal(Step.WaitingForZombieCoins, tutorial.state);
			// Placing the Batter on the marked spot costs 100 and moves the tutorial on to the
			// coin step.
			Assert.Equal(start - 100, game.currentMoney);
			Assert.False(Active("placementObject"));
			foreach (Step next in new[] { Step.WaitingForDefenderLimit, Step.WaitingForScore, Step.WaitingForWaveLabel,
				Step.WaitingForZombieGems, Step.WaitingForMap, Step.WaitingForBreachLabel, Step.WaitingForFirstWaveCompletion })
			{
				// Each touch at 8, 8 advances the tutorial by exactly one state, through the seven
				// listed.
				Run("touch 8 8", "wait 1");
				Assert.Equal(next, tutorial.state);
			}
			WaitFor(() => tutorial.state == Step.WaitingForBatterSelection);
			Assert.Equal(1, game.waveNum);
			Run("touch 1 -5", "wait 1");
			Assert.Equal(Step.WaitingForBatterUpgrade, tutorial.state);
			Run("tap UpgradeDefender", "wait 1");
			Assert.Equal(Step.WaitingForSecondWaveCompletion, tutorial.state);
			Assert.Equal(1, game.currentDefenders[0].level);
			WaitFor(() => tutorial.state == Step.WaitingForIconTouchHandGun);
			Run("wait 3");
			Assert.Equal("Drag a Handgun to the marked spot.", tutorial.instructions.text);
			Run("drag Handgun -2 -4", "wait 1");
			Assert.Equal(Step.WaitingForThirdWaveCompletion, tutorial.state);
			Assert.Equal(2, game.currentDefenders.Count);
			WaitFor(() => !tutorial.gameObject.activeSelf);
			Assert.Equal(3, game.waveNum);
			// The pause trigger fired three times over the three waves.
			Assert.Equal(3, pauses);

			WaitFor(() => Logged(Award));
			Assert.Equal(1, PlayerPrefsX.GetInt("NumProximityMines"));
			Assert.Equal(1, PlayerPrefsX.GetInt("TutorialMaxAwards"));
			Assert.True(PlayerPrefsX.GetBool("Z1TutorialFinished"));

			// After a reset, the finished flag sends the start button to the main menu.
			Engine.Reset();
			Host.Host.Boot();
			Run("wait 6", "tap startButton", "wait 6");
			Assert.Equal("mainScene", Application.loadedLevelName);
			Assert.True(Active("MainPanel"));
		}

		[Fact]
		public void AReKillerDroppedAwayFromTheMarkedSpotIsTakenBackAndOnlyTheAskedButtonPresses()
		{
			StartFresh();
			SkipCinema();
			int start = game.currentMoney;
			// Only the Batter is asked for, so the Handgun button does not press. A Batter dropped
			// away from the marked spot is taken back at no cost.
			Run("drag Handgun -2 -4", "wait 1");
			Assert.Contains("nothing to press: Handgun", log);
			Run("drag Batter 5 5", "wait 1");
			Assert.Empty(game.currentDefenders);
			Assert.Equal(start, game.currentMoney);
			Assert.Equal(Step.WaitingForIconTouch, tutorial.state);
		}

		[Fact]
		public void SkipAsksWhileTheAwardIsAvailableCancelResumesAndConfirmFinishesTheTutorialAndRestartsTheNight()
		{
			StartFresh();
			SkipCinema();
			Run("wait 2", "tap SkipTutorial", "wait 1");
			Assert.True(Active("confirmPanel"));
			Assert.StartsWith("If you complete the short gameplay tutorial", game.confirmationMessage.text);
			// While the confirm panel asks, the game is paused with timeScale 0; cancel restores 1
			// and fades the panel out.
			Assert.Equal(0f, Time.timeScale);
			Run("tap cancelButton", "wait 1");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0f, game.confirmPanel.alpha);
			Assert.Equal(Step.WaitingForIconTouch, tutorial.state);

			Run("tap SkipTutorial", "wait 1", "tap confirmButton", "wait 1");
			Assert.False(tutorial.gameObject.activeSelf);
			Assert.True(PlayerPrefsX.GetBool("Z1TutorialFinished"));
			Run("wait 12");
			Assert.Equal(0, game.waveNum);
			Assert.True(Active("CallWave"));
			// Confirming finishes the tutorial without the mine award and restarts the night at
			// wave 0.
			Assert.Equal(0, PlayerPrefsX.GetInt("NumProximityMines"));
		}

		[Fact]
		public void OnceTheAwardIsUsedUpSkipDoesNotAskAndTheEndGivesNoMine()
		{
			// With TutorialMaxAwards at 3, the award counts as used up: skip ends the tutorial at
			// once, and endTutorial gives no mine.
			PlayerPrefsX.SetInt("TutorialMaxAwards", 3);
			StartFresh();
			SkipCinema();
			Run("wait 2", "tap SkipTutorial", "wait 1");
			Assert.False(tutorial.gameObject.activeSelf);
			Assert.True(PlayerPrefsX.GetBool("Z1TutorialFinished"));

			Engine.Reset();
			// The finished flag is cleared so that the second fresh start plays the tutorial
			// again.
			PlayerPrefsX.SetBool("Z1TutorialFinished", false);
			StartFresh();
			SkipCinema();
			tutorial.endTutorial();
			Run("wait 12");
			Assert.False(Logged(Award));
			Assert.Equal(0, PlayerPrefsX.GetInt("NumProximityMines"));
			Assert.Equal(3, PlayerPrefsX.GetInt("TutorialMaxAwards"));
			Assert.True(PlayerPrefsX.GetBool("Z1TutorialFinished"));
		}
	}
}
