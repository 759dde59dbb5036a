// Stand-in for NGUI's UIAtlas: a sprite atlas that sprites point at; it holds no art.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
