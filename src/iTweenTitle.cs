using UnityEngine;
using System.Collections;

// The big title across the screen ("ZOMBIES INCOMING!", "NIGHT 1 SURVIVED!" ...): it waits, fades in, holds and fades out.
public class iTweenTitle : MonoBehaviour
{
	public enum Style
	{
		Normal,
		RedFade,
		Clown,
		PlainWhite
	}

	public UILabel label;
	// The size of a title that is not full size (a long instruction), as a part of the full size.
	public float smallScale = 0.6f;
	// How often the clown colors change, in seconds.
	public float clownColorTime = 0.1f;

	static Color normalColor = new Color(1f, 208/255f, 0f);
	static Color redColor = new Color(1f, 0f, 0f);
	static Color[] clownColors = new Color[] {
		new Color(187/255f, 0f, 1f), new Color(1f, 0f, 0f), new Color(0f, 1f, 0f),
		new Color(0f, 0f, 1f), new Color(1f, 1f, 0f), new Color(0f, 1f, 1f) };

	Vector3 baseScale;
	bool ready;

	// delay: wait before it shows; fadeIn, hold, fadeOut: seconds of each part; punch: how much it punches out as it shows, as a
	// part of its size (0: none); fullSize: false shrinks a long instruction so that it fits.
	public void displayTitle(string text, float delay, float fadeIn, float hold, float fadeOut, float punch, bool fullSize = true, Style style = Style.Normal)
	{
		stop();
		label.text = text;
		if (!fullSize)
		{
			label.transform.localScale = new Vector3(baseScale.x * smallScale, baseScale.y * smallScale, baseScale.z);
		}
		StartCoroutine(run(delay, fadeIn, hold, fadeOut, punch, style));
	}

	public void stop()
	{
		init();
		StopAllCoroutines();
		iTween.Stop(label.gameObject);
		hide();
	}

	IEnumerator run(float delay, float fadeIn, float hold, float fadeOut, float punch, Style style)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		label.color = startColor(style);
		TweenAlpha.Begin(label.gameObject, 0f, 0f);
		TweenAlpha.Begin(label.gameObject, fadeIn, 1f);
		if (punch > 0f)
		{
			Vector3 scale = label.transform.localScale;
			iTween.PunchScale(label.gameObject, new Vector3(scale.x * punch, scale.y * punch, 0f), fadeIn + hold);
		}
		if (style == Style.RedFade)
		{
			StartCoroutine(fadeToRed(fadeIn + hold));
		}
		else if (style == Style.Clown)
		{
			StartCoroutine(cycleClownColors());
		}
		yield return new WaitForSeconds(fadeIn + hold);
		TweenAlpha.Begin(label.gameObject, fadeOut, 0f);
		yield return new WaitForSeconds(fadeOut);
		stop();
	}

	Color startColor(Style style)
	{
		switch (style)
		{
			case Style.Normal:
				return normalColor;
			case Style.Clown:
				return clownColors[0];
			default:
				return Color.white;
		}
	}

	// From white to red while it shows; the alpha stays the fade's.
	IEnumerator fadeToRed(float time)
	{
		float t = 0f;
		while (t < time)
		{
			t += Time.deltaTime;
			setColor(Color.Lerp(Color.white, redColor, t / time));
			yield return null;
		}
		setColor(redColor);
	}

	IEnumerator cycleClownColors()
	{
		int n = 0;
		while (true)
		{
			setColor(clownColors[n]);
			n = (n + 1) % clownColors.Length;
			yield return new WaitForSeconds(clownColorTime);
		}
	}

	void setColor(Color color)
	{
		color.a = label.alpha;
		label.color = color;
	}

	// The label and its size are taken at the first title, once the scene has set them.
	void init()
	{
		if (ready)
		{
			return;
		}
		if (!label)
		{
			label = GetComponentInChildren<UILabel>();
		}
		baseScale = label.transform.localScale;
		ready = true;
	}

	void hide()
	{
		TweenAlpha.Begin(label.gameObject, 0f, 0f);
		label.text = "";
		label.transform.localScale = baseScale;
	}
}
