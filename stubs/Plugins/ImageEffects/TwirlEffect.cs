// Stand-in for Unity Standard Assets' twirl image effect: holds the angle the game sets; nothing is drawn.
using UnityEngine;

public class TwirlEffect : MonoBehaviour
{
	public float angle = 50f;
}
