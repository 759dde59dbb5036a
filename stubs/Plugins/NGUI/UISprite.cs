// Stand-in for NGUI's UISprite: keeps its atlas, sprite name and fill amount (clamped to 0..1, as in NGUI); nothing is drawn.
using UnityEngine;

public class UISprite : UIWidget
{
	float mFillAmount = 1f;

	public UIAtlas atlas;
	public string spriteName;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
