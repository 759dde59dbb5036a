// Stand-in for Prime31's Etcetera plug-in: alerts, the review prompt and the e-mail composer are printed; the last alert's buttons are kept for whoever answers it.
using System;
using UnityEngine;

public static class EtceteraAndroid
{
	public static string[] lastAlertButtons;

	public static void showAlert(string title, string message, string positiveButton)
	{
		lastAlertButtons = new string[] { positiveButton };
		Debug.Log("alert: " + title + ": " + message + " [" + positiveButton + "]");
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		lastAlertButtons = new string[] { positiveButton, negativeButton };
		Debug.Log("alert: " + title + ": " + message + " [" + positiveButton + "/" + negativeButton + "]");
	}

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		Debug.Log("email: to " + toAddress + ": " + subject + ": " + text.Replace("\n", " ").Trim());
	}

	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message)
	{
		Debug.Log("askForReview: " + title + ": " + message + " (after " + launchesUntilPrompt + " launches, " + hoursUntilFirstPrompt + " h, then every " + hoursBetweenPrompts + " h)");
	}
}

public class EtceteraAndroidManager : MonoBehaviour
{
	public static event Action<string> alertButtonClickedEvent;

	// Stands for Prime31's native callback when an alert's button is tapped: the host or a test calls it; the alert is then closed.
	public static void alertButtonClicked(string positiveButton)
	{
		EtceteraAndroid.lastAlertButtons = null;
		if (alertButtonClickedEvent != null)
			alertButtonClickedEvent(positiveButton);
	}
}
