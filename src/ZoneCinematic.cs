/*
 * Has an empty Start and Update, plus a go coroutine that, once started, only yields every frame
 * forever.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ZoneCinematic : MonoBehaviour
{
    
    void Start()
    {
    
    }

    void Update()
    {
    
    }
    
    IEnumerator go()
    {
        while(true)
        {        
            yield return null;
        }
    }
}
