/*
 * Swaps a scene from a before model to an after model when a collider with triggerTag enters. It
 * plays an optional sound, shows the effect and deactivates the trigger. When stateID is set,
 * firing is saved, and Start restores the after state on a later load.
 */
using UnityEngine;

public class EffectTrigger : MonoBehaviour
{
    public GameObject beforeModel;
    public GameObject afterModel;
    public ParticleSystem triggerEffect;
    public string triggerTag;
    public string triggerSound;
    public string stateID;

    public void Start()
    {
        bool triggered = false;
        
        // Without a stateID nothing is read or saved, so the trigger is armed again on every load.
        if(!string.IsNullOrEmpty(stateID))
        {
            triggered = PlayerPrefsX.GetBool(stateID, false);
        }

        if(beforeModel)
        {
            beforeModel.gameObject.SetActive(!triggered);
        }
        
        if(afterModel)
        {
            afterModel.gameObject.SetActive(triggered);
        }
        
        // A trigger that has already fired is switched off at start, so it can fire only once per
        // saved state.
        gameObject.SetActive(!triggered);
    }


    public void OnTriggerEnter(Collider other)
    {
        if(other.tag == triggerTag)
        {
            if(!string.IsNullOrEmpty(stateID))
            {
                PlayerPrefsX.SetBool(stateID, true);
                PlayerPrefsX.Save();
            }
            //Play Sound
            if(!string.IsNullOrEmpty(triggerSound))
            {
                AudioController.Play(triggerSound);
            }
            
            //Hide before 
            if(beforeModel)
            {
                beforeModel.gameObject.SetActive(false);
            }
            
            //Play Effect
            if(triggerEffect)
            {
                triggerEffect.gameObject.SetActive(true);
            }
            
            //Show After
            if(afterModel)
            {
                afterModel.gameObject.SetActive(true);
            }
            
            //Disable Myself
            gameObject.SetActive(false);
        }
    }

}
