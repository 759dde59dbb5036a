// Stand-in for Unity Standard Assets' fisheye (post effect): only switched on and off (enabled); nothing is drawn.
using UnityEngine;

public class Fisheye : MonoBehaviour
{
}
