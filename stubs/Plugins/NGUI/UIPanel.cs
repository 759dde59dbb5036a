// Stand-in for NGUI's UIPanel: keeps its alpha (clamped to 0..1, as in NGUI) and clip range; nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	float mAlpha = 1f;

	public Vector4 clipRange;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	// NGUI rebuilds its draw calls here; there are none.
	public void Refresh()
	{
	}
}
