/*
 * Tweens this object's alpha to the set value and back, ping-ponging endlessly from Start.
 */
using UnityEngine;

public class FlashForever : MonoBehaviour
{
	public float alpha = 0.5f;
	public float time = 1;
	// Use this for initialization
	void Start ()
	{
		iTween.FadeTo(gameObject, iTween.Hash("alpha", alpha, "time", time, "looptype", iTween.LoopType.pingPong));
	}
}
