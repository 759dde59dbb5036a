// Stand-in for the GameAnalytics SDK: design events are printed and kept in GA.sentEvents; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GA : MonoBehaviour
{
	public static readonly GA_API API = new GA_API();
	public static readonly List<string> sentEvents = new List<string>();
}

public class GA_API
{
	public readonly GA_Design Design = new GA_Design();
}

public class GA_Design
{
	public void NewEvent(string eventName)
	{
		GA.sentEvents.Add(eventName);
		Debug.Log("GA event: " + eventName);
	}
}
