using UnityEngine;
using System.Collections;

// Sways its object to and fro along the chosen axes while enabled (the tutorial's arrow).
public class SwayForever : MonoBehaviour
{
	public bool xAxis;
	public bool yAxis;
	public float distance = 10;
	public float time = 1;

	private Vector3 applied;
	private float startTime;

	void OnEnable()
	{
		reset();
		StartCoroutine(sway());
	}

	void OnDisable()
	{
		StopAllCoroutines();
		transform.localPosition -= applied;
		applied = Vector3.zero;
	}

	// Starts the sway again from where the object now is (after it is anchored elsewhere), along the axes now chosen.
	public void reset()
	{
		transform.localPosition -= applied;
		applied = Vector3.zero;
		startTime = Time.realtimeSinceStartup;
	}

	// Moves by the change of the offset, so that whatever else places the object keeps its place; real time, so it sways while paused.
	IEnumerator sway()
	{
		while (true)
		{
			float offset = Mathf.Sin((Time.realtimeSinceStartup - startTime) * 2 * Mathf.PI / time) * distance;
			Vector3 target = new Vector3(xAxis ? offset : 0, yAxis ? offset : 0, 0);
			transform.localPosition += target - applied;
			applied = target;
			yield return null;
		}
	}
}
