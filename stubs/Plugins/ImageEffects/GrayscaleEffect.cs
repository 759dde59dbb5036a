// Stand-in for Unity Standard Assets' grayscale image effect: holds the ramp offset the game sets; nothing is drawn.
using UnityEngine;

public class GrayscaleEffect : MonoBehaviour
{
	public float rampOffset;
}
