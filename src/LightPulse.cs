/*
 * Flashes a pooled light: OnSpawned resets its intensity and color, Update fades it by flashSpeed
 * per second, then despawns it into Pool_Standard.
 */
using UnityEngine;

public class LightPulse : MonoBehaviour 
{
	public Color flashColor;
	public float flashIntensity = 3.0f;
	public float flashSpeed = 10.0f;
	
	void OnSpawned () 
	{
		light.intensity = flashIntensity;
		light.color = flashColor;
	}
	
	void OnDespawned()
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(light.intensity > 0)
			light.intensity -= flashSpeed * Time.deltaTime;
		else
			PoolManager.Pools["Pool_Standard"].Despawn(transform);
	}
}
