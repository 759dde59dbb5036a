/*
 * Runs a cooldown overlay. startBlocking fills the sprite and enables both the collider and this
 * component. Update then drains the fill over initialChargeTime seconds and switches both off
 * again, and reset ends the cooldown at once.
 */
using UnityEngine;

public class ChargeIcon : MonoBehaviour
{
    public UISprite fillSprite;
    
    private float currentTime;
    public int initialChargeTime;
    
    public string configKey;
    
    void Awake()
    {
        collider.enabled = false;
        fillSprite.fillAmount = 0;
    }
    
    public void reset()
    {
        collider.enabled = false;
        fillSprite.fillAmount = 0;
        enabled = false;
    }
    
    public void startBlocking()
    {
        fillSprite.fillAmount = 1;
        // A value saved under configKey replaces the inspector time, and when no value is saved
        // the current one is kept. With 10, the fill is 0.5 after 5 seconds.
        initialChargeTime = PlayerPrefsX.GetInt(configKey, initialChargeTime);
        
        currentTime = initialChargeTime;
        enabled = true;
        collider.enabled = true;
    }
    
    void Update()
    {
        currentTime -= Time.deltaTime;
        fillSprite.fillAmount = currentTime / initialChargeTime;
        
        if(fillSprite.fillAmount <= 0)
        {
            enabled = false;
            collider.enabled = false;
        }
    }
}
