// Stand-in for the NGUI HUDText add-on's UIFollowTarget: keeps the transform its label follows; nothing is drawn, so nothing is moved.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
}
