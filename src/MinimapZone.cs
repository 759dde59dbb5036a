/*
 * Tints a minimap sprite to show a zone's danger level. Awake caches the UISprite, the
 * warningState setter picks a color from warningColors by enum index, and enableSprite shows or
 * hides the sprite's object.
 */
using UnityEngine;

public class MinimapZone : MonoBehaviour {
	public enum WarningState{
		Reset,
		Warning,
		Urgent
	}
	private UISprite minimapSprite;
	private WarningState _warningState;
	public WarningState warningState{
		get{
			return _warningState;
		}set{
			if(minimapSprite){
				if(value == WarningState.Reset){
					_warningState = WarningState.Reset;
					minimapSprite.color = warningColors[(int)value];
				}else if(value > _warningState){
					_warningState = value;
					Color c = warningColors[(int)value];
					c = new Color(c.r,c.g,c.b,.275f * (int) value * Mathf.Abs(Mathf.Cos(Time.time*5)));
					minimapSprite.color = c;
				}
			}
		}
	}
	/// <summary>
	/// Indexed by the enum's int value, so the order must stay Reset, Warning, Urgent.
	/// </summary>
	private Color[] warningColors = new Color[]{
		new Color(0,0,0,0),
		new Color(1,1,0,1),
		new Color(1,0,0,1)
	};
	void Awake(){
		minimapSprite = GetComponent<UISprite>();
	}
	public void enableSprite(bool enable){
		if(minimapSprite){
			minimapSprite.gameObject.SetActive(enable);
		}
	}
}
