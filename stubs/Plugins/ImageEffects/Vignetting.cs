// Stand-in for Unity Standard Assets' vignetting (post effect): holds the intensity and blur the game sets; nothing is drawn.
using UnityEngine;

public class Vignetting : MonoBehaviour
{
	public float intensity = 0.375f;
	public float blur;
}
