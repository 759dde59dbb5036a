/*
 * Sends OnEnterSafeZone to each object entering the trigger and to its children, and no receiver
 * is needed.
 */
using UnityEngine;

public class SafeZone : MonoBehaviour
{
	void OnTriggerEnter( Collider other )
	{
		other.gameObject.BroadcastMessage( "OnEnterSafeZone", SendMessageOptions.DontRequireReceiver );
	}
}
