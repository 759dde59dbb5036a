/*
 * Holds one inspector flag, useDeviceHeight; its Start method does nothing.
 */
using UnityEngine;

public class NGUISetHeight : MonoBehaviour {
    public bool useDeviceHeight;

	void Start(){
	}
}
