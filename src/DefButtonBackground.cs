/*
 * Swaps a button's sprite to spriteName from the game manager's extension atlas once the flag
 * saved under eliteID is true. Start applies it, and refresh can be called again later.
 */
using UnityEngine;

public class DefButtonBackground : MonoBehaviour
{
    UISprite backgroundSprite;

    public string spriteName;
    public string eliteID;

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
            backgroundSprite.atlas = GameManager.instance.extensionAtlas;
            backgroundSprite.spriteName = spriteName;
        }
    }    
}
