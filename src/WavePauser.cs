using UnityEngine;

// The tutorial's pause trigger: the first zombie of a wave to walk into it raises onWavePaused, once a wave.
public class WavePauser : MonoBehaviour
{
	public event System.Action onWavePaused;

	private int pausedWave = -1;

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "zombie" && GameManager.instance && GameManager.instance.waveNum != pausedWave)
		{
			pausedWave = GameManager.instance.waveNum;
			if (onWavePaused != null)
			{
				onWavePaused();
			}
		}
	}
}
