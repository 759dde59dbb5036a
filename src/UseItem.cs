/*
 * An empty component; its parameterless constructor does nothing.
 */
using UnityEngine;

public class UseItem : MonoBehaviour
{
	
	
	public UseItem ()
	{
	}
}
