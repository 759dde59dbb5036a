// Stand-in for NGUI's UIWidget: keeps a colour whose a is the alpha; nothing is drawn.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	Color mColor = Color.white;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public virtual void MakePixelPerfect()
	{
	}
}
