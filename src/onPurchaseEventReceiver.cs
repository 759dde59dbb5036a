using UnityEngine;

// Marks the objects that get GoogleIABEventListener's "onPurchaseEvent" broadcast after a purchase.
public class onPurchaseEventReceiver : MonoBehaviour
{
}
