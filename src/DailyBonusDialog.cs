/*
 * Holds inspector references for a daily bonus dialog, and OnEnable does nothing with them.
 */
using UnityEngine;

public class DailyBonusDialog : MonoBehaviour
{
    public int[] bonuses;
    public UISprite[] gemSprites;
    public UILabel[] dayLabels;
    public UILabel[] bonusLabels;
    public UILabel description;

    public void OnEnable()
    {
    }
}
