/*
 * Swaps a button's sprite to spriteName from the atlas set in the inspector once the flag saved
 * under eliteID is true. Start applies it, and refresh can be called again later.
 */
using UnityEngine;

public class DefButtonBackgroundTraining : MonoBehaviour
{
    UISprite backgroundSprite;

    public string spriteName;
    public string eliteID;
    public UIAtlas atlas;
    
    void Awake()
    {
        backgroundSprite = GetComponent<UISprite>();
    }
    
    void Start()
    {
        refresh();
    }

    public void refresh()
    {
        if(PlayerPrefsX.GetBool(eliteID, false) == true && backgroundSprite.spriteName != spriteName)
        {
            backgroundSprite.atlas = atlas;
            backgroundSprite.spriteName = spriteName;
        }
    }    
}
