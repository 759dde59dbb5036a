/*
 * Holds a single scene reference, cubeForProfileImage, and adds no methods.
 */
using UnityEngine;
using Prime31;


public class FacebookGameManager : MonoBehaviourGUI
{
	public GameObject cubeForProfileImage;
}
