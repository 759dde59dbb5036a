// Stand-in for Unity Standard Assets' screen overlay (post effect): holds the intensity the game sets and reads; nothing is drawn.
using UnityEngine;

public class ScreenOverlay : MonoBehaviour
{
	public float intensity = 1f;
}
