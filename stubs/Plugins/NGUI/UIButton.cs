// Stand-in for NGUI 2's UIButton: isEnabled is its collider's enabled flag, which decides whether a tap reaches it.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public bool isEnabled
	{
		get
		{
			Collider col = collider;
			return col && col.enabled;
		}
		set
		{
			Collider col = collider;
			if (col)
			{
				col.enabled = value;
			}
		}
	}
}
