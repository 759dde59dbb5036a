// Stand-in for NGUI's UIAnchor: keeps the side, container and relative offset the game sets; nothing is laid out on a screen.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center
	}

	public UIWidget widgetContainer;
	public Side side = Side.Center;
	public Vector2 relativeOffset = Vector2.zero;
}
