// Stand-in for NGUI's UICamera: marks the UI camera; the host delivers a tap as an OnClick message to the tapped object, as UICamera does.
using UnityEngine;

public class UICamera : MonoBehaviour
{
}
