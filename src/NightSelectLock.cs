/*
 * Styles a night-select label and sprite as unlocked, current or locked by comparing nightIndex
 * with the saved CurrentZone each time the object is enabled. Awake caches whichever of UILabel
 * and UISprite the object carries, and each branch sets text, colors, sprite name and scale from
 * the matching group of inspector fields. For example, with CurrentZone 2, nights 0 and 1 are
 * unlocked, night 2 is current and night 3 is locked.
 */
using UnityEngine;

public class NightSelectLock : MonoBehaviour {
	public int nightIndex;
	UILabel text;
	public string lockedText;
	public string unlockedText;
	public string currentText;
	
	public Color lockedTextColor = Color.white;
	public Color unlockedTextColor = Color.white;
	public Color currentTextColor = Color.white;
	
	UISprite sprite;
	public string lockedSpriteName;
	public string unlockedSpriteName;
	public string currentSpriteName;
	
	public Vector3 lockedSpriteScale = Vector3.one;
	public Vector3 unlockedSpriteScale = Vector3.one;
	public Vector3 currentSpriteScale = Vector3.one;
	
	public Color lockedSpriteColor = Color.white;
	public Color unlockedSpriteColor = Color.white;
	public Color currentSpriteColor = Color.white;
	// Use this for initialization
	void Awake () {
		text = GetComponent<UILabel>();
		sprite = GetComponent<UISprite>();
	}
	
	void OnEnable () {
		if(nightIndex < PlayerPrefsX.GetInt("CurrentZone")){
			if(text != null){
				text.text = unlockedText;
				text.color=unlockedTextColor;
			}
			if(sprite != null){
				sprite.spriteName = unlockedSpriteName;
				sprite.color = unlockedSpriteColor;
				// A scale of Vector3.one means no override, and the sprite is sized to its pixel
				// dimensions instead; any other value, such as (2,2,1), becomes the local scale.
				if(unlockedSpriteScale == Vector3.one)
					sprite.MakePixelPerfect();
				else
					sprite.gameObject.transform.localScale = unlockedSpriteScale;
			}
		}else if(nightIndex == PlayerPrefsX.GetInt("CurrentZone")){
			if(text != null){
				text.text = currentText;
				text.color=currentTextColor;
			}
			if(sprite != null){
				sprite.spriteName = currentSpriteName;
				sprite.color = currentSpriteColor;
				if(currentSpriteScale == Vector3.one)
					sprite.MakePixelPerfect();
				else
					sprite.gameObject.transform.localScale = currentSpriteScale;
			}
		}else{
			if(text != null){
				text.text = lockedText;
				text.color=lockedTextColor;
			}
			if(sprite != null){
				sprite.spriteName = lockedSpriteName;
				sprite.color = lockedSpriteColor;
				if(lockedSpriteScale == Vector3.one)
					sprite.MakePixelPerfect();
				else
					sprite.gameObject.transform.localScale = lockedSpriteScale;
			}
		}
	}
}
