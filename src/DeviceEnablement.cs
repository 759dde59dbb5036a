/*
 * Holds per-device enable flags and sets the object active or inactive once, when Start runs,
 * according to enable_android.
 */
using UnityEngine;

public class DeviceEnablement : MonoBehaviour
{
    //in Editor
    public bool enable_inEditor = true;
    //Iphone OS
    public bool enable_iPhone3GS = true;
    public bool enable_iPhone4 = true;
    public bool enable_iPhone4S = true;
    public bool enable_iPhone5 = true;
    public bool enable_iPodTouch4Gen = true;
    public bool enable_iPodTouch5Gen = true;
    public bool enable_iPad2Gen = true;
    public bool enable_iPad3Gen = true;
    public bool enable_iPad4Gen = true;
    public bool enable_iPadMini1Gen = true;
    //Android OS
    public bool enable_android = true;

    void Start()
    {
        // After this deactivates the object, Start does not run again when the object is
        // reactivated, so it never reverses its own choice.
        gameObject.SetActive(enable_android);
    }
}
