using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Starts an endless coroutine on Start that switches this object's light on and off at random
/// intervals, until the component or object stops it.
/// </summary>
public class FlickerLight : MonoBehaviour
{
    private float minFlickerSpeed = .1f;
    private float maxFlickerSpeed = 1f;

    void Start()
    {
        StartCoroutine(flicker());
    }

    public IEnumerator flicker()
    {
        while (true)
        {
            light.enabled = true;
            // Each on span and each off span lasts a random 0.1 to 1 seconds, with a new value
            // drawn for each one.
            yield return new WaitForSeconds(Random.Range(minFlickerSpeed, maxFlickerSpeed));
            light.enabled = false;
            yield return new WaitForSeconds(Random.Range(minFlickerSpeed, maxFlickerSpeed));
        }
    }
}
