using UnityEngine;
using System.Collections;

// Punch-scales its object again and again while enabled (the red "no ReKillers left" shield).
public class PunchForever : MonoBehaviour
{
	// The punch, as a part of the object's size.
	public float amount = 0.25f;
	public float time = 1;
	// The rest between two punches.
	public float pause = 0.5f;

	private Vector3 baseScale;

	void OnEnable()
	{
		baseScale = transform.localScale;
		StartCoroutine(punch());
	}

	void OnDisable()
	{
		StopAllCoroutines();
		iTween.Stop(gameObject);
		transform.localScale = baseScale;
	}

	IEnumerator punch()
	{
		while (true)
		{
			iTween.PunchScale(gameObject, new Vector3(baseScale.x * amount, baseScale.y * amount, 0), time);
			yield return new WaitForSeconds(time + pause);
		}
	}
}
