/*
 * Repeatedly fills a sprite from empty to full, then holds it solid while the label's alpha tween
 * plays for three seconds, and starts again from empty.
 */
using System.Collections;
using UnityEngine;

public class RageFillAnimation : MonoBehaviour
{
	public UILabel rageLabel;
	public UISprite fillSprite;
	public float fillAmount;

	void OnEnable()
	{
		// Resetting here means each enable starts the fill from empty.
		fillAmount = 0;
		fillSprite.fillAmount = 0;
		
		StartCoroutine(run());
	}
	
	
	public IEnumerator run()
	{
		while (true)
		{
			// At 0.5 per second, going from empty to full takes about two seconds.
			fillAmount += .5f * Time.deltaTime;
			fillSprite.fillAmount = fillAmount;
			
			
			if (fillAmount >= 1)
			{
				fillSprite.fillAmount = 1;
				fillSprite.GetComponent<TweenAlpha>().enabled = false;
				fillSprite.alpha = 1;
				
				rageLabel.GetComponent<TweenAlpha>().enabled = true;
				yield return new WaitForSeconds(3);
				
				fillAmount = 0;
			}
			else
			{
				fillSprite.GetComponent<TweenAlpha>().enabled = true;
				rageLabel.GetComponent<TweenAlpha>().enabled = false;
				rageLabel.alpha = 1;
			}
			
			yield return null;
		}
	}
	
}
