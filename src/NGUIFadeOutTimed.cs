/*
 * Hides its object a set time after each enable. Update counts a timer up, then tweens alpha to
 * zero and deactivates the object once the fade has run.
 */
using UnityEngine;
using System.Collections;

public class NGUIFadeOutTimed : MonoBehaviour {
	float timer = 0;
	public float timeBeforeFade = 4f;
	public float fadeDuration = 1f;
	void OnEnable(){
		timer = 0;
	}
    void OnDisable()
    {
        timer = -1;
    }
	void Update(){
		if(timer >= 0){
			timer += Time.deltaTime;
			if(timer >= timeBeforeFade){
				// A timer of -1 marks it idle so the fade starts only once; with the defaults the
				// fade begins at 4 s and the object hides at 5 s.
				timer = -1;
				TweenAlpha.Begin(gameObject,fadeDuration,0);
				StartCoroutine(DisableAfterDelay());
			}
		}
	}
	
	IEnumerator DisableAfterDelay(){
		yield return new WaitForSeconds(fadeDuration);
		this.gameObject.SetActive(false);
	}
}
