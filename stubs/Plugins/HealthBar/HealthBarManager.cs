// Stand-in for the HealthBar asset's HealthBarManager: the scene's singleton keeps the list of bars shown; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class HealthBarManager : MonoBehaviour
{
	static HealthBarManager instance;

	public List<HealthBar> shown = new List<HealthBar>();

	public static HealthBarManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(HealthBarManager)) as HealthBarManager;
			}
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}

	public void Show(HealthBar bar)
	{
		shown.RemoveAll(b => b == null);
		if (bar != null && !shown.Contains(bar))
		{
			shown.Add(bar);
		}
	}

	public void Hide(HealthBar bar)
	{
		shown.RemoveAll(b => b == null || b == bar);
	}
}
