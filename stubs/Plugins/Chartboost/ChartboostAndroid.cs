// Stand-in for Prime31's Chartboost plug-in: calls are printed; no ads are shown.
using UnityEngine;

public static class ChartboostAndroid
{
	public static void showInterstitial(string location)
	{
		Debug.Log("ChartboostAndroid.showInterstitial: " + location + ": no ad shown");
	}
}
