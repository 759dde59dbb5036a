/*
 * Boots the title scene and checks where its start button leads. Once the tutorial is finished it
 * goes to the main menu; otherwise it goes to the first night with a freshly written checkpoint.
 */
using ReKillers.Host;
using UnityEngine;
using Xunit;

namespace ReKillers.Tests
{
	public class StartTests : HostTest
	{
		[Fact]
		public void TitleShowsStartButtonThenMainMenuOnFinishedTutorial()
		{
			PlayerPrefsX.SetBool("Z1TutorialFinished", true);
			Host.Host.Boot();
			Assert.False(Active("startButton"));
			Run("wait 6");
			Assert.True(Active("startButton"));
			Run("tap startButton", "wait 6");
			Assert.True(Active("MainPanel"));
			Assert.Equal("mainScene", Application.loadedLevelName);
		}

		[Fact]
		public void FreshProfileWritesDefaultCheckpointAndAsksForTheNight()
		{
			Host.Host.Boot();
			Run("wait 6", "tap startButton", "wait 6");
			Assert.Equal("navMeshScene", Application.loadedLevelName);
			Assert.Equal(GameDefs.zoneDefs[0].startMoney, PlayerPrefsX.GetInt("PlayerMoney"));
			// Reading with a default of true returns false only if the key was written as false.
			Assert.False(PlayerPrefsX.GetBool("Z1TutorialFinished", true));
			Assert.False(Active("MainPanel"));
		}

		[Fact]
		public void ScreenShowsTheGemBalance()
		{
			PlayerPrefsX.SetInt("GemBalance", 1250);
			Host.Host.Boot();
			Run("wait 1", "screen");
			// The balance of 1250 is expected in grouped form, as 1,250.
			Assert.Contains("label gemCountLabel: 1,250", log);
		}
	}
}
