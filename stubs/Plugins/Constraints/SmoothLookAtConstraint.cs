// Stand-in for PathologicalGames Constraints' SmoothLookAtConstraint: in LateUpdate turns its transform about the vertical axis
// toward target, smoothly at `speed` (at once when speed is 0); with no target it does nothing.
using UnityEngine;

public class SmoothLookAtConstraint : MonoBehaviour
{
	public Transform target;
	public float speed = 8f;

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		Vector3 to = target.position - transform.position;
		to.y = 0f;
		if (to.sqrMagnitude < 1E-06f)
		{
			return;
		}
		Quaternion look = Quaternion.LookRotation(to);
		transform.rotation = speed > 0f ? Quaternion.Slerp(transform.rotation, look, Time.deltaTime * speed) : look;
	}
}
