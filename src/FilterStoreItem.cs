/*
 * Shows this object only when filterStoreItem receives an id equal to myID, and hides it for any
 * other id.
 */
using UnityEngine;

public class FilterStoreItem : MonoBehaviour
{
    public string myID=string.Empty;

    public void filterStoreItem(string id)
    {
        if(id == myID)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }

    }
}
