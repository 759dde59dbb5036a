using UnityEngine;
using System.Collections;

// Makes its label glint while enabled: it flashes to the sparkle colour and back to its own, again and again.
[RequireComponent(typeof(UILabel))]
public class SparkleText : MonoBehaviour
{
	public Color sparkleColor = Color.white;
	public float time = 0.5f;
	public float pause = 1;

	private UILabel label;
	private Color baseColor;

	void OnEnable()
	{
		label = GetComponent<UILabel>();
		baseColor = label.color;
		StartCoroutine(sparkle());
	}

	void OnDisable()
	{
		StopAllCoroutines();
		setColor(baseColor);
	}

	IEnumerator sparkle()
	{
		while (true)
		{
			float t = 0;
			while (t < time)
			{
				t += Time.deltaTime;
				setColor(Color.Lerp(sparkleColor, baseColor, Mathf.Abs(1 - 2 * Mathf.Clamp01(t / time))));
				yield return null;
			}
			setColor(baseColor);
			yield return new WaitForSeconds(pause);
		}
	}

	// The colour changes; the alpha stays whatever fades the label.
	void setColor(Color color)
	{
		color.a = label.alpha;
		label.color = color;
	}
}
