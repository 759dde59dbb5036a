/*
 * Gates an item by zone and wave progress and by the current tutorial state. Both checks can pass
 * at once when the tutorial object is inactive.
 */
using UnityEngine;

public class ZoneWaveUnlock : MonoBehaviour
{
    public int zoneNum = 0;
    public int waveNum = 0;
    public Tutorial.State[] tutorialStates;
    public Tutorial.State[] tutorialStatesOff;
    public bool alwaysUnlockedWhenNotInTutorial;

    public bool unlocked(int zoneNum, int waveNum)
    {
        if(alwaysUnlockedWhenNotInTutorial && !GameManager.instance.tutorial.gameObject.activeSelf) {
            return true;
        }

        // For thresholds of zone 1, wave 5, zone 2 wave 0 passes, because a later zone ignores the
        // wave.
        if(zoneNum > this.zoneNum || (zoneNum == this.zoneNum && waveNum >= this.waveNum))
            return true;

        return false;
    }

    public bool enabledInTutorialState()
    {
        if(!GameManager.instance.tutorial.gameObject.activeSelf)
            return true;

        // A non-empty off-list wins and allows every unlisted state. Otherwise only listed
        // tutorialStates pass, so empty lists block all states.
        if(tutorialStatesOff.Length > 0) {
            foreach(Tutorial.State state in tutorialStatesOff)
            {
                if(state == GameManager.instance.tutorial.state)
                    return false;
            }

            return true;
        } else {
            foreach(Tutorial.State state in tutorialStates)
            {
                if(state == GameManager.instance.tutorial.state)
                    return true;
            }

            return false;
        }
    }
}
