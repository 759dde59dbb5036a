using UnityEngine;

/**
*	This class manages enablement and disablement
*	of the attached game object on specified platforms
*/

public class PlatformEnablement : MonoBehaviour {
	//flags to enable on any platforms
    public bool enable_iPhone = true;
    public bool enable_android = true;
    public bool enable_windowsPhone = true;
	
	void Start () {
#if UNITY_IPHONE
		gameObject.SetActive(enable_iPhone);
#elif UNITY_WP8
		gameObject.SetActive(enable_windowsPhone);
#else
		gameObject.SetActive(enable_android);
#endif
	}
}
