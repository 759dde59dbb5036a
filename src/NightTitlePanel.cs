/*
 * Plays a night title reveal each time the object is enabled. The panel's clip width is reset to
 * near zero, then the finish coroutine waits delayTime, widens the clip to 1100 over one second
 * through iTween callbacks, holds for displayTime, narrows it again and deactivates the panel.
 * Starting the coroutine by name lets OnDisable stop it.
 */
using UnityEngine;
using System.Collections;

public class NightTitlePanel : MonoBehaviour
{
	public UIPanel mainPanel;
	public UILabel nightLabel;
	public UISprite bottomBackground;
	public float displayTime;
	public float delayTime;


	protected void OnEnable()
	{
		mainPanel.clipRange = new Vector4(0f, 0f, 0.01f, 140.4f);
		mainPanel.gameObject.SetActive(true);
		StartCoroutine("finish");
	}

	protected void OnDisable()
	{
		StopCoroutine("finish");
	}

	public IEnumerator finish()
	{
		if(delayTime != 0)	//if we want a delay
			yield return new WaitForSeconds(delayTime);

		TweenAlpha.Begin(mainPanel.gameObject, 2f, 1f);
		iTween.ValueTo( base.gameObject, iTween.Hash( "from", 0.01f, "to", 1100, "time", 1f, "onupdatetarget", base.gameObject, "onupdate", "tweenOnUpdateCallBack", "easetype", iTween.EaseType.easeInOutQuad)); 
		yield return new WaitForSeconds(displayTime);		//Add the wait term, if not panel will be on 1 frame
		TweenAlpha.Begin(mainPanel.gameObject, 2f, 1f);
		iTween.ValueTo( base.gameObject, iTween.Hash( "from",  1100 , "to", 0.01, "time", 1f, "onupdatetarget", base.gameObject, "onupdate", "tweenOnUpdateCallBack", "easetype", iTween.EaseType.easeInOutQuad)); 
		// This wait matches the one-second closing tween, so the panel is hidden only after it has
		// shrunk; for example, a delay of 0.5 and a display time of 3 hide it 4.5 s after enable.
		yield return new WaitForSeconds(1f);
		mainPanel.gameObject.SetActive(false);
	}

	private void tweenOnUpdateCallBack(float newValue){
		// Only the clip width changes; the position and the 140.4 height stay fixed.
		mainPanel.clipRange = new Vector4(0f, 0f, newValue, 140.4f);
	}
}
