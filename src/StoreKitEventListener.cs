/*
 * Keeps this object alive across scene loads after it starts.
 */
using UnityEngine;


public class StoreKitEventListener : MonoBehaviour
{
	void Start()
	{
		DontDestroyOnLoad( gameObject );
	}
}
