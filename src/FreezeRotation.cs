/*
 * Sets the world rotation back to identity after every Update, so the object stays unrotated
 * whatever its parent does.
 */
using UnityEngine;

public class FreezeRotation : MonoBehaviour
{

    void LateUpdate()
    {
        transform.rotation = Quaternion.identity;
    }
}
