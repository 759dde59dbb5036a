// Stand-in for NGUI's TweenAlpha: fades the UIPanel of its object, or else its first UIWidget, to a target in unscaled time.
using UnityEngine;

public class TweenAlpha : MonoBehaviour
{
	float factor;

	public float from = 1f;
	public float to = 1f;
	public float duration = 1f;

	// Reuses the object's tween, as NGUI's UITweener.Begin does; a duration of 0 sets the alpha at once.
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = go.GetComponent<TweenAlpha>();
		if (comp == null)
		{
			comp = go.AddComponent<TweenAlpha>();
		}
		comp.duration = duration;
		comp.factor = 0f;
		comp.from = comp.alpha;
		comp.to = alpha;
		comp.enabled = true;
		if (duration <= 0f)
		{
			comp.Sample(1f);
			comp.enabled = false;
		}
		return comp;
	}

	float alpha
	{
		get
		{
			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null)
			{
				return panel.alpha;
			}
			UIWidget widget = Widget();
			return widget != null ? widget.alpha : 0f;
		}
		set
		{
			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null)
			{
				panel.alpha = value;
				return;
			}
			UIWidget widget = Widget();
			if (widget != null)
			{
				widget.alpha = value;
			}
		}
	}

	UIWidget Widget()
	{
		UIWidget own = GetComponent<UIWidget>();
		if (own != null)
		{
			return own;
		}
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
		return widgets.Length > 0 ? widgets[0] : null;
	}

	void Sample(float t)
	{
		alpha = Mathf.Lerp(from, to, t);
	}

	// NGUI's tweens ignore Time.timeScale.
	void Update()
	{
		factor += duration > 0f ? Time.unscaledDeltaTime / duration : 1f;
		if (factor >= 1f)
		{
			factor = 1f;
			Sample(1f);
			enabled = false;
		}
		else
		{
			Sample(factor);
		}
	}
}
