/*
 * Flashes the attached light at flashIntensity and flashColor on enable, fades it by flashSpeed
 * per second, then deactivates the object once dark.
 */
using UnityEngine;

public class GunLight : MonoBehaviour 
{
	public Color flashColor;
	public float flashIntensity = 3f;
	public float flashSpeed = 10f;
	
	void OnEnable () 
	{
		light.intensity = flashIntensity;
		light.color = flashColor;
	}
	
	void OnDisable()
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(light.intensity > 0)
			light.intensity -= flashSpeed * Time.deltaTime;
		else
			gameObject.SetActive(false);
	}
}
