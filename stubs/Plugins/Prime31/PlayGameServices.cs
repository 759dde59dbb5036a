// Stand-in for Prime31's Play Game Services plug-in: it never signs in; every call prints what it was asked.
using System;
using UnityEngine;

public static class PlayGameServices
{
	public static void authenticate()
	{
		Debug.Log("PlayGameServices.authenticate: not signed in (stand-in)");
	}

	public static bool isSignedIn()
	{
		Debug.Log("PlayGameServices.isSignedIn: no");
		return false;
	}

	public static void signOut()
	{
		Debug.Log("PlayGameServices.signOut");
		GPGManager.userSignedOut();
	}

	public static void showLeaderboards()
	{
		Debug.Log("PlayGameServices.showLeaderboards: not signed in, nothing shown");
	}

	public static void unlockAchievement(string achievementId)
	{
		Debug.Log("PlayGameServices.unlockAchievement: " + achievementId + " (not signed in, not sent)");
	}

	public static void submitScore(string leaderboardId, long score)
	{
		Debug.Log("PlayGameServices.submitScore: " + leaderboardId + " " + score + " (not signed in, not sent)");
	}

	public static void showAchievements()
	{
		Debug.Log("PlayGameServices.showAchievements: not signed in, nothing shown");
	}
}

public class GPGManager : MonoBehaviour
{
	public static event Action userSignedOutEvent;

	// Stands for Prime31's native callback after a sign-out.
	public static void userSignedOut()
	{
		if (userSignedOutEvent != null)
			userSignedOutEvent();
	}
}
