/*
 * Logs this button's store item index when it is clicked.
 */
using UnityEngine;

public class TipButtonMoreInfo : MonoBehaviour {
	public int storeItemIndex;
	
	void OnClick() {
		Debug.Log("tipbutton on clicke" + storeItemIndex);
		
	}
	
}
