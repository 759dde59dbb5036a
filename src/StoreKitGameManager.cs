/*
 * An empty subclass that adds nothing to its MonoBehaviourGUI base.
 */
using UnityEngine;
using Prime31;


public class StoreKitGameManager : MonoBehaviourGUI
{}
