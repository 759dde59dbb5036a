/*
 * Handles the lost-zone panel: OnEnable fades it in, counts game overs in PlayerPrefsX and, past a
 * configured count, shows a random tip banner sized to its text and optional image. An iTween
 * value tween slides the banner by calling anchorMoveCallback, and OnDisable stops that tween.
 */
using UnityEngine;

public class ZoneLostPanel : MonoBehaviour
{
    public UISprite image;
    public UILabel label;
    public UISprite background;
    public UIButton moreButton;

    private UIAnchor anchorToMove;

    void OnEnable()
    {
        ((UIPanel)gameObject.GetComponent(typeof(UIPanel))).alpha = 0;
        TweenAlpha.Begin(gameObject, .5f, 1f);

        // The counter only grows while it is below 3, so a Config_NumGameOversStartTip of 3 or
        // more means the tip is never shown.
        if (PlayerPrefsX.GetInt("NumGameOvers", 0) < 3)
        {
            PlayerPrefsX.SetInt("NumGameOvers", PlayerPrefsX.GetInt("NumGameOvers", 0) + 1);
            PlayerPrefsX.Save();
        }

        // With the default threshold of 1, the first game over stores 1 and shows no tip; from the
        // second one on, the tip appears.
        if (PlayerPrefsX.GetInt("NumGameOvers", 0) > PlayerPrefsX.GetInt("Config_NumGameOversStartTip",1))
        {
            background.GetComponent<UIAnchor> ().relativeOffset = new Vector2 (background.GetComponent<UIAnchor> ().relativeOffset.x, -0.13f);
            image.gameObject.SetActive(true);
            label.gameObject.SetActive(true);
            background.gameObject.SetActive(true);

            anchorToMove = background.GetComponent<UIAnchor>();
            // iTween calls anchorMoveCallback by name on this object with values from -0.13 to
            // 0.07, so renaming that method stops the slide.
            iTween.ValueTo(background.gameObject, iTween.Hash("from", -0.13f, "to", 0.07f, "time", 1f, "easetype", iTween.EaseType.easeInOutQuart, "onupdatetarget", gameObject, "onupdate" , "anchorMoveCallback"));

            int randomIndex = 0;
            // Zone 0 picks only from TIP_START_INDEX upward. Other zones pick from below
            // TIP_START_INDEX with the configured odds (default 0.5), and from the upper range
            // otherwise.
            if (GameManager.instance.zoneNum == 0) {
                randomIndex = Random.Range(GameDefs.TIP_START_INDEX, GameDefs.tipDefs.Length);
            }
            else {
                float rand = Random.Range(0f, 1f);
                if (rand <= PlayerPrefsX.GetFloat("Config_OddsOfGettingStoreTip", 0.5f)) {
                    randomIndex = Random.Range(0, GameDefs.TIP_START_INDEX);
                }
                else {
                    randomIndex = Random.Range(GameDefs.TIP_START_INDEX, GameDefs.tipDefs.Length);
                }
            }

            int extra = 60;
            // A tip without a sprite hides the image and the more button and adds 60 to the width.
            // A tip with a sprite passes its storeItemIndex to the button's GameCommand and adds
            // 270.
            if(GameDefs.tipDefs[randomIndex].spriteName == string.Empty){
                image.gameObject.SetActive(false);
                moreButton.gameObject.SetActive(false);
            }
            else{
                image.spriteName = GameDefs.tipDefs[randomIndex].spriteName;
                image.gameObject.SetActive(true);
                moreButton.gameObject.SetActive(true);
                moreButton.GetComponent<GameCommand>().param = GameDefs.tipDefs[randomIndex].storeItemIndex;
                extra = 270;
            }

            image.MakePixelPerfect();

            Vector2 size = GameManager.instance.whiteArmy.CalculatePrintedSize(GameDefs.tipDefs[randomIndex].tip, true, UIFont.SymbolStyle.Colored);
            size.Scale(new Vector2(label.gameObject.transform.localScale.x, label.gameObject.transform.localScale.x));
            background.gameObject.transform.localScale = new Vector3(size.x + extra, 80, background.gameObject.transform.localScale.z);
            background.MakePixelPerfect();

            label.text = GameDefs.tipDefs[randomIndex].tip;
        }
        else {
            image.gameObject.SetActive(false);
            label.gameObject.SetActive(false);
            background.gameObject.SetActive(false);
            moreButton.gameObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        // Stops the slide so that iTween no longer calls back while the panel is off.
        iTween.Stop(background.gameObject);
    }

    private void anchorMoveCallback(float newValue) {
        anchorToMove.relativeOffset = new Vector2 (anchorToMove.relativeOffset.x, newValue);
    }
}
