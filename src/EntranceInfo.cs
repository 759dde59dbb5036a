/*
 * Holds inspector data for an entrance: its open state, the zone and wave at which it opens, its
 * intact and broken models, its explosion effect and sound, and its stair targets.
 */
using UnityEngine;

public class EntranceInfo : MonoBehaviour
{
    public bool open = false;
    public GameObject interior;
    public MinimapZone minimapZone;
    public int openAtZone;
    public int openAtWave;

    public GameObject brokenModel;
    public GameObject defaultModel;
    
    public GameObject zombieMobLocation;

    public Detonator detonator;
    public string exposionSound;
    
    public GameObject[] stairTargets;

    
    void Start()
    {
    }
}
