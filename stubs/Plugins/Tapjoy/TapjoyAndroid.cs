// Stand-in for Prime31's Tapjoy plug-in: calls are printed; no offer wall, no points.
using UnityEngine;

public static class TapjoyAndroid
{
	public static void showOffers()
	{
		Debug.Log("TapjoyAndroid.showOffers: no offers here");
	}

	public static void getTapPoints()
	{
		Debug.Log("TapjoyAndroid.getTapPoints: no points here");
	}
}
