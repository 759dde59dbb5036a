// Stand-in for ClockStone Audio Toolkit's AudioObject: one sound that plays (silently) for its time; stopping it ends it at once or after its fade.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
	internal string audioID;
	internal string category;
	internal float remaining;
	internal bool paused;
	internal bool finished;

	// Sounds run in real time, as an AudioSource plays on while Time.timeScale is 0.
	void Update()
	{
		if (paused || finished)
		{
			return;
		}
		remaining -= Time.unscaledDeltaTime;
		if (remaining <= 0f)
		{
			DestroyAudioObject();
		}
	}

	public void Stop()
	{
		DestroyAudioObject();
	}

	// A paused sound has nothing to fade: it ends at once.
	public void Stop(float fadeOutLength)
	{
		if (fadeOutLength <= 0f || paused)
		{
			DestroyAudioObject();
		}
		else
		{
			remaining = Mathf.Min(remaining, fadeOutLength);
		}
	}

	public void DestroyAudioObject()
	{
		if (!finished)
		{
			finished = true;
			Destroy(gameObject);
		}
	}
}
