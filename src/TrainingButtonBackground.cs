/*
 * Caches the object's UISprite in Awake, then on Start or any later refresh reads the saved flag
 * under eliteID (default false) and compares the sprite's name with spriteName.
 */
using UnityEngine;

public class TrainingButtonBackground : MonoBehaviour {

	private UISprite backgroundSprite;
	public string spriteName;
	public string eliteID;
	
	void Awake() {
		backgroundSprite = GetComponent<UISprite>();
	}

	// Use this for initialization
	void Start () {
		refresh();
	}
	
	public void refresh() {
		if( PlayerPrefsX.GetBool( eliteID, false ) ) {
			if( backgroundSprite.spriteName != spriteName ) {
			}
		}
	}
}
