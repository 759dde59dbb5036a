// Stand-in for NGUI's SpringPanel: springs a panel's local position to a target in unscaled time, shifting its clip range to match, and ends on it.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	float threshold;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null)
		{
			sp = go.AddComponent<SpringPanel>();
		}
		sp.target = pos;
		sp.strength = strength;
		if (!sp.enabled)
		{
			sp.threshold = 0f;
			sp.enabled = true;
		}
		return sp;
	}

	// NGUIMath.SpringLerp: a lerp by strength / 1000 for each millisecond that passed.
	static float SpringLerp(float strength, float deltaTime)
	{
		int ms = Mathf.RoundToInt(Mathf.Min(deltaTime, 1f) * 1000f);
		float step = Mathf.Clamp01(0.001f * strength);
		return 1f - (float)System.Math.Pow(1f - step, ms);
	}

	void Update()
	{
		Vector3 before = transform.localPosition;
		if (threshold == 0f)
		{
			threshold = (target - before).magnitude * 0.005f;
		}
		Vector3 after = Vector3.Lerp(before, target, SpringLerp(strength, Time.unscaledDeltaTime));
		bool done = (after - target).magnitude <= threshold;
		if (done)
		{
			after = target;
		}
		transform.localPosition = after;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector4 clip = panel.clipRange;
			clip.x -= after.x - before.x;
			clip.y -= after.y - before.y;
			panel.clipRange = clip;
		}
		if (done)
		{
			enabled = false;
		}
	}
}
