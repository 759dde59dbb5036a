// Stand-in for TextFx's EffectManager (animated text): it records which animation call was made last; nothing is drawn.
using UnityEngine;

public class EffectManager : MonoBehaviour
{
	public bool Playing { get; private set; }
	public string lastAnimationCall = "";

	public void PlayAnimation()
	{
		Record("PlayAnimation");
	}

	public void ContinueAnimation()
	{
		Record("ContinueAnimation");
	}

	void Record(string call)
	{
		Playing = true;
		lastAnimationCall = call;
	}
}
