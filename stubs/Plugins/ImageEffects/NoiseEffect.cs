// Stand-in for Unity Standard Assets' noise image effect: only switched on and off (enabled); nothing is drawn.
using UnityEngine;

public class NoiseEffect : MonoBehaviour
{
}
