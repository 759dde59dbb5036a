// Stand-in for NGUI 2's UISlider: a value in 0..1; a change (and its Start) sends the value to eventReceiver's functionName, as NGUI does.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	float mValue = 1f;

	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	public float sliderValue
	{
		get { return mValue; }
		set { Set(value, false); }
	}

	void Start()
	{
		Set(mValue, true);
	}

	void Set(float input, bool force)
	{
		float val = Mathf.Clamp01(input);
		if (val < 0.001f)
		{
			val = 0f;
		}
		bool changed = val != mValue;
		mValue = val;
		if ((force || changed) && eventReceiver != null && !string.IsNullOrEmpty(functionName))
		{
			eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
		}
	}
}
